/*
 * Exercises the main window directly: the checklist with its section headers, presets and
 * select-all, the hover tooltips and the results window after applying optimizations. It also
 * covers the log viewer, the exit confirmation and the website link. Each test gets its own
 * freshly shown MainForm from Ui.Open, disposed when the test ends. The tests drive it through Ui
 * by the Italian texts of buttons, menu items and list entries. Private members such as the
 * tooltip component, OnMouseMove and the viewer's file change handler are reached by reflection.
 */
using System;
using System.IO;
using NetworkOptimizer.Forms;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace NetworkOptimizer.Tests
{
    public class MainFormTests : IDisposable
    {
        /// <summary>
        /// The five wired-adapter entries and, below, the five wireless ones, in list order; the
        /// adapter test checks the result rows against this order.
        /// </summary>
        static readonly string[] Wired = { "Ottimizzazione Network Adapter Buffers", "Ottimizzazione Flow Control", "Ottimizzazione Speed & Duplex", "Ottimizzazione Large Send Offload (LSO)", "Ottimizzazione Receive Side Scaling (RSS)" };
        static readonly string[] Wireless = { "Ottimizzazione MIMO Settings", "Ottimizzazione Wireless Mode", "Ottimizzazione Roaming Aggressiveness", "Ottimizzazione Power Output", "Ottimizzazione Channel Width" };

        readonly MainForm form = Ui.Open();

        public void Dispose() => form.Dispose();

        [Fact]
        public void HeadersPresetsAndSelectAllCheckExactlyTheirEntries()
        {
            var list = Ui.List(form);
            // Checking a header checks it together with every entry in its section, and unchecking
            // it clears them again.
            list.SetItemChecked(list.Items.IndexOf("- Ottimizzazioni Rete WiFi -"), true);
            Assert.Equal(new[] { "- Ottimizzazioni Rete WiFi -" }.Concat(Wireless), Ui.Checked(form));
            list.SetItemChecked(list.Items.IndexOf("- Ottimizzazioni Rete WiFi -"), false);
            Assert.Empty(Ui.Checked(form));

            // DNS is checked before the preset and is missing from the Gaming list below, so a
            // preset replaces the current selection rather than adding to it.
            Ui.Check(form, "Ottimizzazione DNS");
            Ui.Click(form, "Gaming");
            Assert.Equal(new[] { "Ottimizzazione QoS", "Ottimizzazione TCP Nagle", "Ottimizzazione TCP Fast Path", "Ottimizzazione TCP Window Size",
                "Ottimizzazione Network Adapter Buffers", "Ottimizzazione Flow Control", "Ottimizzazione Speed & Duplex", "Ottimizzazione Receive Side Scaling (RSS)" }, Ui.Checked(form));
            // Velocità likewise replaces the Gaming choices; its nine entries include DNS again.
            Ui.Click(form, "Velocità");
            Assert.Equal(new[] { "Ottimizzazione buffer TCP/IP", "Ottimizzazione DNS", "Ottimizzazione cache ARP", "Ottimizzazione MTU", "Ottimizzazione TCP Window Size",
                "Ottimizzazione Large Send Offload (LSO)", "Ottimizzazione TCP Chimney", "Ottimizzazione MIMO Settings", "Ottimizzazione Channel Width" }, Ui.Checked(form));

            Ui.Click(form, "Seleziona tutto");
            // 25 is the 22 entries plus the 3 section headers that StartTests counts.
            Assert.Equal(25, Ui.Checked(form).Count);
            Ui.Click(form, "Deseleziona tutto");
            Assert.Empty(Ui.Checked(form));
        }

        [Fact]
        public void HoveringAnEntryShowsItsDescriptionAndAHeaderNone()
        {
            var list = Ui.List(form);
            // toolTip1 is private, so it is read by reflection to see which text the list
            // currently shows.
            var toolTip = (ToolTip)typeof(MainForm).GetField("toolTip1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            // OnMouseMove is protected; invoking it runs the list's mouse-move handling without a
            // real pointer.
            var move = typeof(Control).GetMethod("OnMouseMove", BindingFlags.NonPublic | BindingFlags.Instance);
            void Hover(int index)
            {
                var bounds = list.GetItemRectangle(index);
                // The point sits 20 pixels into the row and halfway down, so it falls inside that
                // item's rectangle.
                move.Invoke(list, new object[] { new MouseEventArgs(MouseButtons.None, 0, bounds.X + 20, bounds.Y + bounds.Height / 2, 0) });
            }

            // Entries are stored with four leading spaces, so the lookup needs the indented text.
            Hover(list.Items.IndexOf("    Ottimizzazione TCP Nagle"));
            Assert.Equal("Riduce la latenza disabilitando l'algoritmo di Nagle per una risposta più veloce", toolTip.GetToolTip(list));
            // Index 0 is the first section header, which has no description, so the tooltip is
            // cleared to an empty string.
            Hover(0);
            Assert.Equal("", toolTip.GetToolTip(list));
        }

        [Fact]
        public void ApplyingTheTcpIpFamilyShowsEachResultAndRepeatedValuesAsNotNeeded()
        {
            // The twelve general entries, whose rows come back in this order, so rows[8] is TCP
            // Timestamps and rows[10] is TCP Window Size.
            Ui.Check(form, "Ottimizzazione buffer TCP/IP", "Ottimizzazione DNS", "Ottimizzazione QoS", "Ottimizzazione IPv6", "Ottimizzazione cache ARP",
                "Ottimizzazione TCP Nagle", "Ottimizzazione TCP Acknowledgment", "Ottimizzazione TCP Fast Path", "Ottimizzazione TCP Timestamps",
                "Ottimizzazione MTU", "Ottimizzazione TCP Window Size", "Ottimizzazione TCP Chimney");

            var rows = Ui.Apply(form);

            Assert.Equal(12, rows.Count);
            // Each row is name, status, values before and values after; a value missing from the
            // registry is shown as Non impostato.
            Assert.Equal(new[] { "Ottimizzazione buffer TCP/IP", "Ottimizzazione applicata", "GlobalMax=Non impostato, WindowSize=Non impostato, Tcp1323=Non impostato", "GlobalMax=65535, WindowSize=65535, Tcp1323=1" }, rows[0]);
            Assert.Equal(new[] { "Ottimizzazione DNS", "Ottimizzazione applicata", "Priority=Non impostato, Multicast=Non impostato, NameServer=Non impostato", "Priority=2, Multicast=0, NameServer=8.8.8.8,8.8.4.4" }, rows[1]);
            // Tcp1323Opts, TcpWindowSize and GlobalMaxTcpWindowSize were already written by the buffer entry.
            Assert.Equal(new[] { "Ottimizzazione TCP Timestamps", "Ottimizzazione non necessaria", "1", "-" }, rows[8]);
            // The before cell already shows 65535, and the after cell is a dash since nothing was
            // changed.
            Assert.Equal(new[] { "Ottimizzazione TCP Window Size", "Ottimizzazione non necessaria", "WindowSize=65535, GlobalMax=65535", "-" }, rows[10]);
            Assert.All(rows.Where((r, i) => i != 8 && i != 10), r => Assert.Equal("Ottimizzazione applicata", r[1]));
            Assert.Equal("Ottimizzazioni completate con successo!", Ui.Status(form));
        }

        [Fact]
        public void ApplyingTheAdapterFamiliesEndsAsNotSupportedWithoutRegistryAcls()
        {
            // All ten adapter entries; the rows are expected in the same order, wired first.
            Ui.Check(form, Wired.Concat(Wireless).ToArray());

            var rows = Ui.Apply(form);

            Assert.Equal(Wired.Concat(Wireless), rows.Select(r => r[0]));
            // None of the ten is applied. The five wired rows and the five wireless rows each
            // carry a dash and their own not-found message.
            Assert.All(rows.Take(5), r => Assert.Equal(new[] { "Non supportato", "-", "Scheda di rete cablata non trovata o impostazioni non supportate" }, r.Skip(1)));
            Assert.All(rows.Skip(5), r => Assert.Equal(new[] { "Non supportato", "-", "Scheda wireless non trovata o impostazioni non supportate" }, r.Skip(1)));
        }

        [Fact]
        public void LogViewerShowsTheOptimizerLinesAndFollowsTheLog()
        {
            Ui.Check(form, "Ottimizzazione TCP Nagle");
            Ui.Apply(form);
            // The log line carries a [SIMULAZIONE] prefix, and the old value reads Non impostato.
            Assert.Contains("INFO: [SIMULAZIONE] Modificato TcpNoDelay in SYSTEM\\CurrentControlSet\\Services\\Tcpip\\Parameters da Non impostato a 1", Ui.Log());

            // The viewer is the only window the click opens; Run's default stop condition waits
            // just for that first window.
            var viewer = (LogViewerForm)Assert.Single(Ui.Run(() => Ui.Click(form, "Visualizza log")));
            var text = viewer.Controls["richTextBoxLogs"];
            Assert.EndsWith("da Non impostato a 1", text.Text);

            // Nagle is unchecked so the second Apply changes only the MTU values.
            Ui.List(form).SetItemChecked(Ui.List(form).Items.IndexOf("    Ottimizzazione TCP Nagle"), false);
            Ui.Check(form, "Ottimizzazione MTU");
            Ui.Apply(form);
            // No action runs, but messages are pumped until the viewer's text ends with the new
            // line, or for up to 30 seconds, giving the viewer time to pick up the log change.
            Ui.Run(() => { }, done: () => text.Text.EndsWith("EnablePMTUBHDetect in SYSTEM\\CurrentControlSet\\Services\\Tcpip\\Parameters da Non impostato a 1"));
            Assert.EndsWith("EnablePMTUBHDetect in SYSTEM\\CurrentControlSet\\Services\\Tcpip\\Parameters da Non impostato a 1", text.Text);
            viewer.Close();

            // A change event already running when the viewer closed is dropped, not thrown.
            var changed = typeof(LogViewerForm).GetMethod("FileWatcher_Changed", BindingFlags.NonPublic | BindingFlags.Instance);
            // The same daily log path that Ui.Log reads.
            var log = Path.Combine(Application.StartupPath, "Logs", $"NetworkOptimizer_{DateTime.Now:yyyy-MM-dd}.log");
            // The sender is null; the test passes as long as the invoke returns without an
            // exception.
            changed.Invoke(viewer, new object[] { null, new FileSystemEventArgs(WatcherChangeTypes.Changed, Path.GetDirectoryName(log), Path.GetFileName(log)) });
        }

        [Fact]
        public void ExitAsksFirstAndClosesOnlyOnYes()
        {
            // The answer refuses the confirmation, so the window must stay open.
            var asked = Ui.Run(() => Ui.Click(form, "Esci"), box => box.DialogResult = DialogResult.No);
            Assert.Equal(new[] { "Sei sicuro di voler uscire?" }, Ui.Messages(asked));
            Assert.True(form.Visible);

            // With no answer, Run confirms with Yes, and the form ends up disposed.
            Ui.Run(() => Ui.Click(form, "Esci"));
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void WebsiteLinkThatCannotOpenShowsTheError()
        {
            // The link is found by its text among all status strip items.
            var link = form.Controls.OfType<StatusStrip>().SelectMany(s => s.Items.Cast<ToolStripItem>()).Single(i => i.Text == "www.obderen.example");
            var path = Environment.GetEnvironmentVariable("PATH");
            // With PATH empty, the program is expected to fail to open the site and show the error
            // instead.
            Environment.SetEnvironmentVariable("PATH", "");
            try
            {
                var shown = Ui.Run(link.PerformClick);
                Assert.StartsWith("Impossibile aprire il sito web", Assert.Single(Ui.Messages(shown)));
            }
            finally
            {
                // PATH is restored even when the assertion fails, because Ui added the test folder
                // to it and later tests rely on that.
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }
    }
}
