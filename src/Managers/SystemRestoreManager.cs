using System;
using System.Management;

namespace NetworkOptimizer.Managers
{
    public class SystemRestoreManager
    {
        /// <summary>
        /// Asks WMI SystemRestore for a restore point. The WMI result is ignored, so true only
        /// means no exception was thrown. Errors go to the console, which a Windows Forms app may
        /// not show.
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

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Errore durante la creazione del punto di ripristino: " + ex.Message);
                return false;
            }
        }
    }
}
