using System.Drawing;
using System.Windows.Forms;

namespace NetworkOptimizer.Forms
{
    partial class LogViewerForm : Form
    {
        private System.ComponentModel.IContainer components;
        private RichTextBox richTextBoxLogs;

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
            richTextBoxLogs = new RichTextBox();
            SuspendLayout();
            // 
            // richTextBoxLogs
            // 
            richTextBoxLogs.Dock = DockStyle.Fill;
            richTextBoxLogs.Location = new Point(0, 0);
            richTextBoxLogs.Name = "richTextBoxLogs";
            richTextBoxLogs.Size = new Size(800, 600);
            richTextBoxLogs.TabIndex = 0;
            richTextBoxLogs.Text = "";
            // 
            // LogViewerForm
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(800, 600);
            Controls.Add(richTextBoxLogs);
            Name = "LogViewerForm";
            Text = "Log Viewer";
            ResumeLayout(false);
        }
    }
}
