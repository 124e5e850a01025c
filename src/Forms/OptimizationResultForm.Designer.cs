using System.Windows.Forms;

namespace NetworkOptimizer.Forms
{
    partial class OptimizationResultForm
    {
        private System.ComponentModel.IContainer components = null;
        protected ListView listViewResults;
        protected Button buttonOK;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.listViewResults = new ListView();
            this.buttonOK = new Button();
            this.SuspendLayout();

            // 
            // listViewResults
            // 
            this.listViewResults.Dock = DockStyle.Fill;
            this.listViewResults.HideSelection = false;
            this.listViewResults.Location = new System.Drawing.Point(0, 0);
            this.listViewResults.Name = "listViewResults";
            this.listViewResults.Size = new System.Drawing.Size(800, 409);
            this.listViewResults.TabIndex = 0;
            this.listViewResults.UseCompatibleStateImageBehavior = false;

            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(713, 415);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.btnOK_Click);

            // 
            // OptimizationResultForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.listViewResults);
            this.Name = "OptimizationResultForm";
            this.Text = "Risultati Ottimizzazione";
            this.Load += new System.EventHandler(this.OptimizationResultForm_Load);
            this.ResumeLayout(false);
        }
    }
}
