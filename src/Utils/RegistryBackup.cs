/*
 * Saves selected HKEY_LOCAL_MACHINE network settings in two independent ways. BackupValue records
 * single values and their kinds in static memory, and RestoreBackup later writes them back and
 * reports what changed, so a caller records values before altering them and restores afterwards.
 * CreateFullBackup reads a fixed set of TCP/IP, DNS cache and Psched policy values plus
 * per-adapter values through the 64-bit registry view. It writes them as a .reg file under the
 * user's documents folder and returns a BackupReport with one entry per value looked up.
 * FormatRegistryValue turns each value into .reg text for that file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using NetworkOptimizer.Models;
using System.Linq;
using System.Text;

namespace NetworkOptimizer.Utils
{
    public class RegistryBackup
    {
        /// <summary>
        /// SpecialFolder.Personal resolves to the user's documents folder; CreateFullBackup creates
        /// this subfolder when it is missing.
        /// </summary>
        private static readonly string BACKUP_FOLDER = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.Personal),
            "NetworkOptimizerBackups"
        );

        /// <summary>
        /// Shared static state keyed by key path, then value name. A later BackupValue of the same
        /// pair overwrites the earlier one. RestoreBackup empties it once every value is written back.
        /// Access is not synchronized.
        /// </summary>
        private static Dictionary<string, Dictionary<string, object>> backupValues = 
            new Dictionary<string, Dictionary<string, object>>();

        /// <summary>
        /// The kind of each recorded value, keyed by "path\name", so RestoreBackup writes it back
        /// as the same kind.
        /// </summary>
        private static Dictionary<string, RegistryValueKind> backupKinds =
            new Dictionary<string, RegistryValueKind>();

        // Metodo helper per formattare correttamente i valori del registro
        private static string FormatRegistryValue(object value, RegistryValueKind valueKind)
        {
            // Builds the right-hand side of a .reg line. DWord 64 gives dword:00000040 and -1
            // gives dword:FFFFFFFF, because the int is printed as eight hex digits in two's
            // complement. QWord pads to sixteen digits, and Binary {0x01,0xAB} gives hex:01,AB.
            // Kinds without a case, such as ExpandString, throw NotSupportedException, which
            // CreateFullBackup records as a failed entry.
            switch (valueKind)
            {
                // Example: the value C:\a"b becomes "C:\\a\"b".
                case RegistryValueKind.String:
                    // Backslashes and quotes inside the string are escaped, as regedit reads them.
                    return $"\"{value.ToString().Replace("\\", "\\\\").Replace("\"", "\\\"")}\"";
                    
                case RegistryValueKind.DWord:
                    return $"dword:{(int)value:X8}";
                    
                case RegistryValueKind.QWord:
                    return $"qword:{(long)value:X16}";
                    
                case RegistryValueKind.Binary:
                    return "hex:" + BitConverter.ToString((byte[])value).Replace("-", ",");
                    
                case RegistryValueKind.MultiString:
                    // UTF-16LE bytes joined by commas; each string ends with a 00,00 separator and
                    // the list with one more, as REG_MULTI_SZ stores them.
                    string[] strings = (string[])value;
                    // For {"a","b"} the text is a\0b\0\0, whose UTF-16LE bytes give
                    // hex(7):61,00,00,00,62,00,00,00,00,00; an empty array gives hex(7):00,00.
                    return "hex(7):" + BitConverter.ToString(Encoding.Unicode.GetBytes(
                        string.Concat(strings.Select(s => s + "\0")) + "\0")).Replace("-", ",");
                    
                default:
                    throw new NotSupportedException($"Tipo di valore del registro non supportato: {valueKind}");
            }
        }

        /// <summary>
        /// Records one HKLM value for a later RestoreBackup. Nothing is recorded when the key or
        /// value is missing, and exceptions are swallowed, so the caller cannot tell whether the
        /// value was stored. Calling this before a change captures the original; calling it again
        /// after the change overwrites that original.
        /// </summary>
        public static void BackupValue(string path, string valueName)
        {
            try
            {
                // Opened read-only through Registry.LocalMachine, which follows the process's
                // registry view, whereas CreateFullBackup forces the 64-bit view.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(path))
                {
                    if (key != null)
                    {
                        // Expandable strings are kept unexpanded, as they are stored.
                        var value = key.GetValue(valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                        if (value != null)
                        {
                            if (!backupValues.ContainsKey(path))
                                backupValues[path] = new Dictionary<string, object>();

                            backupValues[path][valueName] = value;
                            // The kind is read from the same open key right after the value, so
                            // both maps gain the pair together.
                            backupKinds[$"{path}\\{valueName}"] = key.GetValueKind(valueName);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Se il valore non esiste, non fare nulla
            }
        }

        /// <summary>
        /// Success is false when any value failed, WasRestored is true when at least one value was
        /// written, and RestoredSettings holds the per-value change texts.
        /// </summary>
        public class RestoreResult
        {
            public bool Success { get; set; }
            public string Message { get; set; }
            public bool WasRestored { get; set; }
            public List<string> RestoredSettings { get; set; } = new List<string>();
        }

        /// <summary>
        /// Writes every recorded value back to HKLM and builds a user-facing summary. The recorded
        /// set is cleared afterwards unless a value failed, so a second call after a full restore
        /// finds nothing to restore.
        /// </summary>
        public static RestoreResult RestoreBackup()
        {
            // Set by the first value written back; it decides which text opens the message and the
            // WasRestored flag.
            bool hasAnyRestore = false;
            var successfulRestores = new List<string>();
            var failedRestores = new List<string>();
            var detailedChanges = new List<string>();

            try
            {
                // Nothing recorded counts as success with nothing restored.
                if (backupValues.Count == 0)
                {
                    return new RestoreResult 
                    { 
                        Success = true, 
                        Message = "Nessun valore da ripristinare",
                        WasRestored = false
                    };
                }

                foreach (var pathEntry in backupValues)
                {
                    foreach (var valueEntry in pathEntry.Value)
                    {
                        try
                        {
                            // Each value is opened and written on its own, so one failure does not
                            // stop the others.
                            using (var key = Registry.LocalMachine.OpenSubKey(pathEntry.Key, true))
                            {
                                if (key != null)
                                {
                                    // Ottieni il valore attuale prima di ripristinare
                                    string currentValue = key.GetValue(valueEntry.Key)?.ToString() ?? "non impostato";
                                    
                                    // Ripristina il valore originale, con il tipo che aveva
                                    key.SetValue(valueEntry.Key, valueEntry.Value, backupKinds[$"{pathEntry.Key}\\{valueEntry.Key}"]);
                                    hasAnyRestore = true;
                                    successfulRestores.Add($"{pathEntry.Key}\\{valueEntry.Key}");
                                    
                                    // Each detail block names the value, the data found just
                                    // before the write, and the data written back, both as
                                    // ToString renders them.
                                    detailedChanges.Add($"- {valueEntry.Key}:\n" +
                                        $"  Valore precedente: {currentValue}\n" +
                                        $"  Ripristinato a: {valueEntry.Value}");
                                }
                                else
                                {
                                    // A key deleted since BackupValue is listed as failed, without
                                    // an error text.
                                    failedRestores.Add($"{pathEntry.Key}\\{valueEntry.Key}");
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // An exception here, such as a refused write, marks only this value as
                            // failed.
                            failedRestores.Add($"{pathEntry.Key}\\{valueEntry.Key} (Errore: {ex.Message})");
                        }
                    }
                }

                // Example: with one value restored and one key missing, the message is the
                // completion header and the one detail block, followed by the failure heading and
                // that path; Success is false and WasRestored is true.
                string message;
                // The failed list follows the restored changes, or stands alone when nothing was
                // restored.
                if (hasAnyRestore)
                {
                    message = "Ripristino completato.\n\n";
                    message += "Dettaglio modifiche ripristinate:\n" + string.Join("\n\n", detailedChanges);
                }
                else
                {
                    message = "Nessun valore ripristinato.";
                }

                // On any failure, every recorded value stays recorded, including those just
                // written, so a retry writes them all again.
                if (failedRestores.Count > 0)
                {
                    message += "\n\nImpossibile ripristinare i seguenti valori:\n" + 
                             string.Join("\n", failedRestores);
                }

                return new RestoreResult 
                { 
                    Success = failedRestores.Count == 0,
                    Message = message,
                    WasRestored = hasAnyRestore,
                    RestoredSettings = detailedChanges
                };
            }
            catch (Exception ex)
            {
                // Reached only by an error outside the per-value handling; the finally still
                // clears the recorded set when no per-value failure was logged before it.
                return new RestoreResult 
                { 
                    Success = false, 
                    Message = $"Errore durante il ripristino: {ex.Message}",
                    WasRestored = false
                };
            }
            finally
            {
                // A value that could not be written back stays recorded for the next attempt.
                if (failedRestores.Count == 0)
                    backupValues.Clear();
            }
        }

        /// <summary>
        /// Success stays true for values that are simply absent. It turns false only when reading
        /// or formatting a value throws, or when the whole backup fails. The file is still written
        /// when some entries failed.
        /// </summary>
        public static BackupReport CreateFullBackup()
        {
            var report = new BackupReport
            {
                Timestamp = DateTime.Now,
                Success = true
            };

            try
            {
                // Crea la cartella di backup se non esiste
                if (!Directory.Exists(BACKUP_FOLDER))
                {
                    Directory.CreateDirectory(BACKUP_FOLDER);
                }

                // Crea il file .reg nella cartella designata
                string fileName = Path.Combine(BACKUP_FOLDER, $"NetworkOptimizer_Backup_{DateTime.Now:yyyy-MM-dd_HH-mm-ss}.reg");
                // Set before any registry read, so the report names the file even when a later
                // step fails.
                report.BackupPath = fileName;

                // Inizia il file .reg
                var regContent = new StringBuilder();
                // This header marks a version 5 .reg file, which is written below as UTF-16
                // (Encoding.Unicode).
                regContent.AppendLine("Windows Registry Editor Version 5.00");
                regContent.AppendLine();

                // Definisci i percorsi principali da monitorare
                var criticalKeys = new Dictionary<string, string[]>
                {
                    { "SYSTEM\\CurrentControlSet\\Services\\Tcpip\\Parameters", 
                        new[] { "Tcp1323Opts", "GlobalMaxTcpWindowSize", "TcpWindowSize", "DefaultTTL", 
                               "MaxFreeTcbs", "MaxUserPort", "TcpTimedWaitDelay", "EnableTCPA",
                               "EnableRSS", "EnableTCPChimney", "EnableDCA", "EnableDynamicBacklog",
                               "MinimumDynamicBacklog", "MaximumDynamicBacklog", "DynamicBacklogGrowthDelta" } },
                    
                    { "SYSTEM\\CurrentControlSet\\Services\\Dnscache\\Parameters",
                        new[] { "MaxCacheTtl", "MaxNegativeCacheTtl" } },
                    
                    { "SOFTWARE\\Policies\\Microsoft\\Windows\\Psched",
                        new[] { "NonBestEffortLimit" } }
                };
                string adapterClassPath = "SYSTEM\\CurrentControlSet\\Control\\Class\\{4D36E972-E325-11CE-BFC1-08002BE10318}";

                // Uses the 64-bit view whatever the process bitness, so these reads see the native
                // keys.
                using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                {
                    // Le impostazioni delle schede stanno nelle sottochiavi numerate (0000, 0001, ...)
                    using (var classKey = baseKey.OpenSubKey(adapterClassPath))
                    {
                        // Only all-digit subkey names are taken; a missing class key adds nothing.
                        // With subkeys 0000 and 0001, two paths are added, each with the same five
                        // value names.
                        foreach (string subkeyName in classKey?.GetSubKeyNames().Where(name => name.All(char.IsDigit)) ?? new string[0])
                            criticalKeys.Add($"{adapterClassPath}\\{subkeyName}", new[] { "*SpeedDuplex", "*FlowControl", "*LsoV2IPv4", "*LsoV2IPv6", "*RSS" });
                    }

                    foreach (var path in criticalKeys)
                    {
                        // A key that cannot be opened is skipped entirely: it gets no section in
                        // the file and no entries in the report.
                        using (var key = baseKey.OpenSubKey(path.Key))
                        {
                            if (key != null)
                            {
                                // Scrivi l'intestazione della chiave nel file .reg
                                regContent.AppendLine($"[HKEY_LOCAL_MACHINE\\{path.Key}]");

                                // Esporta ogni valore specificato
                                foreach (string valueName in path.Value)
                                {
                                    // One entry per requested name, added to the report whatever
                                    // the outcome.
                                    var entry = new BackupReport.BackupEntry
                                    {
                                        KeyPath = path.Key,
                                        ValueName = valueName
                                    };

                                    try
                                    {
                                        object value = key.GetValue(valueName);
                                        // An absent value gets an error message but leaves
                                        // report.Success unchanged.
                                        if (value != null)
                                        {
                                            RegistryValueKind valueKind = key.GetValueKind(valueName);
                                            string formattedValue = FormatRegistryValue(value, valueKind);
                                            regContent.AppendLine($"\"{valueName}\"={formattedValue}");
                                            // The report keeps the .reg text, such as
                                            // dword:00000040, rather than the raw value.
                                            entry.Value = formattedValue;
                                            entry.WasBackedUp = true;
                                        }
                                        else
                                        {
                                            entry.ErrorMessage = "Valore non trovato nel registro";
                                            entry.WasBackedUp = false;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        entry.ErrorMessage = ex.Message;
                                        entry.WasBackedUp = false;
                                        // A value that cannot be read or formatted marks the whole
                                        // report as failed.
                                        report.Success = false;
                                    }

                                    report.Entries.Add(entry);
                                }
                                // A blank line ends each key's section in the file.
                                regContent.AppendLine();
                            }
                        }
                    }
                }

                // Salva il file .reg
                File.WriteAllText(fileName, regContent.ToString(), Encoding.Unicode);

                if (!report.Success)
                {
                    // One summary message, added in addition to the per-entry errors.
                    report.Errors.Add("Alcuni valori non sono stati salvati correttamente. Controlla i dettagli nel report.");
                }

                return report;
            }
            catch (Exception ex)
            {
                // Failures creating the folder, opening the base key or writing the file end here;
                // entries gathered so far stay in the report, and the file at BackupPath may not
                // exist.
                report.Success = false;
                report.Errors.Add($"Errore durante il backup: {ex.Message}");
                return report;
            }
        }
    }
}
