/*
 * Checks the backup, load and restore commands of the main window end to end. Each test seeds
 * values under HKEY_LOCAL_MACHINE and clicks a button or menu item by its Italian text through Ui.
 * It answers the windows that open, then reads back the report rows, the written .reg file, the
 * registry and the status label. xUnit builds a new instance for each test, so every test gets its
 * own freshly shown MainForm, which Dispose closes. Registry values stay in place between tests,
 * so the load tests write into keys with a new GUID in their path.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using Xunit;

namespace NetworkOptimizer.Tests
{
    public class BackupTests : IDisposable
    {
        /// <summary>
        /// Shared by the save, backup and restore tests; values seeded here stay in the registry
        /// after a test ends.
        /// </summary>
        const string Tcpip = @"SYSTEM\CurrentControlSet\Services\Tcpip\Parameters";
        const string Adapter = @"SYSTEM\CurrentControlSet\Control\Class\{4D36E972-E325-11CE-BFC1-08002BE10318}\0001";
        /// <summary>
        /// The folder the save command writes into; the save test deletes it first so that exactly
        /// one file is found there afterwards.
        /// </summary>
        static readonly string Backups = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "NetworkOptimizerBackups");

        readonly MainForm form = Ui.Open();

        public void Dispose() => form.Dispose();

        /// <summary>
        /// CreateSubKey also creates any missing keys on the path, so seeding works where the key
        /// does not exist yet; Flush writes the value out before the click that reads it.
        /// </summary>
        static void Set(string path, string name, object value)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(path))
            {
                key.SetValue(name, value);
                key.Flush();
            }
        }

        /// <summary>A file in a fresh folder, so no overwrite question is asked.</summary>
        static string NewFile()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, "rete.reg");
        }

        /// <summary>Chooses the file in the dialog that the click opens; returns the messages shown.</summary>
        System.Collections.Generic.List<string> ClickWithFile(string text, string file) =>
            Ui.Messages(Ui.Run(() => Ui.Click(form, text), dialog =>
            {
                // Only the file dialog gets a path typed in; matching by type name tells it apart
                // from message boxes, which are left to Run.
                if (dialog.GetType().Name == "DialogForm")
                    Ui.ChooseFile(dialog, file);
            }).Skip(1));

        /// <summary>
        /// Returns null both when the key is missing and when the value is.
        /// </summary>
        static object Get(string path, string name)
        {
            using (var key = Registry.LocalMachine.OpenSubKey(path))
                return key?.GetValue(name);
        }

        [Fact]
        public void SaveWritesOneRegFileAndShowsItsReport()
        {
            // Without this, files from earlier runs would make Assert.Single below fail.
            if (Directory.Exists(Backups))
                Directory.Delete(Backups, true);
            // Seeded numbers appear in hex in the report: 64 becomes dword:00000040, 86400 becomes
            // dword:00015180 and 6 becomes dword:00000006.
            Set(Tcpip, "DefaultTTL", 64);
            Set(@"SYSTEM\CurrentControlSet\Services\Dnscache\Parameters", "MaxCacheTtl", 86400);
            Set(Adapter, "*SpeedDuplex", 6);

            System.Collections.Generic.List<string[]> rows = null;
            // The rows are read inside the answer, while the report window is still open.
            Ui.Run(() => Ui.Click(form, "Salva Impostazioni"), report => rows = Ui.Rows(report, "listView1"));

            var file = Assert.Single(Directory.GetFiles(Backups));
            // The second row's third cell holds the path of the written file.
            Assert.Equal(file, rows[1][2]);
            Assert.Contains(new[] { Tcpip + "\\DefaultTTL", "dword:00000040", "✓ Backup completato" }, rows);
            Assert.Contains(new[] { @"SYSTEM\CurrentControlSet\Services\Dnscache\Parameters\MaxCacheTtl", "dword:00015180", "✓ Backup completato" }, rows);
            // This test does not seed MaxUserPort, and its row is expected to report the value as
            // missing while the other rows still succeed.
            Assert.Contains(new[] { Tcpip + "\\MaxUserPort", "N/A", "✗ Errore: Valore non trovato nel registro" }, rows);
            Assert.Contains(new[] { Adapter + "\\*SpeedDuplex", "dword:00000006", "✓ Backup completato" }, rows);
            // The file is UTF-16, so it must be read with Encoding.Unicode.
            var lines = File.ReadAllLines(file, Encoding.Unicode);
            Assert.Equal("Windows Registry Editor Version 5.00", lines[0]);
            Assert.Contains("\"DefaultTTL\"=dword:00000040", lines);
            Assert.Equal("Configurazione salvata con successo", Ui.Status(form));

            // With no report the form says so and closes as soon as it is shown.
            var shown = Ui.Run(() => { using (var report = new Forms.BackupReportForm(null)) report.ShowDialog(); });
            Assert.Equal(new[] { "Report non valido" }, Ui.Messages(shown));
        }

        [Fact]
        public void BackupExportsTheFiveNetworkKeysIntoOneFileThatLoadsBack()
        {
            var keys = new[]
            {
                Tcpip,
                @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Multimedia\SystemProfile",
                @"SYSTEM\CurrentControlSet\Control\Class\{4D36E972-E325-11CE-BFC1-08002BE10318}\0001",
                @"SOFTWARE\Policies\Microsoft\Windows\Psched",
                @"SYSTEM\CurrentControlSet\Services\Tcpip6\Parameters"
            };
            // Each key gets a value named Prova plus its index. The adapter key (index 2) gets a
            // string, and the others get DWORDs of 100 + i. So Prova0 is 100, dword:00000064, and
            // Prova4 is 104, dword:00000068.
            for (int i = 0; i < keys.Length; i++)
                Set(keys[i], "Prova" + i, i == 2 ? (object)"Scheda di prova" : 100 + i);
            var file = NewFile();

            // Backup opens a save dialog; ClickWithFile types the path, and the only message
            // expected afterwards is the success one.
            Assert.Equal(new[] { "Backup completato con successo!" }, ClickWithFile("Backup", file));

            var lines = File.ReadAllLines(file, Encoding.Unicode);
            Assert.Equal(new[] { "Windows Registry Editor Version 5.00", "" }, lines.Take(2));
            // The header occurs just once, even though five keys are exported into this one file.
            Assert.Single(lines, "Windows Registry Editor Version 5.00");
            for (int i = 0; i < keys.Length; i++)
                Assert.Contains("[HKEY_LOCAL_MACHINE\\" + keys[i] + "]", lines, StringComparer.OrdinalIgnoreCase);
            Assert.Contains("\"Prova0\"=dword:00000064", lines);
            Assert.Contains("\"Prova2\"=\"Scheda di prova\"", lines);
            Assert.Contains("\"Prova4\"=dword:00000068", lines);

            // The file just written is loaded back through the same dialog.
            Assert.Equal(new[] { "Backup importato con successo!" }, ClickWithFile("Carica configurazione", file));
        }

        [Fact]
        public void LoadConfigurationImportsEachValueFormOfARegFile()
        {
            // A new GUID under a test key means none of these values can exist before the load, so
            // each read below shows that the import wrote it.
            var path = @"SOFTWARE\NetworkOptimizerTest\" + Guid.NewGuid().ToString("N");
            var file = NewFile();
            // One value of each form: a string whose commas are part of the text, dword FFFFFFFF,
            // qword 10 (16), hex bytes 01,0A,FF (1, 10, 255), and hex(7) as UTF-16 'a', NUL, 'b',
            // NUL, NUL, which is the list a, b.
            File.WriteAllText(file, "Windows Registry Editor Version 5.00\r\n\r\n[HKEY_LOCAL_MACHINE\\" + path + "]\r\n" +
                "\"Nome\"=\"8.8.8.8,8.8.4.4\"\r\n\"*SpeedDuplex\"=dword:FFFFFFFF\r\n\"Q\"=qword:0000000000000010\r\n" +
                "\"B\"=hex:01,0A,FF\r\n\"M\"=hex(7):61,00,00,00,62,00,00,00,00,00\r\n", Encoding.Unicode);

            Assert.Equal(new[] { "Backup importato con successo!" }, ClickWithFile("Carica configurazione", file));

            using (var key = Registry.LocalMachine.OpenSubKey(path))
            {
                Assert.Equal("8.8.8.8,8.8.4.4", key.GetValue("Nome"));
                // FFFFFFFF comes back as the signed int -1 while keeping the DWORD kind.
                Assert.Equal(-1, key.GetValue("*SpeedDuplex"));
                Assert.Equal(RegistryValueKind.DWord, key.GetValueKind("*SpeedDuplex"));
                Assert.Equal(16L, key.GetValue("Q"));
                Assert.Equal(new byte[] { 1, 10, 255 }, key.GetValue("B"));
                Assert.Equal(new[] { "a", "b" }, key.GetValue("M"));
            }
            Assert.Equal("Backup importato con successo!", Ui.Status(form));
        }

        [Fact]
        public void LoadingAMalformedFileShowsTheErrorAndChangesNothing()
        {
            var path = @"SOFTWARE\NetworkOptimizerTest\" + Guid.NewGuid().ToString("N");
            var file = NewFile();
            // The first value is valid and the second has the digits zz, which cannot be parsed as
            // hex, so the whole file must be rejected.
            File.WriteAllText(file, "Windows Registry Editor Version 5.00\r\n\r\n[HKEY_LOCAL_MACHINE\\" + path + "]\r\n" +
                "\"Buono\"=dword:00000001\r\n\"Rotto\"=dword:zz\r\n", Encoding.Unicode);

            var shown = ClickWithFile("Carica configurazione", file);

            // The expected message repeats the same Italian text after the colon.
            Assert.Equal(new[] { "Errore durante l'importazione del backup: Errore durante l'importazione del backup" }, shown);
            // The key itself must not exist, so not even the valid Buono value was written.
            Assert.Null(Registry.LocalMachine.OpenSubKey(path));
            Assert.Equal("Errore durante l'importazione del backup", Ui.Status(form));
        }

        [Fact]
        public void RestoreAfterApplyWritesBackTheValueRecordedBeforeTheChange()
        {
            // 1 is the value in place before Apply, the one the restore must bring back.
            Set(Tcpip, "TcpNoDelay", 1);
            Ui.Check(form, "Ottimizzazione TCP Nagle");
            // Apply records the value it found before changing it.
            Ui.Apply(form);
            // The value is then changed to 5, which the restore report lists as the previous
            // value.
            Set(Tcpip, "TcpNoDelay", 5);

            // The confirmation box is the first window and Run answers it Yes; the summary that
            // follows is the second.
            var shown = Ui.Messages(Ui.Run(() => Ui.Click(form, "Ripristina impostazioni")));

            Assert.Equal(1, Get(Tcpip, "TcpNoDelay"));
            Assert.StartsWith("Sei sicuro di voler ripristinare", shown[0]);
            Assert.Contains("- TcpNoDelay:\n  Valore precedente: 5\n  Ripristinato a: 1", shown[1]);
            Assert.Equal("Ripristino completato con successo", Ui.Status(form));

            // Everything recorded was written back, so a second restore finds nothing.
            shown = Ui.Messages(Ui.Run(() => Ui.Click(form, "Ripristina impostazioni")));
            Assert.Equal("Nessun valore da ripristinare", shown[1]);
        }
    }
}
