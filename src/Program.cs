/*
 * Checks whether the process holds the Administrators role and, if not, asks PowerShell to
 * relaunch the same executable elevated, then ends this instance. An elevated run sets up Windows
 * Forms rendering and may show a disclaimer dialog. The main window opens only if that dialog
 * returns OK or is skipped.
 */
using System;
using System.Diagnostics;
using System.Security.Principal;
using System.Windows.Forms;
using NetworkOptimizer.Forms;

namespace NetworkOptimizer
{
    static class Program
    {
        /// <summary>
        /// Punto di ingresso principale dell'applicazione.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Verifica se è in esecuzione come amministratore
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            bool isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
            
            if (!isAdmin)
            {
                // Riavvia come amministratore
                ProcessStartInfo processInfo = new ProcessStartInfo();
                processInfo.UseShellExecute = true;
                processInfo.WorkingDirectory = Environment.CurrentDirectory;
                processInfo.FileName = "powershell.exe";
                // PowerShell escapes a quote inside a single-quoted string by doubling it, so a
                // path like C:\Bob's\app.exe is passed as 'C:\Bob''s\app.exe'. RunAs makes
                // Start-Process request elevation.
                processInfo.Arguments = "Start-Process '" + Application.ExecutablePath.Replace("'", "''") + "' -Verb RunAs";
                processInfo.WindowStyle = ProcessWindowStyle.Hidden;

                try
                {
                    Process.Start(processInfo);
                }
                catch (Exception ex)
                {
                    // This catches only a failure to start PowerShell itself, because the
                    // elevation request runs inside that hidden process.
                    MessageBox.Show("Errore durante l'avvio con privilegi di amministratore: " + ex.Message,
                        "Errore", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                
                // This instance exits even when the relaunch failed.
                Application.Exit();
                return;
            }

            Application.EnableVisualStyles();
            // This must run before any window is created, which is why it precedes the disclaimer
            // dialog.
            Application.SetCompatibleTextRenderingDefault(false);
            
            // Verifica se deve mostrare il disclaimer
            if (DisclaimerForm.ShouldShowDisclaimer())
            {
                using (DisclaimerForm disclaimerForm = new DisclaimerForm())
                {
                    // Any result other than OK, such as closing the dialog, ends Main before
                    // MainForm is created.
                    if (disclaimerForm.ShowDialog() != DialogResult.OK)
                    {
                        // Se l'utente non ha accettato il disclaimer, esci dall'applicazione
                        return;
                    }
                }
            }
            
            Application.Run(new MainForm());
        }
    }
}
