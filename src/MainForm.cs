/*
 * Builds the main window of a Windows network tuning tool: a checked list of tuning entries
 * grouped under three headers, preset and select-all menus, and buttons that apply the checked
 * entries, back up, import and restore registry settings. The entries are plain strings, and
 * sub-entries start with four spaces. That prefix drives the header cascade in the ItemCheck
 * handler and the tooltip lookup, and the same exact strings pick the NetworkOptimizer method in
 * the apply handler. Applying needs elevation, takes a RegistryBackup full backup first, then runs
 * each checked entry in list order and shows the collected results in a summary dialog.
 * InitializeComponent must run before InitializeUI and the restore button setup, since both use
 * controls it creates.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;
using NetworkOptimizer.Forms;
using NetworkOptimizer.Utils;
using System.Diagnostics;
using System.Management;
using NetworkOptimizer.Models;

namespace NetworkOptimizer
{
    /// <summary>
    /// Form principale per l'ottimizzazione della rete Windows.
    /// Gestisce l'interfaccia utente e le operazioni di ottimizzazione.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// Istanza dell'ottimizzatore di rete
        /// </summary>
        private readonly NetworkOptimizer networkOptimizer;

        /// <summary>
        /// Percorso del registro per i parametri TCP/IP
        /// </summary>
        private const string TCP_PARAMETERS_PATH = @"SYSTEM\CurrentControlSet\Services\Tcpip\Parameters";
        
        /// <summary>
        /// Percorso del registro per le impostazioni globali
        /// </summary>
        private const string TCP_GLOBAL_PATH = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Multimedia\SystemProfile";
        
        /// <summary>
        /// Percorso del registro per le impostazioni della scheda di rete
        /// </summary>
        private const string NETWORK_ADAPTER_PATH = @"SYSTEM\CurrentControlSet\Control\Class\{4D36E972-E325-11CE-BFC1-08002BE10318}";

        /// <summary>
        /// Container per i componenti dell'interfaccia utente
        /// </summary>
        private System.ComponentModel.IContainer components;
        
        /// <summary>
        /// Menu principale dell'applicazione
        /// </summary>
        private MenuStrip menuStrip1;
        
        /// <summary>
        /// Menu per i preset di ottimizzazione
        /// </summary>
        private ToolStripMenuItem personalizzaToolStripMenuItem;
        
        /// <summary>
        /// Preset per l'ottimizzazione per gaming
        /// </summary>
        private ToolStripMenuItem gamingToolStripMenuItem;
        
        /// <summary>
        /// Preset per l'ottimizzazione per velocità
        /// </summary>
        private ToolStripMenuItem velocitaToolStripMenuItem;
        
        /// <summary>
        /// Opzione per selezionare tutte le ottimizzazioni
        /// </summary>
        private ToolStripMenuItem selezionaTuttoToolStripMenuItem;
        
        /// <summary>
        /// Opzione per deselezionare tutte le ottimizzazioni
        /// </summary>
        private ToolStripMenuItem deselezionaTuttoToolStripMenuItem;

        /// <summary>
        /// Opzione per importare un file di registro salvato
        /// </summary>
        private ToolStripMenuItem caricaConfigurazioneToolStripMenuItem;

        /// <summary>
        /// Opzione per aprire il visualizzatore dei log
        /// </summary>
        private ToolStripMenuItem logToolStripMenuItem;
        
        /// <summary>
        /// Lista delle ottimizzazioni disponibili con checkbox
        /// </summary>
        private CheckedListBox checkedListBox1;
        
        /// <summary>
        /// Barra di progresso per mostrare lo stato delle ottimizzazioni
        /// </summary>
        private ProgressBar progressBar1;
        
        /// <summary>
        /// Pulsante per applicare le ottimizzazioni selezionate
        /// </summary>
        private Button btnApplica;
        
        /// <summary>
        /// Pulsante per uscire dall'applicazione
        /// </summary>
        private Button btnEsci;
        
        /// <summary>
        /// Tooltip per fornire informazioni aggiuntive sugli elementi dell'interfaccia
        /// </summary>
        private ToolTip toolTip1;
        
        /// <summary>
        /// Barra di stato per mostrare messaggi di stato all'utente
        /// </summary>
        private StatusStrip statusStrip1;
        
        /// <summary>
        /// Etichetta con il messaggio di stato corrente
        /// </summary>
        private ToolStripStatusLabel statusLabel;

        /// <summary>
        /// Pulsante per salvare le impostazioni correnti
        /// </summary>
        private System.Windows.Forms.Button btnSave;

        /// <summary>
        /// Pulsante per esportare le chiavi di rete in un file di registro
        /// </summary>
        private System.Windows.Forms.Button btnBackup;

        /// <summary>
        /// Costruttore principale della classe MainForm.
        /// Inizializza l'interfaccia utente e configura gli event handler.
        /// </summary>
        public MainForm()
        {
            // Must come first: InitializeUI fills checkedListBox1 and uses toolTip1, and the
            // restore button below copies btnSave's position, size and colors, and all of these
            // are created here.
            InitializeComponent();
            
            // Inizializza l'ottimizzatore di rete
            networkOptimizer = new NetworkOptimizer(true);
            
            // Runs after networkOptimizer is assigned, though InitializeUI itself only builds list
            // entries, tooltips and the extra status strip.
            InitializeUI();

            // Add restore button
            var btnRipristina = new Button
            {
                Name = "btnRipristina",
                Text = "Ripristina impostazioni",
                Location = new Point(this.btnSave.Right + 10, this.btnSave.Top),
                Size = this.btnSave.Size,
                BackColor = this.btnSave.BackColor,
                ForeColor = this.btnSave.ForeColor,
                Visible = true,
                Enabled = true
            };
            // The restore button is built in code, not in InitializeComponent. It sits 10 px right
            // of btnSave with the same size and colors: btnSave starts at X 189 and is 170 wide,
            // so Right is 359 and this button starts at X 369, Y 465.
            btnRipristina.Click += new EventHandler(this.btnRipristina_Click);
            // No field keeps this button; once added to Controls, the form owns it and disposes it
            // with the form.
            this.Controls.Add(btnRipristina);
        }

        /// <summary>
        /// Inizializza l'interfaccia utente configurando i tooltip e i controlli
        /// </summary>
        private void InitializeUI()
        {
            // Keys are the exact entry texts, four leading spaces included, so a lookup only hits
            // sub-entries. Header texts have no key, and the order of keys here does not matter
            // because lookup is by text.
            var tooltips = new Dictionary<string, string>
            {
                // Ottimizzazioni generali
                { "    Ottimizzazione buffer TCP/IP", "Regola la dimensione dei buffer di rete per migliorare la velocità di trasferimento dei dati" },
                { "    Ottimizzazione DNS", "Velocizza la risoluzione dei nomi di dominio per una navigazione più rapida" },
                { "    Ottimizzazione QoS", "Gestisce la priorità del traffico di rete per garantire prestazioni migliori alle applicazioni importanti" },
                { "    Ottimizzazione IPv6", "Ottimizza le impostazioni del protocollo IPv6 per una migliore compatibilità e prestazioni" },
                { "    Ottimizzazione cache ARP", "Migliora la velocità di risoluzione degli indirizzi IP sulla rete locale" },
                { "    Ottimizzazione TCP Nagle", "Riduce la latenza disabilitando l'algoritmo di Nagle per una risposta più veloce" },
                { "    Ottimizzazione TCP Acknowledgment", "Ottimizza la conferma dei pacchetti TCP per una connessione più efficiente" },
                { "    Ottimizzazione TCP Fast Path", "Accelera l'elaborazione dei pacchetti TCP per ridurre la latenza" },
                { "    Ottimizzazione TCP Timestamps", "Migliora la gestione temporale delle connessioni TCP" },
                { "    Ottimizzazione MTU", "Ottimizza la dimensione massima dei pacchetti di rete per ridurre la frammentazione" },
                { "    Ottimizzazione TCP Window Size", "Regola la dimensione della finestra TCP per un trasferimento dati più veloce" },
                
                // Ottimizzazioni schede di rete
                { "    Ottimizzazione Network Adapter Buffers", "Ottimizza i buffer della scheda di rete per migliori prestazioni" },
                { "    Ottimizzazione Flow Control", "Migliora il controllo del flusso dati per evitare congestioni" },
                { "    Ottimizzazione Speed & Duplex", "Configura velocità e modalità duplex della scheda di rete per prestazioni ottimali" },
                { "    Ottimizzazione Large Send Offload (LSO)", "Riduce il carico della CPU durante l'invio di grandi quantità di dati" },
                { "    Ottimizzazione Receive Side Scaling (RSS)", "Distribuisce il carico di elaborazione dei pacchetti su più processori" },
                { "    Ottimizzazione TCP Chimney", "Migliora l'elaborazione TCP scaricandola sulla scheda di rete" },
                
                // Ottimizzazioni WiFi
                { "    Ottimizzazione MIMO Settings", "Ottimizza le impostazioni Multiple-Input-Multiple-Output per migliori prestazioni wireless" },
                { "    Ottimizzazione Wireless Mode", "Configura la modalità wireless per la massima compatibilità e velocità" },
                { "    Ottimizzazione Roaming Aggressiveness", "Regola la sensibilità nel passaggio tra diversi punti di accesso WiFi" },
                { "    Ottimizzazione Power Output", "Ottimizza la potenza del segnale wireless per un miglior compromesso tra prestazioni e consumo" },
                { "    Ottimizzazione Channel Width", "Regola la larghezza del canale wireless per massimizzare la velocità di trasmissione" }
            };

            // Aggiungi le ottimizzazioni generali con il nuovo stile
            checkedListBox1.Items.Add("- Ottimizzazioni Generali -");
            // The four-space prefix marks a sub-entry: CheckedListBox1_ItemCheck treats any entry
            // without it as a header. The switch in btnApplica_Click_1 and the tooltip keys match
            // these strings character for character, so renaming an entry needs the same change in
            // both places. This group adds 9 sub-entries after the header at index 0.
            checkedListBox1.Items.AddRange(new object[] {
                "    Ottimizzazione buffer TCP/IP",
                "    Ottimizzazione DNS",
                "    Ottimizzazione QoS",
                "    Ottimizzazione IPv6",
                "    Ottimizzazione cache ARP",
                "    Ottimizzazione TCP Nagle",
                "    Ottimizzazione TCP Acknowledgment",
                "    Ottimizzazione TCP Fast Path",
                "    Ottimizzazione TCP Timestamps"
            });

            // Aggiungi le ottimizzazioni schede di rete
            checkedListBox1.Items.Add("- Ottimizzazioni Rete Cablata -");
            // The second header lands at index 10 and its 8 sub-entries fill indices 11 to 18.
            checkedListBox1.Items.AddRange(new object[] {
                "    Ottimizzazione MTU",
                "    Ottimizzazione TCP Window Size",
                "    Ottimizzazione Network Adapter Buffers",
                "    Ottimizzazione Flow Control",
                "    Ottimizzazione Speed & Duplex",
                "    Ottimizzazione Large Send Offload (LSO)",
                "    Ottimizzazione Receive Side Scaling (RSS)",
                "    Ottimizzazione TCP Chimney"
            });

            // Aggiungi le ottimizzazioni WiFi
            checkedListBox1.Items.Add("- Ottimizzazioni Rete WiFi -");
            // The last header lands at index 19 and its 5 sub-entries fill indices 20 to 24,
            // giving 25 entries in all: 3 headers and 22 sub-entries.
            checkedListBox1.Items.AddRange(new object[] {
                "    Ottimizzazione MIMO Settings",
                "    Ottimizzazione Wireless Mode",
                "    Ottimizzazione Roaming Aggressiveness",
                "    Ottimizzazione Power Output",
                "    Ottimizzazione Channel Width"
            });

            // Aggiungi gestione selezione gerarchica
            checkedListBox1.ItemCheck += CheckedListBox1_ItemCheck;

            // One ToolTip serves the whole list, so its text is swapped to match whichever entry
            // is under the mouse.
            checkedListBox1.MouseMove += (sender, e) =>
            {
                var index = checkedListBox1.IndexFromPoint(e.Location);
                // Over empty space below the last entry IndexFromPoint returns NoMatches, and the
                // current tooltip text is left as it is.
                if (index != ListBox.NoMatches)
                {
                    string item = checkedListBox1.Items[index].ToString();
                    if (tooltips.ContainsKey(item))
                    {
                        // Setting the text only when it differs avoids resetting the tooltip on
                        // every mouse move within the same entry.
                        if (toolTip1.GetToolTip(checkedListBox1) != tooltips[item])
                        {
                            toolTip1.SetToolTip(checkedListBox1, tooltips[item]);
                        }
                    }
                    else
                    {
                        // Headers have no key, so an empty text hides the tooltip while the mouse
                        // is over them.
                        toolTip1.SetToolTip(checkedListBox1, "");
                    }
                }
            };

            // Aggiungi il link al sito nella barra di stato
            var statusStrip = new StatusStrip();
            // This label goes on a second StatusStrip, separate from statusStrip1 that holds
            // statusLabel. Spring makes it take the width the link label leaves over, and its text
            // is centered inside that width.
            var creditLabel = new ToolStripStatusLabel
            {
                Text = "Network Optimizer 1.3 a cura di Evrerel Zenvalin ",
                IsLink = false,
                Spring = true,
                TextAlign = ContentAlignment.MiddleCenter
            };
            var websiteLink = new ToolStripStatusLabel
            {
                Text = "www.obderen.example",
                IsLink = true
            };
            // Opens the site through Process.Start; any exception it throws is shown in an error
            // box, so a failed launch does not escape the handler.
            websiteLink.Click += (sender, e) =>
            {
                try
                {
                    System.Diagnostics.Process.Start("https://www.obderen.example");
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Impossibile aprire il sito web: {ex.Message}", 
                        "Errore", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            };
            statusStrip.Items.Add(creditLabel);
            statusStrip.Items.Add(websiteLink);
            // Added after InitializeComponent has placed its own controls, so this strip joins the
            // form next to statusStrip1.
            this.Controls.Add(statusStrip);
        }

        /// <summary>
        /// Gestisce la selezione gerarchica delle voci del checklist box.
        /// Quando una voce principale viene selezionata/deselezionata,
        /// aggiorna automaticamente tutte le sue sottoccorrenze.
        /// </summary>
        /// <param name="sender">Oggetto che ha generato l'evento</param>
        /// <param name="e">Dati dell'evento di selezione</param>
        private void CheckedListBox1_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // Se l'elemento non è una sottoccorrenza
            if (!checkedListBox1.Items[e.Index].ToString().StartsWith("    "))
            {
                // Trova le sottoccorrenze sotto questo elemento
                int startIndex = e.Index + 1;
                // ItemCheck is raised before the state changes, so e.NewValue is the header's
                // coming state and is copied onto its sub-entries.
                int subItems = 0;
                
                // Counts the unbroken run of sub-entries after the header. Checking the header at
                // index 0: startIndex is 1 and the run stops at the header at index 10, so
                // subItems is 9. For the header at index 19 the run stops at Items.Count, 25,
                // giving 5.
                while (startIndex + subItems < checkedListBox1.Items.Count && 
                       checkedListBox1.Items[startIndex + subItems].ToString().StartsWith("    "))
                {
                    subItems++;
                }

                // Aggiorna lo stato delle sottoccorrenze
                for (int i = 0; i < subItems; i++)
                {
                    // Each SetItemChecked raises ItemCheck again, but for a sub-entry, so the
                    // header branch is skipped and the cascade goes only one level deep. Changing
                    // a sub-entry alone never changes its header.
                    checkedListBox1.SetItemChecked(startIndex + i, e.NewValue == CheckState.Checked);
                }
            }
        }

        /// <summary>
        /// Gestisce l'evento click del pulsante Applica.
        /// Applica le ottimizzazioni selezionate dall'utente.
        /// </summary>
        /// <param name="sender">Oggetto che ha generato l'evento</param>
        /// <param name="e">Dati dell'evento</param>
        private async void btnApplica_Click_1(object sender, EventArgs e)
        {
            // A return inside this try still runs the finally block, so the progress bar is hidden
            // and the button enabled again on every exit path.
            try
            {
                // Verifica se l'app è in esecuzione come amministratore
                if (!IsAdministrator())
                {
                    // Checked before the backup, so a non-elevated run touches no registry key at
                    // all.
                    UpdateStatus("Errore: È necessario eseguire l'applicazione come amministratore");
                    MessageBox.Show("È necessario eseguire l'applicazione come amministratore.", 
                        "Errore", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                
                // Crea un backup del registro prima di applicare le ottimizzazioni
                UpdateStatus("Creazione backup del registro...");
                // The backup is taken before any change is written, so it keeps the original
                // values. An exception here skips the run and goes to the catch block.
                RegistryBackup.CreateFullBackup();

                // Prepara la UI per il progresso
                UpdateStatus("Avvio applicazione ottimizzazioni...");
                // Each run starts from an empty bar.
                progressBar1.Value = 0;
                // The checked entries are copied first, so checking or clearing an entry during
                // the pauses below changes neither the run nor the progress bar's range. The copy
                // counts checked section headers too. Value is increased once for every copied
                // item, headers included, so it ends exactly at Maximum. With nothing checked,
                // Maximum is 0 and the loop does not run.
                var checkedItems = new object[checkedListBox1.CheckedItems.Count];
                checkedListBox1.CheckedItems.CopyTo(checkedItems, 0);
                // For example, the Gaming preset checks 8 sub-entries and no header, so Maximum is
                // 8; Seleziona tutto checks all 25 entries, so Maximum is 25.
                progressBar1.Maximum = checkedItems.Length;
                progressBar1.Visible = true;
                // Disabled so a second click cannot start another run while the awaits in the loop
                // hand control back to the message loop.
                btnApplica.Enabled = false;

                var allResults = new List<OptimizationResult>();
                
                // Applica le ottimizzazioni selezionate
                foreach (var item in checkedItems)
                {
                    // Each pass ends with a 100 ms delay that returns to the message loop so the
                    // status text and bar repaint; with all 25 entries checked the delays alone
                    // add about 2.5 seconds.
                    var itemText = item.ToString();
                    
                    // Aggiorna la status label con l'operazione corrente
                    UpdateStatus($"Applicazione: {itemText}");
                    
                    // Headers match no case, so result stays null: they are not added to
                    // allResults but still advance the bar.
                    OptimizationResult result = null;
                    
                    // Esegui l'ottimizzazione appropriata
                    switch (itemText)
                    {
                        case "    Ottimizzazione buffer TCP/IP": result = networkOptimizer.OptimizeTcpIpBuffer(); break;
                        case "    Ottimizzazione DNS": result = networkOptimizer.OptimizeDNS(); break;
                        case "    Ottimizzazione QoS": result = networkOptimizer.OptimizeQoS(); break;
                        case "    Ottimizzazione IPv6": result = networkOptimizer.OptimizeIPv6(); break;
                        case "    Ottimizzazione cache ARP": result = networkOptimizer.OptimizeArpCache(); break;
                        case "    Ottimizzazione TCP Nagle": result = networkOptimizer.OptimizeTcpNagle(); break;
                        case "    Ottimizzazione TCP Acknowledgment": result = networkOptimizer.OptimizeTcpAcknowledgment(); break;
                        case "    Ottimizzazione TCP Fast Path": result = networkOptimizer.OptimizeTcpFastPath(); break;
                        case "    Ottimizzazione TCP Timestamps": result = networkOptimizer.OptimizeTcpTimestamps(); break;
                        case "    Ottimizzazione MTU": result = networkOptimizer.OptimizeMTU(); break;
                        case "    Ottimizzazione TCP Window Size": result = networkOptimizer.OptimizeTcpWindowSize(); break;
                        case "    Ottimizzazione Network Adapter Buffers": result = networkOptimizer.OptimizeNetworkAdapterBuffers(); break;
                        case "    Ottimizzazione Flow Control": result = networkOptimizer.OptimizeFlowControl(); break;
                        case "    Ottimizzazione Speed & Duplex": result = networkOptimizer.OptimizeSpeedDuplex(); break;
                        case "    Ottimizzazione Large Send Offload (LSO)": result = networkOptimizer.OptimizeLSO(); break;
                        case "    Ottimizzazione Receive Side Scaling (RSS)": result = networkOptimizer.OptimizeRSS(); break;
                        case "    Ottimizzazione TCP Chimney": result = networkOptimizer.OptimizeTcpChimney(); break;
                        case "    Ottimizzazione MIMO Settings": result = networkOptimizer.OptimizeMIMOSettings(); break;
                        case "    Ottimizzazione Wireless Mode": result = networkOptimizer.OptimizeWirelessMode(); break;
                        case "    Ottimizzazione Roaming Aggressiveness": result = networkOptimizer.OptimizeRoamingAggressiveness(); break;
                        case "    Ottimizzazione Power Output": result = networkOptimizer.OptimizePowerOutput(); break;
                        case "    Ottimizzazione Channel Width": result = networkOptimizer.OptimizeChannelWidth(); break;
                    }
                    
                    // Se abbiamo un risultato, verifica se c'è stato un errore
                    if (result != null)
                    {
                        // Failed results are kept too, so the summary lists successes and failures
                        // together.
                        allResults.Add(result);
                        
                        // Se c'è stato un errore, aggiorna la status label
                        if (!result.Success)
                        {
                            // The next pass overwrites this text with its own status after the
                            // pause, so the summary dialog is where a failure stays visible.
                            UpdateStatus($"Errore durante {itemText}: {result.Message}");
                        }
                    }
                    
                    // Aggiorna la barra di progresso
                    progressBar1.Value++;
                    
                    // Aggiungi una pausa per evitare il lockup della UI
                    await Task.Delay(100);
                }

                // Mostra i risultati
                UpdateStatus("Ottimizzazioni completate con successo!");
                // Shown modally, after the status text is set; the form waits here until the
                // summary is closed.
                var resultsForm = new OptimizationResultForm("Riepilogo Ottimizzazioni");
                resultsForm.ShowOptimizationResults(allResults);
                resultsForm.ShowDialog();
            }
            catch (Exception ex)
            {
                // An exception from the backup or from any optimization call ends the loop at
                // once, and results gathered so far are not shown.
                UpdateStatus($"Errore: {ex.Message}");
                MessageBox.Show($"Si è verificato un errore: {ex.Message}", 
                    "Errore", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Ripristina la UI
                progressBar1.Visible = false;
                // Runs after both the normal path and the catch, so the form is always ready for
                // another run.
                btnApplica.Enabled = true;
            }
        }

        /// <summary>
        /// Wired to btnEsci, the button whose text is "Esci".
        /// </summary>
        private void btnEsci_Click(object sender, EventArgs e)
        {
            // Only a Yes answer closes the form; No leaves everything as it is.
            if (MessageBox.Show("Sei sicuro di voler uscire?", "Conferma", 
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                Close();
            }
        }

        /// <summary>
        /// This backup does not check for elevation first. Any exception it throws is shown and
        /// recorded in statusLabel, not passed to the caller. The report is shown in
        /// BackupReportForm.
        /// </summary>
        private void salvaConfigurazioneToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The report's Success picks the label text. btnSave_Click compares the label
                // against the success text exactly, so the two strings must stay in step.
                var report = RegistryBackup.CreateFullBackup();
                statusLabel.Text = report.Success ? "Backup del registro creato con successo" : "Errore durante il backup del registro";
                // The using block disposes the report dialog once it is closed.
                using (var reportForm = new BackupReportForm(report))
                {
                    reportForm.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Errore durante il backup del registro: {ex.Message}", 
                    "Errore", MessageBoxButtons.OK, MessageBoxIcon.Error);
                statusLabel.Text = "Errore durante il backup del registro";
            }
        }

        /// <summary>
        /// Imports a chosen .reg file by running reg.exe import. Cancelling the file dialog does
        /// nothing, and elevation is checked only after a file has been chosen.
        /// </summary>
        private void caricaConfigurazioneToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                using (var openDialog = new OpenFileDialog())
                {
                    openDialog.Filter = "File di registro (*.reg)|*.reg";
                    openDialog.Title = "Carica backup del registro";

                    if (openDialog.ShowDialog() == DialogResult.OK)
                    {
                        if (!IsAdministrator())
                        {
                            MessageBox.Show("È necessario eseguire l'applicazione come amministratore per importare le chiavi di registro.", 
                                "Errore", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }

                        UpdateStatus("Importazione backup in corso...");
                        using (Process regProcess = new Process())
                        {
                            regProcess.StartInfo.FileName = "reg.exe";
                            // The path is quoted so a file name with spaces reaches reg.exe as one
                            // argument.
                            regProcess.StartInfo.Arguments = $"import \"{openDialog.FileName}\"";
                            regProcess.StartInfo.UseShellExecute = false;
                            regProcess.StartInfo.RedirectStandardOutput = true;
                            regProcess.StartInfo.CreateNoWindow = true;
                            
                            regProcess.Start();
                            // WaitForExit blocks the UI thread until reg.exe ends, so the window
                            // does not respond during the import.
                            regProcess.WaitForExit();
                            
                            // Exit code 0 is success; any other code is turned into an exception
                            // so it goes through the same catch and message as other failures.
                            if (regProcess.ExitCode == 0)
                            {
                                UpdateStatus("Backup importato con successo!");
                                MessageBox.Show("Backup importato con successo!", 
                                    "Importazione completata", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                            else
                            {
                                throw new Exception("Errore durante l'importazione del backup");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UpdateStatus("Errore durante l'importazione del backup");
                MessageBox.Show($"Errore durante l'importazione del backup: {ex.Message}", 
                    "Errore", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Headers are checked too, and each header's ItemCheck sets its sub-entries to checked;
        /// the result is every entry checked.
        /// </summary>
        private void selezionaTuttoToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
            for (int i = 0; i < checkedListBox1.Items.Count; i++)
            {
                checkedListBox1.SetItemChecked(i, true);
            }
        }

        /// <summary>
        /// Clearing each header also clears its sub-entries through ItemCheck, so all entries end
        /// up unchecked either way.
        /// </summary>
        private void deselezionaTuttoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < checkedListBox1.Items.Count; i++)
            {
                checkedListBox1.SetItemChecked(i, false);
            }
        }

        /// <summary>
        /// The viewer is not modal, so it keeps following the log while optimizations run.
        /// </summary>
        private void logToolStripMenuItem_Click(object sender, EventArgs e)
        {
            new LogViewerForm().Show();
        }

        /// <summary>
        /// Verifica se l'applicazione è in esecuzione con privilegi amministrativi.
        /// Necessario per poter modificare le impostazioni di rete di Windows.
        /// </summary>
        /// <returns>True se l'app è in esecuzione come amministratore, False altrimenti</returns>
        private bool IsAdministrator()
        {
            // IsInRole tests the current process token; in a process started without elevation
            // under UAC, the Administrators group is filtered out and this returns false even for
            // an administrator account.
            var identity = System.Security.Principal.WindowsIdentity.GetCurrent();
            var principal = new System.Security.Principal.WindowsPrincipal(identity);
            return principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Paints an entry as a checkbox glyph followed by its text in the entry's own font. Only
        /// ListItem entries are painted; any other entry returns at the null check before anything
        /// is drawn.
        /// </summary>
        private void CheckedListBox1_DrawItem(object sender, DrawItemEventArgs e)
        {
            // DrawItem can be raised with index -1, for example when the list is empty, so it
            // returns before indexing Items.
            if (e.Index < 0) return;

            var item = checkedListBox1.Items[e.Index] as ListItem;
            if (item == null) return;

            // Draw background
            e.DrawBackground();

            // Draw checkbox
            var checkState = checkedListBox1.GetItemCheckState(e.Index);
            // The glyph is inset 1 px from the entry's corner. Any state other than Checked,
            // Indeterminate included, is drawn as an unchecked box.
            CheckBoxRenderer.DrawCheckBox(e.Graphics, 
                new Point(e.Bounds.X + 1, e.Bounds.Y + 1),
                checkState == CheckState.Checked ? 
                    System.Windows.Forms.VisualStyles.CheckBoxState.CheckedNormal :
                    System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal);

            // Draw text
            using (var brush = new SolidBrush(e.ForeColor))
            {
                // The text starts 2 px past the glyph width, so it never overlaps the box.
                e.Graphics.DrawString(item.Text, item.Font, brush,
                    e.Bounds.X + CheckBoxRenderer.GetGlyphSize(e.Graphics, 
                        System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal).Width + 2,
                    e.Bounds.Y);
            }
            
            // Drawn last so the focus rectangle sits on top of the background and text.
            e.DrawFocusRectangle();
        }


        /// <summary>
        /// Shows the message in statusLabel and also writes it to the console.
        /// </summary>
        private void UpdateStatus(string message)
        {
            statusLabel.Text = message;
            Console.WriteLine(message); // Per debug
        }

        /// <summary>
        /// Reuses the menu backup handler, so this button shows the same report dialog and sets the
        /// same status texts before the replacement below.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                // Richiama il metodo di backup esistente
                this.salvaConfigurazioneToolStripMenuItem_Click(sender, e);
                // Only a successful backup's text is replaced; the handler's error text stays.
                if (statusLabel.Text == "Backup del registro creato con successo")
                    statusLabel.Text = "Configurazione salvata con successo";
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Errore durante il salvataggio: {ex.Message}", 
                    "Errore", MessageBoxButtons.OK, MessageBoxIcon.Error);
                statusLabel.Text = "Errore durante il salvataggio";
            }
        }

        /// <summary>
        /// Exports five network-related HKLM keys with reg.exe and merges them into one .reg file
        /// at a path the user chooses. Elevation is checked before the save dialog opens.
        /// </summary>
        private void btnBackup_Click(object sender, EventArgs e)
        {
            try
            {
                if (!IsAdministrator())
                {
                    MessageBox.Show("È necessario eseguire l'applicazione come amministratore.", 
                        "Errore", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                using (var saveDialog = new SaveFileDialog())
                {
                    saveDialog.Filter = "File di registro (*.reg)|*.reg";
                    // The default name holds the current local time as
                    // year-month-day_hour-minute-second, so backups made in different seconds get
                    // different names.
                    saveDialog.FileName = $"NetworkOptimizer_Backup_{DateTime.Now:yyyy-MM-dd_HH-mm-ss}.reg";

                    if (saveDialog.ShowDialog() == DialogResult.OK)
                    {
                        UpdateStatus("Creazione backup in corso...");

                        // Array delle chiavi di registro da esportare
                        var keysToExport = new[]
                        {
                            @"HKLM\SYSTEM\CurrentControlSet\Services\Tcpip\Parameters",
                            @"HKLM\SOFTWARE\Microsoft\Windows NT\CurrentVersion\Multimedia\SystemProfile",
                            @"HKLM\SYSTEM\CurrentControlSet\Control\Class\{4D36E972-E325-11CE-BFC1-08002BE10318}",
                            @"HKLM\SOFTWARE\Policies\Microsoft\Windows\Psched",
                            @"HKLM\SYSTEM\CurrentControlSet\Services\Tcpip6\Parameters"
                        };

                        // Crea un file temporaneo per ogni chiave
                        var tempFiles = new List<string>();

                        // Exports run one at a time, and each waits for reg.exe to exit before its
                        // file is checked.
                        foreach (var key in keysToExport)
                        {
                            // GetTempFileName creates an empty file, which is deleted at once; its
                            // name with ".reg" added is the path reg.exe writes to. /y overwrites
                            // without asking.
                            var tempName = Path.GetTempFileName();
                            File.Delete(tempName);
                            var tempFile = tempName + ".reg";
                            using (Process regProcess = new Process())
                            {
                                regProcess.StartInfo.FileName = "reg.exe";
                                regProcess.StartInfo.Arguments = $"export \"{key}\" \"{tempFile}\" /y";
                                regProcess.StartInfo.UseShellExecute = false;
                                regProcess.StartInfo.RedirectStandardOutput = true;
                                regProcess.StartInfo.CreateNoWindow = true;
                                
                                regProcess.Start();
                                regProcess.WaitForExit();
                            }
                            // The exit code is not read; a key is merged only when reg.exe has
                            // written its file, so a key that could not be exported is simply left
                            // out.
                            if (File.Exists(tempFile)) tempFiles.Add(tempFile);
                        }

                        // Combina i file in uno solo
                        using (var combinedFile = new StreamWriter(saveDialog.FileName, false, System.Text.Encoding.Unicode))
                        {
                            // Encoding.Unicode writes UTF-16 little-endian with a byte order mark,
                            // the same encoding used to read the exported files. The single header
                            // at the top makes the merged file one importable .reg file.
                            combinedFile.WriteLine("Windows Registry Editor Version 5.00");
                            combinedFile.WriteLine();

                            foreach (var tempFile in tempFiles)
                            {
                                if (File.Exists(tempFile))
                                {
                                    // Each exported file starts with its own header and a blank
                                    // line, so only the key lines from the third line on are
                                    // copied; a file of just those two lines adds nothing but the
                                    // separator.
                                    var content = File.ReadAllLines(tempFile, System.Text.Encoding.Unicode);
                                    // Salta le prime due righe di ogni file (header)
                                    for (int i = 2; i < content.Length; i++)
                                    {
                                        // For example, a file reading header, blank line, the key
                                        // in brackets, then its values contributes the bracketed
                                        // key line and every value line after it.
                                        combinedFile.WriteLine(content[i]);
                                    }
                                    // The blank line separates one key's block from the next, as a
                                    // single reg.exe export does between keys.
                                    combinedFile.WriteLine();
                                    // A temp file is deleted only after its lines have been copied
                                    // into the merged file.
                                    File.Delete(tempFile);
                                }
                            }
                        }

                        // Reached whenever the merge finishes, however many keys were merged.
                        UpdateStatus("Backup completato con successo!");
                        MessageBox.Show("Backup completato con successo!", 
                            "Successo", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
            catch (Exception ex)
            {
                UpdateStatus("Errore durante il backup");
                MessageBox.Show($"Errore durante il backup: {ex.Message}", 
                    "Errore", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Replaces the selection with a fixed set. The first loop clears every entry, headers
        /// included; the second checks the 8 entries whose text contains one of the substrings
        /// below. No header contains any of them, so headers stay unchecked and no cascade fires.
        /// </summary>
        private void gamingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Deseleziona tutto prima
            for (int i = 0; i < checkedListBox1.Items.Count; i++)
            {
                checkedListBox1.SetItemChecked(i, false);
            }

            // Seleziona le ottimizzazioni per gaming
            for (int i = 0; i < checkedListBox1.Items.Count; i++)
            {
                string item = checkedListBox1.Items[i].ToString();
                // Contains is an ordinal, case-sensitive match, and each substring here matches
                // exactly one entry.
                if (item.Contains("TCP Nagle") || 
                    item.Contains("TCP Fast Path") ||
                    item.Contains("Network Adapter Buffers") ||
                    item.Contains("QoS") ||
                    item.Contains("TCP Window Size") ||
                    item.Contains("Flow Control") ||
                    item.Contains("Speed & Duplex") ||
                    item.Contains("Receive Side Scaling")) // Aggiungo RSS per gaming
                {
                    checkedListBox1.SetItemChecked(i, true);
                }
            }
        }

        /// <summary>
        /// Same two-step replacement as the Gaming preset, checking 9 entries: 7 general and wired
        /// entries plus MIMO Settings and Channel Width.
        /// </summary>
        private void velocitaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Deseleziona tutto prima
            for (int i = 0; i < checkedListBox1.Items.Count; i++)
            {
                checkedListBox1.SetItemChecked(i, false);
            }

            // Seleziona le ottimizzazioni per velocità
            for (int i = 0; i < checkedListBox1.Items.Count; i++)
            {
                string item = checkedListBox1.Items[i].ToString();
                // "DNS" matches only the DNS entry and "MTU" only the MTU entry, since no other
                // entry text contains them.
                if (item.Contains("buffer TCP/IP") ||
                    item.Contains("DNS") ||
                    item.Contains("MTU") ||
                    item.Contains("TCP Window Size") ||
                    item.Contains("Large Send Offload") ||
                    item.Contains("TCP Chimney") ||
                    item.Contains("cache ARP") ||
                    item.Contains("MIMO Settings") || // Aggiungo MIMO per performance WiFi
                    item.Contains("Channel Width"))  // Aggiungo Channel Width per performance WiFi
                {
                    checkedListBox1.SetItemChecked(i, true);
                }
            }
        }

        /// <summary>
        /// Needs elevation, then asks for confirmation with a Yes/No warning before calling
        /// RegistryBackup.RestoreBackup and showing the Message from its result.
        /// </summary>
        private void btnRipristina_Click(object sender, EventArgs e)
        {
            try
            {
                if (!IsAdministrator())
                {
                    MessageBox.Show("È necessario eseguire l'applicazione come amministratore.", 
                        "Errore", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                var result = MessageBox.Show(
                    "Sei sicuro di voler ripristinare le impostazioni originali di Windows?\nQuesta operazione annullerà tutte le ottimizzazioni applicate.",
                    "Conferma ripristino",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning);

                // Any answer but Yes leaves the registry untouched and the status text unchanged.
                if (result == DialogResult.Yes)
                {
                    UpdateStatus("Ripristino impostazioni in corso...");
                    
                    // Ripristina il backup più recente
                    var restoreResult = RegistryBackup.RestoreBackup();
                    
                    // Aggiorna la status label al completamento
                    UpdateStatus("Ripristino completato con successo");
                    
                    // Mostra il riepilogo del ripristino
                    MessageBox.Show(restoreResult.Message, 
                        "Ripristino completato", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                UpdateStatus("Errore durante il ripristino");
                MessageBox.Show($"Errore durante il ripristino: {ex.Message}", 
                    "Errore", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Classe per rappresentare un elemento della lista di controllo
        /// </summary>
        private class ListItem
        {
            /// <summary>
            /// Pairs the entry text with the font CheckedListBox1_DrawItem uses to draw it.
            /// </summary>
            public string Text { get; set; }
            public Font Font { get; set; }

            public ListItem(string text, Font font)
            {
                Text = text;
                Font = font;
            }

            /// <summary>
            /// Returns Text, so the list shows the text and any code comparing entry strings sees
            /// the text as well.
            /// </summary>
            public override string ToString() => Text;
        }

        /// <summary>
        /// Rilascia le risorse utilizzate dal form
        /// </summary>
        /// <param name="disposing">True se le risorse gestite devono essere rilasciate</param>
        protected override void Dispose(bool disposing)
        {
            // components holds toolTip1, which was created with it, so disposing components also
            // disposes the tooltip.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Inizializza i componenti del form. Questo metodo viene chiamato dal costruttore.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.personalizzaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.gamingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.velocitaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.selezionaTuttoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deselezionaTuttoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.caricaConfigurazioneToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.logToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.checkedListBox1 = new System.Windows.Forms.CheckedListBox();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.btnApplica = new System.Windows.Forms.Button();
            this.btnEsci = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.statusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnBackup = new System.Windows.Forms.Button();
            this.menuStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.personalizzaToolStripMenuItem,
            this.selezionaTuttoToolStripMenuItem,
            this.deselezionaTuttoToolStripMenuItem,
            this.caricaConfigurazioneToolStripMenuItem,
            this.logToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(776, 24);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // personalizzaToolStripMenuItem
            // 
            this.personalizzaToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.gamingToolStripMenuItem,
            this.velocitaToolStripMenuItem});
            this.personalizzaToolStripMenuItem.Name = "personalizzaToolStripMenuItem";
            this.personalizzaToolStripMenuItem.Size = new System.Drawing.Size(51, 20);
            this.personalizzaToolStripMenuItem.Text = "Preset";
            // 
            // gamingToolStripMenuItem
            // 
            this.gamingToolStripMenuItem.Name = "gamingToolStripMenuItem";
            this.gamingToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.gamingToolStripMenuItem.Text = "Gaming";
            this.gamingToolStripMenuItem.Click += new System.EventHandler(this.gamingToolStripMenuItem_Click);
            // 
            // velocitaToolStripMenuItem
            // 
            this.velocitaToolStripMenuItem.Name = "velocitaToolStripMenuItem";
            this.velocitaToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.velocitaToolStripMenuItem.Text = "Velocità";
            this.velocitaToolStripMenuItem.Click += new System.EventHandler(this.velocitaToolStripMenuItem_Click);
            // 
            // selezionaTuttoToolStripMenuItem
            // 
            this.selezionaTuttoToolStripMenuItem.Name = "selezionaTuttoToolStripMenuItem";
            this.selezionaTuttoToolStripMenuItem.Size = new System.Drawing.Size(97, 20);
            this.selezionaTuttoToolStripMenuItem.Text = "Seleziona tutto";
            this.selezionaTuttoToolStripMenuItem.Click += new System.EventHandler(this.selezionaTuttoToolStripMenuItem_Click_1);
            // 
            // deselezionaTuttoToolStripMenuItem
            // 
            this.deselezionaTuttoToolStripMenuItem.Name = "deselezionaTuttoToolStripMenuItem";
            this.deselezionaTuttoToolStripMenuItem.Size = new System.Drawing.Size(110, 20);
            this.deselezionaTuttoToolStripMenuItem.Text = "Deseleziona tutto";
            this.deselezionaTuttoToolStripMenuItem.Click += new System.EventHandler(this.deselezionaTuttoToolStripMenuItem_Click);
            // 
            // caricaConfigurazioneToolStripMenuItem
            // 
            this.caricaConfigurazioneToolStripMenuItem.Name = "caricaConfigurazioneToolStripMenuItem";
            this.caricaConfigurazioneToolStripMenuItem.Size = new System.Drawing.Size(135, 20);
            this.caricaConfigurazioneToolStripMenuItem.Text = "Carica configurazione";
            this.caricaConfigurazioneToolStripMenuItem.Click += new System.EventHandler(this.caricaConfigurazioneToolStripMenuItem_Click);
            // 
            // logToolStripMenuItem
            // 
            this.logToolStripMenuItem.Name = "logToolStripMenuItem";
            this.logToolStripMenuItem.Size = new System.Drawing.Size(90, 20);
            this.logToolStripMenuItem.Text = "Visualizza log";
            this.logToolStripMenuItem.Click += new System.EventHandler(this.logToolStripMenuItem_Click);
            // 
            // checkedListBox1
            // 
            this.checkedListBox1.CheckOnClick = true;
            this.checkedListBox1.FormattingEnabled = true;
            this.checkedListBox1.Location = new System.Drawing.Point(12, 27);
            this.checkedListBox1.Name = "checkedListBox1";
            this.checkedListBox1.Size = new System.Drawing.Size(752, 364);
            this.checkedListBox1.TabIndex = 1;
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(0, 437);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(776, 23);
            this.progressBar1.TabIndex = 2;
            this.progressBar1.Visible = false;
            // 
            // btnApplica
            // 
            this.btnApplica.Location = new System.Drawing.Point(12, 466);
            this.btnApplica.Name = "btnApplica";
            this.btnApplica.Size = new System.Drawing.Size(170, 23);
            this.btnApplica.TabIndex = 3;
            this.btnApplica.Text = "Applica Ottimizzazioni";
            this.btnApplica.UseVisualStyleBackColor = true;
            this.btnApplica.Click += new System.EventHandler(this.btnApplica_Click_1);
            // 
            // btnEsci
            // 
            this.btnEsci.Location = new System.Drawing.Point(594, 466);
            this.btnEsci.Name = "btnEsci";
            this.btnEsci.Size = new System.Drawing.Size(170, 23);
            this.btnEsci.TabIndex = 6;
            this.btnEsci.Text = "Esci";
            this.btnEsci.UseVisualStyleBackColor = true;
            this.btnEsci.Click += new System.EventHandler(this.btnEsci_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusLabel});
            this.statusStrip1.Location = new System.Drawing.Point(0, 539);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(776, 22);
            this.statusStrip1.TabIndex = 8;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // statusLabel
            // 
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(43, 17);
            this.statusLabel.Text = "Pronto";
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(189, 465);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(170, 23);
            this.btnSave.TabIndex = 9;
            this.btnSave.Text = "Salva Impostazioni";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnBackup
            // 
            this.btnBackup.Location = new System.Drawing.Point(12, 404);
            this.btnBackup.Name = "btnBackup";
            this.btnBackup.Size = new System.Drawing.Size(170, 23);
            this.btnBackup.TabIndex = 10;
            this.btnBackup.Text = "Backup";
            this.btnBackup.UseVisualStyleBackColor = true;
            this.btnBackup.Click += new System.EventHandler(this.btnBackup_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(776, 561);
            this.Controls.Add(this.btnBackup);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnApplica);
            this.Controls.Add(this.btnEsci);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.checkedListBox1);
            this.Controls.Add(this.menuStrip1);
            this.Controls.Add(this.statusStrip1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MainMenuStrip = this.menuStrip1;
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Network Optimizer";
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
