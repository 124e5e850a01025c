/*
 * Shows a BackupReport in a resizable window as a three-column list of key, value and status. The
 * constructor applies the designer layout, overrides its size and border, and then calls
 * SetupListView and SetupForm in that order. SetupListView must run first because SetupForm's rows
 * and the resize handler rely on the three columns already existing in Details view. Rows come in
 * a fixed order: two grey header rows, a blank row, one row per backup entry, and then a pink
 * block of general errors when there are any.
 */
using System.Drawing;
using System.Windows.Forms;
using NetworkOptimizer.Models;

namespace NetworkOptimizer.Forms
{
    public partial class BackupReportForm : Form
    {
        /// <summary>
        /// The report may be null; SetupForm handles that case instead of filling the list.
        /// </summary>
        public BackupReportForm(BackupReport report)
        {
            InitializeComponent();
            
            // Impostazione dimensioni form
            this.MinimumSize = new Size(800, 450);
            // Replaces the designer's 784x411 fixed dialog with a larger window that can be
            // resized, but not below 800x450.
            this.Size = new Size(1024, 600);
            
            // Abilita il ridimensionamento
            this.FormBorderStyle = FormBorderStyle.Sizable;
            
            // Configura la ListView
            SetupListView();
            
            // Popola i dati
            SetupForm(report);
        }

        private void SetupListView()
        {
            listView1.Dock = DockStyle.Fill;
            // Details view is what makes the column headers and sub-item text visible at all.
            listView1.View = View.Details;
            listView1.FullRowSelect = true;
            listView1.GridLines = true;

            // Aggiungi le colonne con larghezza percentuale
            int totalWidth = listView1.ClientSize.Width;
            // Splits the width 50/20/30; with a client width of 1000 this gives 500, 200 and 300
            // pixels.
            listView1.Columns.AddRange(new ColumnHeader[] {
                new ColumnHeader { Text = "Chiave", Width = (int)(totalWidth * 0.5) },
                new ColumnHeader { Text = "Valore", Width = (int)(totalWidth * 0.2) },
                new ColumnHeader { Text = "Stato", Width = (int)(totalWidth * 0.3) }
            });

            // Gestisci il ridimensionamento
            this.Resize += (s, e) => {
                // Runs on every form resize and reads the list's own width, which follows the form
                // because the list is docked to fill it.
                int width = listView1.ClientSize.Width;
                listView1.Columns[0].Width = (int)(width * 0.5);
                listView1.Columns[1].Width = (int)(width * 0.2);
                listView1.Columns[2].Width = (int)(width * 0.3);
            };
        }

        /// <summary>
        /// A null report shows an error from the constructor; the form then closes itself as soon as
        /// it is shown, so the caller's ShowDialog returns cleanly.
        /// </summary>
        private void SetupForm(BackupReport report)
        {
            if (report == null)
            {
                MessageBox.Show("Report non valido", "Errore", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.Load += (s, e) => this.Close();
                return;
            }

            // Starts from an empty list so that the rows below are the only ones shown.
            listView1.Items.Clear();

            // Aggiungi un'intestazione con il percorso del file
            var headerItem = new ListViewItem("Informazioni Backup");
            headerItem.SubItems.Add("");
            // The timestamp goes in the third column, leaving the value column empty for header
            // rows.
            headerItem.SubItems.Add($"Data: {report.Timestamp:dd/MM/yyyy HH:mm:ss}");
            headerItem.BackColor = Color.LightGray;
            listView1.Items.Add(headerItem);

            var pathItem = new ListViewItem("Percorso File");
            pathItem.SubItems.Add("");
            pathItem.SubItems.Add(report.BackupPath);
            pathItem.BackColor = Color.LightGray;
            listView1.Items.Add(pathItem);

            // Aggiungi una linea vuota
            listView1.Items.Add(new ListViewItem(""));

            // Aggiungi i dettagli del backup
            foreach (var entry in report.Entries)
            {
                // The key column joins path and value name with a backslash, the same text
                // RegistryBackup uses to identify a value.
                var item = new ListViewItem($"{entry.KeyPath}\\{entry.ValueName}");
                // Value holds the .reg-formatted text of a backed-up value; entries that could not
                // be read have none and show N/A.
                item.SubItems.Add(entry.Value ?? "N/A");
                
                if (entry.WasBackedUp)
                {
                    item.SubItems.Add("✓ Backup completato");
                    item.ForeColor = Color.Green;
                }
                else
                {
                    // A null ErrorMessage prints as an empty string, so the row then shows only
                    // the error prefix.
                    item.SubItems.Add($"✗ Errore: {entry.ErrorMessage}");
                    item.ForeColor = Color.Red;
                }
                
                listView1.Items.Add(item);
            }

            // Aggiungi gli errori se presenti
            if (report.Errors.Count > 0)
            {
                // A blank row separates the general errors from the per-value rows.
                listView1.Items.Add(new ListViewItem(""));
                var errorHeader = new ListViewItem("ERRORI GENERALI");
                errorHeader.SubItems.Add("");
                errorHeader.SubItems.Add("");
                errorHeader.BackColor = Color.LightPink;
                listView1.Items.Add(errorHeader);

                foreach (var error in report.Errors)
                {
                    var errorItem = new ListViewItem("Errore");
                    errorItem.SubItems.Add("");
                    errorItem.SubItems.Add(error);
                    errorItem.ForeColor = Color.Red;
                    listView1.Items.Add(errorItem);
                }
            }

            // Imposta il titolo della finestra con la data del backup
            this.Text = $"Report Backup Registro - {report.Timestamp:dd/MM/yyyy HH:mm:ss}";

            // Auto-ridimensiona le colonne
            listView1.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
        }
    }
}
