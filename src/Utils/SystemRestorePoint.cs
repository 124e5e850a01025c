using System;
using Microsoft.Win32;
using System.Management;
using System.ServiceProcess;
using System.Security.Principal;

namespace NetworkOptimizer.Utils
{
    public static class SystemRestorePoint
    {
        /// <summary>
        /// Makes sure VSS is running, then asks WMI SystemRestore to create a point. Returns false
        /// on any failure, including VSS not reaching Running within 30 seconds and a nonzero
        /// status from CreateRestorePoint.
        /// </summary>
        public static bool Create(string description)
        {
            try
            {
                // Verifica se il servizio VSS è in esecuzione
                using (var vss = new ServiceController("VSS"))
                {
                    if (vss.Status != ServiceControllerStatus.Running)
                    {
                        try
                        {
                            vss.Start();
                            vss.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                        }
                        catch
                        {
                            return false;
                        }
                    }
                }

                // Crea il punto di ripristino
                using (var srClass = new ManagementClass("\\\\.\\root\\default:SystemRestore"))
                using (var inParams = srClass.GetMethodParameters("CreateRestorePoint"))
                {
                    inParams["Description"] = description;
                    // 12 with event type 100 marks the start of a settings change.
                    inParams["RestorePointType"] = 12; // MODIFY_SETTINGS
                    inParams["EventType"] = 100; // BEGIN_SYSTEM_CHANGE
                    
                    using (var outParams = srClass.InvokeMethod("CreateRestorePoint", inParams, null))
                    {
                        // ReturnValue is the status code: anything but 0 means no point was created.
                        if (Convert.ToUInt32(outParams["ReturnValue"]) != 0)
                            return false;
                    }
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Clears DisableSR in both keys that exist, sets SPP MaxSize, then restarts VSS. Missing
        /// keys are skipped silently; needs admin rights.
        /// </summary>
        public static bool EnableSystemRestore()
        {
            try
            {
                // Percorsi registro da verificare
                string[] paths = {
                    @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\SystemRestore",
                    @"SOFTWARE\Policies\Microsoft\Windows NT\SystemRestore"
                };

                foreach (string path in paths)
                {
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(path, true))
                    {
                        if (key != null)
                        {
                            key.SetValue("DisableSR", 0, RegistryValueKind.DWord);
                        }
                    }
                }

                // Imposta la dimensione massima dello spazio per i punti di ripristino
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\SPP", true))
                {
                    if (key != null)
                    {
                        key.SetValue("MaxSize", 10, RegistryValueKind.DWord);
                    }
                }

                // Riavvia il servizio VSS per applicare le modifiche
                using (var vss = new ServiceController("VSS"))
                {
                    // The waits here have no timeout, so a service stuck mid-transition blocks the
                    // calling thread.
                    if (vss.Status == ServiceControllerStatus.Running)
                    {
                        vss.Stop();
                        vss.WaitForStatus(ServiceControllerStatus.Stopped);
                    }
                    vss.Start();
                    vss.WaitForStatus(ServiceControllerStatus.Running);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
