using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NetworkOptimizer.Tests
{
    /// <summary>
    /// Drives the program's windows as a user would: every window that opens while an action runs
    /// is handed to an answer, and a dialog the answer leaves open is closed with Yes.
    /// </summary>
    static class Ui
    {
        static Ui()
        {
            // The reg.exe stand-in is copied beside the tests; the program finds it on PATH.
            var here = Path.GetDirectoryName(typeof(Ui).Assembly.Location);
            Environment.SetEnvironmentVariable("PATH", here + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        }

        /// <summary>
        /// Runs action, answering each window it opens, then pumps messages until done (by default,
        /// until a window has opened).
        /// </summary>
        public static List<Form> Run(Action action, Action<Form> answer = null, Func<bool> done = null)
        {
            var before = Application.OpenForms.Cast<Form>().ToList();
            var seen = new List<Form>();
            done = done ?? (() => seen.Count > 0);
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && !before.Contains(f) && !seen.Contains(f)).ToList())
                {
                    seen.Add(form);
                    answer?.Invoke(form);
                    if (form.Modal && form.Visible && form.DialogResult == DialogResult.None)
                        form.DialogResult = DialogResult.Yes;
                }
            };
            timer.Start();
            try
            {
                action();
                var watch = Stopwatch.StartNew();
                while (!done() && watch.Elapsed < TimeSpan.FromSeconds(30))
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
            }
            finally
            {
                timer.Dispose();
            }
            return seen;
        }

        /// <summary>The text of a message box (Mono keeps it in a private field), else the title.</summary>
        public static string MessageOf(Form form)
        {
            var field = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            return field?.GetValue(form) as string ?? form.Text;
        }

        public static List<string> Messages(IEnumerable<Form> forms) => forms.Select(MessageOf).ToList();

        /// <summary>Types a path into an open or save dialog and confirms it.</summary>
        public static void ChooseFile(Form dialog, string path)
        {
            dialog.Controls.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle != ComboBoxStyle.DropDownList).Text = path;
            dialog.Controls.OfType<Button>().First(b => b.Text == "Open" || b.Text == "Save").PerformClick();
        }

        public static MainForm Open()
        {
            var form = new MainForm();
            form.Show();
            return form;
        }

        /// <summary>Clicks "Applica Ottimizzazioni" and returns the rows of the result window.</summary>
        public static List<string[]> Apply(Form form)
        {
            List<string[]> rows = null;
            var apply = form.Controls["btnApplica"];
            Run(() => Click(form, "Applica Ottimizzazioni"), result =>
            {
                rows = Rows(result, "listViewResults");
                Click(result, "OK");
            }, () => apply.Enabled);
            return rows;
        }

        /// <summary>Today's log, which the optimizer writes beside the executable.</summary>
        public static string Log() => File.ReadAllText(Path.Combine(Application.StartupPath, "Logs", $"NetworkOptimizer_{DateTime.Now:yyyy-MM-dd}.log"));

        public static CheckedListBox List(Form form) => (CheckedListBox)form.Controls["checkedListBox1"];

        public static string Status(Form form) => ((StatusStrip)form.Controls["statusStrip1"]).Items["statusLabel"].Text;

        /// <summary>Clicks the button or menu item that shows this text.</summary>
        public static void Click(Form form, string text)
        {
            var button = form.Controls.OfType<Button>().FirstOrDefault(b => b.Text == text);
            if (button != null)
            {
                button.PerformClick();
                return;
            }
            var items = ((MenuStrip)form.Controls["menuStrip1"]).Items.OfType<ToolStripMenuItem>();
            items.Concat(items.SelectMany(i => i.DropDownItems.OfType<ToolStripMenuItem>())).First(i => i.Text == text).PerformClick();
        }

        public static void Check(Form form, params string[] entries)
        {
            var list = List(form);
            for (int i = 0; i < list.Items.Count; i++)
                if (entries.Contains(list.Items[i].ToString().Trim()))
                    list.SetItemChecked(i, true);
        }

        public static List<string> Checked(Form form) => List(form).CheckedItems.Cast<object>().Select(i => i.ToString().Trim()).ToList();

        /// <summary>The rows of a ListView on the form, each as its cells.</summary>
        public static List<string[]> Rows(Form form, string listName) =>
            ((ListView)form.Controls[listName]).Items.Cast<ListViewItem>()
                .Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(c => c.Text).ToArray()).ToList();
    }
}
