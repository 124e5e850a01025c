/*
 * Shows the outcome of each optimization attempt as one row of a four-column details list: name,
 * status, previous value and new value. The constructor runs the designer setup, applies the
 * caller's caption and then rebuilds the columns. ShowOptimizationResults clears and refills the
 * rows, so it can be called again with a fresh list. Failed results get their status and detail
 * text from substring matches on the optimization name, and the OK button closes the form.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace NetworkOptimizer.Forms
{
    public partial class OptimizationResultForm : Form
    {
        public OptimizationResultForm(string title)
        {
            InitializeComponent();
            Text = title;
            // SetupListView clears the columns before adding them, so the four columns are never
            // duplicated.
            SetupListView();
        }

        private void SetupListView()
        {
            // Configura il ListView
            listViewResults.View = View.Details;
            listViewResults.FullRowSelect = true;
            listViewResults.GridLines = true;
            
            // Pulisci le colonne esistenti
            listViewResults.Columns.Clear();
            
            // Aggiungi le colonne
            listViewResults.Columns.Add("Ottimizzazione", 200);
            listViewResults.Columns.Add("Stato", 150);
            listViewResults.Columns.Add("Valore Precedente", 150);
            listViewResults.Columns.Add("Nuovo Valore", 150);
        }

        public void ShowOptimizationResults(List<OptimizationResult> results)
        {
            listViewResults.Items.Clear();

            // The results list must not be null, since foreach over a null list throws; an empty
            // list leaves the grid empty.
            foreach (var result in results)
            {
                var item = new ListViewItem(result.OptimizationName);
                
                if (result.Success)
                {
                    if (result.HasChanges())
                    {
                        item.SubItems.Add("Ottimizzazione applicata");
                        // A null value is shown as "N/A" so that each row always has all four
                        // cells.
                        item.SubItems.Add(result.OriginalValue ?? "N/A");
                        item.SubItems.Add(result.NewValue ?? "N/A");
                    }
                    else
                    {
                        item.SubItems.Add("Ottimizzazione non necessaria");
                        item.SubItems.Add(result.OriginalValue ?? "N/A");
                        // With no change there is no new value, so "-" fills that cell.
                        item.SubItems.Add("-");
                    }
                }
                else
                {
                    string status = "Errore";
                    string details = result.ErrorDetails;

                    // The groups are tested in order and the first match wins, so a name
                    // containing both "Wireless" and "TCP" gets the wireless message. Contains is
                    // case-sensitive, and a name matching no group keeps "Errore" with the
                    // result's own ErrorDetails.
                    if (result.OptimizationName.Contains("MIMO") || 
                        result.OptimizationName.Contains("Wireless") ||
                        result.OptimizationName.Contains("Roaming") ||
                        result.OptimizationName.Contains("Power Output") ||
                        result.OptimizationName.Contains("Channel"))
                    {
                        status = "Non supportato";
                        details = "Scheda wireless non trovata o impostazioni non supportate";
                    }
                    else if (result.OptimizationName.Contains("Flow Control") ||
                            result.OptimizationName.Contains("Speed & Duplex") ||
                            result.OptimizationName.Contains("Network Adapter Buffers") ||
                            result.OptimizationName.Contains("LSO") ||
                            result.OptimizationName.Contains("RSS"))
                    {
                        status = "Non supportato";
                        details = "Scheda di rete cablata non trovata o impostazioni non supportate";
                    }
                    else if (result.OptimizationName.Contains("TCP") || 
                             result.OptimizationName.Contains("MTU") ||
                             result.OptimizationName.Contains("DNS"))
                    {
                        status = "Errore di configurazione";
                        details = "Impossibile modificare le impostazioni TCP/IP. Verificare i permessi di amministratore";
                    }

                    item.SubItems.Add(status);
                    item.SubItems.Add("-");
                    // On failure the detail text goes into the "Nuovo Valore" column, since a
                    // failed row has no new value to show.
                    item.SubItems.Add(details);
                }

                listViewResults.Items.Add(item);
            }

            // Adatta le colonne al contenuto
            foreach (ColumnHeader column in listViewResults.Columns)
            {
                // A width of -2 makes each column fit the wider of its header and its contents.
                column.Width = -2;
            }
        }

        private void OptimizationResultForm_Load(object sender, EventArgs e)
        {
            // Centra il form sullo schermo
            CenterToScreen();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void listViewResults_SelectedIndexChanged(object sender, EventArgs e)
        {
        }
    }
}
