/*
 * Tests logic outside the windows directly: how OptimizationSummary.AddChange records changes, the
 * registry round-trip test that NetworkOptimizer runs, and the restore point helpers.
 */
using System;
using Microsoft.Win32;
using NetworkOptimizer.Managers;
using NetworkOptimizer.Utils;
using Xunit;

namespace NetworkOptimizer.Tests
{
    public class OptimizerTests
    {
        [Fact]
        public void AddChangeNamesBlankOldValuesAndIgnoresCaseWhenNothingChanges()
        {
            var summary = new OptimizationSummary();
            // An empty old value is recorded as Non impostato, and the given description is kept.
            summary.AddChange("TcpNoDelay", "", "1", "Nagle disattivato");
            // True and true differ only in case, so the change counts as none and its description
            // is replaced.
            summary.AddChange("EnableRSS", "True", "true", "RSS attivato");
            summary.AddChange("MTU", "1400", "1500", "MTU standard");

            Assert.Equal("Non impostato", summary.Changes[0].OriginalValue);
            Assert.Equal("Nagle disattivato", summary.Changes[0].Description);
            Assert.Equal("Ottimizzazione non necessaria", summary.Changes[1].Description);
            Assert.Equal("MTU standard", summary.Changes[2].Description);
        }

        [Fact]
        public void TestRegistryModificationRewritesTcpWindowSizeWithItsOwnValue()
        {
            const string Tcpip = @"SYSTEM\CurrentControlSet\Services\Tcpip\Parameters";
            using (var key = Registry.LocalMachine.CreateSubKey(Tcpip))
                key.SetValue("TcpWindowSize", 65535);

            // global:: is needed because inside NetworkOptimizer.Tests the bare name
            // NetworkOptimizer resolves to the namespace, not the class.
            new global::NetworkOptimizer.NetworkOptimizer().TestRegistryModification();

            using (var key = Registry.LocalMachine.OpenSubKey(Tcpip))
            {
                // The rewritten value keeps both its number and its DWORD kind.
                Assert.Equal(65535, key.GetValue("TcpWindowSize"));
                Assert.Equal(RegistryValueKind.DWord, key.GetValueKind("TcpWindowSize"));
            }
            // The two lines must be the last ones in today's log.
            Assert.EndsWith("INFO: Valore originale letto: 65535" + Environment.NewLine + "INFO: Test completato: stesso valore riscritto con successo" + Environment.NewLine, Ui.Log());
        }

        [Fact]
        public void RestorePointsNeedWindowsAndReportFailureHere()
        {
            // Each of the three calls is expected to return false here rather than throw.
            Assert.False(SystemRestorePoint.Create("Network Optimizer"));
            Assert.False(SystemRestorePoint.EnableSystemRestore());
            Assert.False(SystemRestoreManager.CreateRestorePoint("Network Optimizer"));
        }
    }
}
