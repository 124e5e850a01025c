using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;

namespace NetworkOptimizer.Forms
{
    public partial class LogViewerForm : Form
    {
        private readonly string logPath;
        private FileSystemWatcher fileWatcher;
        private string currentLogFile;

        public LogViewerForm()
        {
            InitializeComponent();
            // Logs are read from a "Logs" folder next to the executable, created on first use.
            logPath = Path.Combine(Application.StartupPath, "Logs");
            SetupLogViewer();
            SetupFileWatcher();
        }

        private void SetupLogViewer()
        {
            // Configura RichTextBox
            richTextBoxLogs.Dock = DockStyle.Fill;
            richTextBoxLogs.ReadOnly = true;
            richTextBoxLogs.BackColor = Color.Black;
            richTextBoxLogs.ForeColor = Color.LightGreen;
            richTextBoxLogs.Font = new Font("Consolas", 10);

            // Configura Form
            Text = "Log Viewer";
            Size = new Size(800, 600);
        }

        private void SetupFileWatcher()
        {
            // Crea la directory dei log se non esiste
            if (!Directory.Exists(logPath))
            {
                Directory.CreateDirectory(logPath);
            }

            fileWatcher = new FileSystemWatcher(logPath)
            {
                Filter = "*.log",
                EnableRaisingEvents = true,
                NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.Size
            };

            fileWatcher.Changed += FileWatcher_Changed;
            LoadCurrentLog();
        }

        private void LoadCurrentLog()
        {
            try
            {
                // Ottieni il log del giorno corrente
                var today = DateTime.Now;
                // The file name is fixed when the form loads, so after midnight changes to the new
                // day's file are not picked up until the form is reopened.
                currentLogFile = Path.Combine(logPath, $"NetworkOptimizer_{today:yyyy-MM-dd}.log");

                // A missing file leaves the view empty and raises no error.
                if (File.Exists(currentLogFile))
                {
                    string[] lines = File.ReadAllLines(currentLogFile);
                    richTextBoxLogs.Lines = lines;
                    // Moving the caret to the end and scrolling keeps the newest lines visible.
                    richTextBoxLogs.SelectionStart = richTextBoxLogs.Text.Length;
                    richTextBoxLogs.ScrollToCaret();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Errore durante il caricamento del log: {ex.Message}", 
                    "Errore", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void FileWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            // The watcher raises events on a pool thread, so the reload is marshalled to the UI
            // thread with Invoke; only today's file is shown, other .log files in the folder are
            // ignored. An event already running when the form closes finds no window to invoke
            // on, and is dropped.
            if (e.FullPath == currentLogFile)
            {
                try
                {
                    Invoke(new MethodInvoker(delegate
                    {
                        try
                        {
                            // Attendi che il file sia accessibile
                            System.Threading.Thread.Sleep(100);
                            
                            string[] lines = File.ReadAllLines(currentLogFile);
                            richTextBoxLogs.Lines = lines;
                            richTextBoxLogs.SelectionStart = richTextBoxLogs.Text.Length;
                            richTextBoxLogs.ScrollToCaret();
                        }
                        catch (IOException)
                        {
                            // Ignora errori di accesso al file durante la scrittura
                        }
                    }));
                }
                catch (Exception ex) when (ex is ObjectDisposedException || ex is InvalidOperationException)
                {
                    // Il form è stato chiuso mentre l'evento era già in corso
                }
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (fileWatcher != null)
            {
                // Events are stopped before disposing so no reload is queued onto a closing form.
                fileWatcher.EnableRaisingEvents = false;
                fileWatcher.Dispose();
            }
            base.OnFormClosing(e);
        }
    }
}
