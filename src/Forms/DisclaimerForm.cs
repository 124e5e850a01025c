/*
 * A modal disclaimer that the user accepts or declines, with an option to stop it from appearing
 * again. The constructor runs InitializeComponent, which creates the component container and sets
 * a base size, and then builds the text box, checkbox and two buttons in code. Both buttons close
 * the form through their DialogResult values. Only Accept with the checkbox ticked writes a DWORD
 * flag under HKEY_CURRENT_USER, and the static ShouldShowDisclaimer reads that flag back so a
 * caller can skip the form.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace NetworkOptimizer.Forms
{
    public class DisclaimerForm : Form
    {
        /// <summary>
        /// Per-user key, opened under Registry.CurrentUser both when saving and when checking.
        /// </summary>
        private const string REGISTRY_KEY = @"SOFTWARE\Neptimizer";
        /// <summary>
        /// Whether this value exists decides the outcome; the number stored in it is never read.
        /// </summary>
        private const string REGISTRY_VALUE = "DisclaimerAccepted";
        /// <summary>
        /// Kept as a field because BtnAccept_Click reads its state after the form is built.
        /// </summary>
        private CheckBox chkDontShow;
        private System.ComponentModel.IContainer components;

        public DisclaimerForm()
        {
            InitializeComponent();
            InitializeCustomComponents();
        }

        private void InitializeCustomComponents()
        {
            // Configurazione della form
            this.Text = "Disclaimer - Neptimizer";
            // Sets the outer window size after InitializeComponent set the client area to 600x500,
            // so the client area ends up smaller by the border and title bar.
            this.Width = 600;
            this.Height = 500;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;

            // Testo del disclaimer
            var txtDisclaimer = new RichTextBox
            {
                Left = 10,
                Top = 10,
                Width = 565,
                Height = 400,
                ReadOnly = true,
                BackColor = System.Drawing.SystemColors.Window
            };

            txtDisclaimer.Text = @"Disclaimer - Neptimizer

Prima di procedere con l'installazione e l'utilizzo di Neptimizer, è necessario leggere attentamente e accettare le seguenti condizioni:

Assenza di responsabilità
L'applicazione Neptimizer è fornita gratuitamente ""così com'è"" (as-is) e senza alcuna garanzia esplicita o implicita. L'uso dell'applicazione è interamente a tuo rischio e pericolo. Lo sviluppatore non si assume alcuna responsabilità per eventuali danni, diretti o indiretti, derivanti dall'uso di questa applicazione, inclusi, ma non limitati a:

Malfunzionamenti del sistema operativo;
Problemi di rete;
Perdita di dati;
Riduzione delle prestazioni del sistema.

Utente responsabile
È responsabilità dell'utente eseguire backup regolari del proprio sistema e dei dati personali prima di utilizzare Neptimizer.

Supporto e segnalazioni
In caso di problemi, dubbi o suggerimenti, puoi contattare il supporto o confrontarti con altri utenti sul forum ufficiale, disponibile al seguente indirizzo:
www.supporto-forum.example

Modifiche ai termini
L'accettazione di questo disclaimer costituisce un accordo tra l'utente e lo sviluppatore. Lo sviluppatore si riserva il diritto di aggiornare o modificare i termini del disclaimer in qualsiasi momento senza preavviso.

Installando e utilizzando Neptimizer, confermi di aver letto, compreso e accettato i termini sopra riportati.";

            // Checkbox per non mostrare più
            chkDontShow = new CheckBox
            {
                Text = "Non mostrare più questo messaggio",
                Left = 10,
                Top = txtDisclaimer.Bottom + 10,
                Width = 250,
                AutoSize = true
            };

            // Pulsanti
            var btnAccept = new Button
            {
                Text = "Accetto",
                DialogResult = DialogResult.OK,
                Left = txtDisclaimer.Right - 160,
                Top = txtDisclaimer.Bottom + 10,
                Width = 75
            };
            // This handler runs on the click before the OK DialogResult closes the form.
            btnAccept.Click += BtnAccept_Click;

            // Decline has no handler, so nothing is saved even when the checkbox is ticked.
            // Layout: Accept sits at 575 - 160 = 415, and Decline at 415 + 75 + 10 = 500, so
            // Decline's right edge lines up with the text box at 575.
            var btnDecline = new Button
            {
                Text = "Non accetto",
                DialogResult = DialogResult.Cancel,
                Left = btnAccept.Right + 10,
                Top = txtDisclaimer.Bottom + 10,
                Width = 75
            };

            // Aggiungi controlli al form
            this.Controls.AddRange(new Control[] { txtDisclaimer, chkDontShow, btnAccept, btnDecline });

            // Imposta i pulsanti predefiniti
            this.AcceptButton = btnAccept;
            // Enter triggers Accept and Esc triggers Decline, with the same effects as clicking
            // them.
            this.CancelButton = btnDecline;
        }

        /// <summary>
        /// The preference is saved only when the box is ticked; closing the dialog is left to the
        /// button's DialogResult.
        /// </summary>
        private void BtnAccept_Click(object sender, EventArgs e)
        {
            if (chkDontShow.Checked)
            {
                try
                {
                    // CreateSubKey opens the key if it exists or creates it first.
                    using (var key = Registry.CurrentUser.CreateSubKey(REGISTRY_KEY))
                    {
                        key.SetValue(REGISTRY_VALUE, 1, RegistryValueKind.DWord);
                    }
                }
                catch (Exception ex)
                {
                    // A failed save only warns; the dialog still returns OK, and because no flag
                    // was written the disclaimer appears again next time.
                    MessageBox.Show("Errore nel salvataggio delle preferenze: " + ex.Message, 
                                  "Errore", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Returns false only when both the key and the value exist; any stored value, even 0,
        /// hides the disclaimer. A missing key, a missing value or any registry error returns true,
        /// so in doubt the form is shown.
        /// </summary>
        public static bool ShouldShowDisclaimer()
        {
            try
            {
                using (var key = Registry.CurrentUser.OpenSubKey(REGISTRY_KEY))
                {
                    if (key != null)
                    {
                        var value = key.GetValue(REGISTRY_VALUE);
                        return value == null;
                    }
                }
                return true;
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// Releases the container created in InitializeComponent before the base form cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the container that Dispose releases and sets the base size, which
        /// InitializeCustomComponents then adjusts.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(600, 500);
        }
    }
}
