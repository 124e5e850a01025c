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
        const string Tcpip = @"SYSTEM\CurrentControlSet\Services\Tcpip\Parameters";
        static readonly string Backups = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "NetworkOptimizerBackups");

        readonly MainForm form = Ui.Open();

        public void Dispose() => form.Dispose();

        static void Set(string path, string name, object value)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(path))
            {
                key.SetValue(name, value);
                key.Flush();
            }
        }

        static object Get(string path, string name)
        {
            using (var key = Registry.LocalMachine.OpenSubKey(path))
                return key?.GetValue(name);
        }

        [Fact]
        public void SaveWritesOneRegFileAndShowsItsReport()
        {
            if (Directory.Exists(Backups))
                Directory.Delete(Backups, true);
            Set(Tcpip, "DefaultTTL", 64);
            Set(@"SYSTEM\CurrentControlSet\Services\Dnscache\Parameters", "MaxCacheTtl", 86400);

            System.Collections.Generic.List<string[]> rows = null;
            Ui.Run(() => Ui.Click(form, "Salva Impostazioni"), report => rows = Ui.Rows(report, "listView1"));

            var file = Assert.Single(Directory.GetFiles(Backups));
            Assert.Equal(file, rows[1][2]);
            Assert.Contains(new[] { Tcpip + "\\DefaultTTL", "dword:00000040", "✓ Backup completato" }, rows);
            Assert.Contains(new[] { @"SYSTEM\CurrentControlSet\Services\Dnscache\Parameters\MaxCacheTtl", "dword:00015180", "✓ Backup completato" }, rows);
            Assert.Contains(new[] { Tcpip + "\\MaxUserPort", "N/A", "✗ Errore: Valore non trovato nel registro" }, rows);
            var lines = File.ReadAllLines(file, Encoding.Unicode);
            Assert.Equal("Windows Registry Editor Version 5.00", lines[0]);
            Assert.Contains("\"DefaultTTL\"=dword:00000040", lines);
            Assert.Equal("Configurazione salvata con successo", Ui.Status(form));
        }

        [Fact]
        public void RestoreAfterApplyWritesBackTheValueRecordedBeforeTheChange()
        {
            Set(Tcpip, "TcpNoDelay", 1);
            Ui.Check(form, "Ottimizzazione TCP Nagle");
            Ui.Apply(form);
            Set(Tcpip, "TcpNoDelay", 5);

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
