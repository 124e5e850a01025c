using System;
using System.Management;

namespace NetworkOptimizer.Managers
{
    public class SystemRestoreManager
    {
        /// <summary>
        /// Asks WMI SystemRestore for a restore point. True means CreateRestorePoint returned 0, the
        /// status of a created point. Errors go to the console, which a Windows Forms app may not
        /// show.
        /// </summary>
        public static bool CreateRestorePoint(string description)
        {
            try
            {
                ManagementClass restorePoint = new ManagementClass("\\\\.\\root\\default:SystemRestore");
                ManagementScope scope = new ManagementScope("\\\\.\\root\\default");
                scope.Connect();

                ManagementBaseObject inParams = restorePoint.GetMethodParameters("CreateRestorePoint");
                inParams["Description"] = description;
                inParams["RestorePointType"] = 12; // MODIFY_SETTINGS
                inParams["EventType"] = 100; // BEGIN_SYSTEM_CHANGE

                ManagementBaseObject result = restorePoint.InvokeMethod("CreateRestorePoint", inParams, null);

                return Convert.ToUInt32(result["ReturnValue"]) == 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Errore durante la creazione del punto di ripristino: " + ex.Message);
                return false;
            }
        }
    }
}
