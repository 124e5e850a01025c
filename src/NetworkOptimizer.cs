/*
 * Applies a fixed set of network tuning values and reports each group as an OptimizationResult
 * that carries before and after text. Every value goes through ModifyRegistry, which first calls
 * RegistryBackup.BackupValue. It then writes the real HKLM value only for a DisclaimerAccepted
 * name under a path containing NetworkOptimizer, and otherwise hands the path and name pair to the
 * instance's SimulatedRegistry. Methods that target adapters first open the real adapter class key
 * and each subkey through GetRegistryKeyWithFullControl, which requires the Administrators role
 * and adds a full-control rule to every key it opens for writing. Each public method catches its
 * own exceptions, turning them into a failed result plus a line in the daily log. Several methods
 * write the same value names, so the method called last decides the stored value.
 */
using System;
using System.Management;
using System.IO;
using System.Text;
using System.ServiceProcess;
using Microsoft.Win32;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Net.NetworkInformation;
using NetworkOptimizer.Utils;

namespace NetworkOptimizer
{
    /// <summary>
    /// Every public Optimize method follows the same pattern. It builds a parent OptimizationResult
    /// stamped with DateTime.Now, fills it from one or more per-value sub-results produced by
    /// ModifyRegistry, and turns any exception into Success false with ErrorDetails. Callers
    /// therefore receive a result object rather than an exception, except when LogMessage itself
    /// throws inside a catch block.
    /// </summary>
    public class NetworkOptimizer
    {
        /// <summary>
        /// Read relative to HKLM. The adapter methods open this key and then each of its subkeys. A
        /// subkey counts as an adapter only when it holds a DriverDesc value, and that value labels
        /// the adapter in every result line.
        /// </summary>
        private const string NETWORK_ADAPTER_PATH = @"SYSTEM\CurrentControlSet\Control\Class\{4d36e972-e325-11ce-bfc1-08002be10318}";
        /// <summary>
        /// Relative to HKLM. It is the target of every global TCP value written here: window sizes,
        /// Nagle, acknowledgment, ARP, Chimney, Fast Path, DNS and MTU. In the simulated branch it
        /// is only the path half of the pair given to SimulatedRegistry.
        /// </summary>
        private const string TCP_PARAMETERS_PATH = @"SYSTEM\CurrentControlSet\Services\Tcpip\Parameters";
        /// <summary>
        /// Receives every write whose path lacks NetworkOptimizer or whose name lacks
        /// DisclaimerAccepted, and that covers every call the Optimize methods make.
        /// </summary>
        private readonly SimulatedRegistry _simulatedRegistry;
        private readonly bool _simulationMode;

        public NetworkOptimizer(bool simulationMode = false)
        {
            _simulationMode = true; // Forziamo sempre il simulation mode per testare in sicurezza
            // Created once per instance, so all Optimize calls on one instance read and write the
            // same simulated store.
            _simulatedRegistry = new SimulatedRegistry();
        }

        /// <summary>
        /// Both levels go to standard output with an Italian prefix, and are appended to today's
        /// file in the Logs folder beside the executable, which LogViewerForm shows.
        /// </summary>
        private void LogMessage(string message, bool isError = false)
        {
            // The prefix is the only thing that tells errors apart from information, in both the
            // console and the file output.
            string line = isError ? $"ERRORE: {message}" : $"INFO: {message}";
            Console.WriteLine(line);

            // StartupPath comes from the Windows Forms Application class. CreateDirectory does
            // nothing when the folder already exists, so calling it on every message is harmless.
            string logPath = Path.Combine(System.Windows.Forms.Application.StartupPath, "Logs");
            Directory.CreateDirectory(logPath);
            // The date in the file name comes from DateTime.Now, so messages after local midnight
            // start a new file. Nothing here is caught: an IO failure propagates to the caller,
            // including from inside the catch blocks of the Optimize methods.
            File.AppendAllText(Path.Combine(logPath, $"NetworkOptimizer_{DateTime.Now:yyyy-MM-dd}.log"), line + Environment.NewLine);
        }
        /// <summary>
        /// Returns an HKLM subkey that the caller owns and must dispose. It returns null when the
        /// current identity is not in the Administrators role, when a read-only open finds no key,
        /// or when any step throws. Every null case is logged except the missing read-only key.
        /// With writable true, a missing key is created instead of reported, so this method can add
        /// keys under HKLM.
        /// </summary>
        private RegistryKey GetRegistryKeyWithFullControl(string keyPath, bool writable = true)
        {
            RegistryKey key = null;
            // Declared outside the try so that the finally block can dispose it on every path,
            // including the early return for a non-administrator.
            WindowsIdentity identity = null;
            try
            {
                // Verifica i permessi di amministratore
                identity = WindowsIdentity.GetCurrent();
                var principal = new WindowsPrincipal(identity);
                // IsInRole checks the token of the running process. A false result here is what
                // each adapter loop turns into its access exception, because the root key then
                // comes back null.
                if (!principal.IsInRole(WindowsBuiltInRole.Administrator))
                {
                    LogMessage("L'applicazione richiede privilegi di amministratore", true);
                    return null;
                }

                // Every path is opened relative to HKLM. No registry view is chosen explicitly, so
                // the process's default view applies.
                var localMachine = Registry.LocalMachine;
                // A writable open asks for full control, because SetAccessControl below needs the
                // right to change the key's permissions, which a plain writable handle lacks.
                key = writable
                    ? localMachine.OpenSubKey(keyPath, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.FullControl)
                    : localMachine.OpenSubKey(keyPath, false);
                
                // Creation happens only for a writable request. A read-only request for a missing
                // key falls through and returns null without logging.
                if (key == null && writable)
                {
                    // CreateSubKey opens the key if it exists, or creates the missing path. If it
                    // throws, the catch below returns null.
                    key = localMachine.CreateSubKey(keyPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
                    LogMessage($"Creata nuova chiave di registro: {keyPath}");
                }

                // The access rule for the current identity is added and saved every time a
                // writable key is opened. Any failure here (for example SetAccessControl being
                // denied) falls into the catch, which disposes the opened key and returns null.
                if (key != null && writable)
                {
                    // Assicuriamoci che l'utente abbia il controllo completo
                    var security = key.GetAccessControl();
                    // The rule grants full control to the current user's name. Through both
                    // inheritance flags with no propagation limit, it applies to this key and is
                    // inherited by the keys beneath it.
                    var rule = new RegistryAccessRule(
                        identity.Name,
                        RegistryRights.FullControl,
                        InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                        PropagationFlags.None,
                        AccessControlType.Allow
                    );
                    // AddAccessRule changes only the descriptor object read from the key. Nothing
                    // reaches the registry until SetAccessControl on the next line.
                    security.AddAccessRule(rule);
                    // Once saved, the rule stays on the key after the handle is disposed, so it
                    // outlives this call.
                    key.SetAccessControl(security);
                }

                // Ownership passes to the caller here. Every caller in this class wraps the call
                // in a using block.
                return key;
            }
            catch (Exception ex)
            {
                // Releases a key that was opened before the failure, for example when CreateSubKey
                // succeeded but GetAccessControl or SetAccessControl threw, so no handle outlives
                // the null return.
                key?.Dispose();
                LogMessage($"Errore nell'accesso al registro: {ex.Message}", true);
                return null;
            }
            finally
            {
                // Runs after the return value is chosen, on every path. identity.Name has already
                // been read into the access rule by this point.
                identity?.Dispose();
            }
        }

        /// <summary>
        /// Writes *FlowControl = 0 to every adapter subkey that has a DriverDesc, wired or
        /// wireless. Success means at least one adapter write succeeded. The original and new
        /// strings hold one line per successful adapter, in the order GetSubKeyNames returned them.
        /// </summary>
        public OptimizationResult OptimizeFlowControl()
        {
            // Only this parent result gets a Timestamp and the fixed RegistryPath. The per-adapter
            // sub-results carry their own name and path, and are discarded once their values are
            // copied into the text lines.
            var result = new OptimizationResult
            {
                OptimizationName = "Ottimizzazione Flow Control",
                Timestamp = DateTime.Now,
                RegistryPath = NETWORK_ADAPTER_PATH
            };

            try
            {
                // The root is opened through the writable, full-control path. Enumerating adapters
                // therefore also adds the access rule to the class key and needs administrator
                // rights.
                using (var key = GetRegistryKeyWithFullControl(NETWORK_ADAPTER_PATH, true))
                {
                    // The exception message ends up in ErrorDetails through the catch below, with
                    // Success false and the general error message.
                    if (key == null)
                        throw new Exception("Impossibile accedere alle chiavi degli adattatori di rete");

                    bool flowControlModified = false;
                    StringBuilder originalValues = new StringBuilder();
                    StringBuilder newValues = new StringBuilder();

                    // GetSubKeyNames returns the names once. Subkeys added or removed while the
                    // loop runs are not seen.
                    foreach (string subkeyName in key.GetSubKeyNames())
                    {
                        string adapterPath = $"{NETWORK_ADAPTER_PATH}\\{subkeyName}";
                        // Called with the default writable true, so each adapter subkey is also
                        // opened with full control and receives the access rule. A subkey that
                        // cannot be opened comes back null and is skipped rather than ending the
                        // loop.
                        using (var adapterKey = GetRegistryKeyWithFullControl(adapterPath))
                        {
                            // The null-conditional covers both a null key and a missing DriverDesc
                            // value. Either way the subkey is skipped silently.
                            if (adapterKey?.GetValue("DriverDesc") != null)
                            {
                                // Reads DriverDesc a second time and takes its ToString form as
                                // the adapter label used in names and result lines.
                                string driverDesc = adapterKey.GetValue("DriverDesc").ToString();
                                var subResult = new OptimizationResult
                                {
                                    OptimizationName = $"Flow Control - {driverDesc}",
                                    RegistryPath = adapterPath
                                };

                                // Goes through ModifyRegistry, so there is a backup call first,
                                // and the value is then stored in the simulated store under the
                                // full adapter path.
                                ModifyRegistry(adapterPath, "*FlowControl", 0, subResult);

                                // A failed write adds no line for this adapter and does not stop
                                // the loop.
                                if (subResult.Success)
                                {
                                    originalValues.AppendLine($"{driverDesc}: {subResult.OriginalValue}");
                                    newValues.AppendLine($"{driverDesc}: {subResult.NewValue}");
                                    flowControlModified = true;
                                }
                            }
                        }
                    }

                    // AppendLine leaves a trailing newline, which TrimEnd removes. With adapters A
                    // and B the text is "A: x", a newline, then "B: y"; with no successful adapter
                    // it is the empty string.
                    result.OriginalValue = originalValues.ToString().TrimEnd();
                    result.NewValue = newValues.ToString().TrimEnd();
                    result.Success = flowControlModified;
                    // The same message appears when adapters exist but every write failed, because
                    // the flag only tracks successful writes.
                    result.Message = flowControlModified ? "Flow Control ottimizzato con successo" : "Nessun adattatore trovato";
                }
            }
            catch (Exception ex)
            {
                // Covers every exception, including the access exception above. OriginalValue and
                // NewValue are assigned only after the loop completes, so a failure inside the
                // loop leaves them unset, while writes already made to earlier adapters remain.
                result.Success = false;
                result.Message = "Errore durante l'ottimizzazione del Flow Control";
                result.ErrorDetails = ex.Message;
                LogMessage($"Errore durante l'ottimizzazione Flow Control: {ex.Message}", true);
            }

            return result;
        }

        /// <summary>
        /// Writes three global TCP values in a fixed order. Success needs all three. A failure in
        /// one does not stop or undo the others, so a partial run reports Success false while the
        /// successful writes stay stored.
        /// </summary>
        public OptimizationResult OptimizeTcpIpBuffer()
        {
            var result = new OptimizationResult
            {
                OptimizationName = "Ottimizzazione buffer TCP/IP",
                Timestamp = DateTime.Now,
                RegistryPath = TCP_PARAMETERS_PATH
            };

            try
            {
                // Each sub-result is named after its value, but only its Success, OriginalValue
                // and NewValue are read afterwards.
                var globalMaxResult = new OptimizationResult { OptimizationName = "GlobalMaxTcpWindowSize" };
                var tcpWindowResult = new OptimizationResult { OptimizationName = "TcpWindowSize" };
                var tcp1323Result = new OptimizationResult { OptimizationName = "Tcp1323Opts" };

                ModifyRegistry(TCP_PARAMETERS_PATH, "GlobalMaxTcpWindowSize", 65535, globalMaxResult);
                ModifyRegistry(TCP_PARAMETERS_PATH, "TcpWindowSize", 65535, tcpWindowResult);
                // Tcp1323Opts is also written, with the same value 1, by OptimizeTcpTimestamps, so
                // running both methods writes it twice.
                ModifyRegistry(TCP_PARAMETERS_PATH, "Tcp1323Opts", 1, tcp1323Result);

                // A logical AND: outcomes of true, false, true give false, and the message below
                // switches to the failure text.
                result.Success = globalMaxResult.Success && tcpWindowResult.Success && tcp1323Result.Success;
                // Built even on failure. A failed sub-result contributes whatever its
                // OriginalValue was left as, because the simulated branch sets it only after a
                // successful store write.
                result.OriginalValue = $"GlobalMax={globalMaxResult.OriginalValue}, WindowSize={tcpWindowResult.OriginalValue}, Tcp1323={tcp1323Result.OriginalValue}";
                result.NewValue = $"GlobalMax={globalMaxResult.NewValue}, WindowSize={tcpWindowResult.NewValue}, Tcp1323={tcp1323Result.NewValue}";
                result.Message = result.Success ? "Buffer TCP/IP ottimizzati con successo" : "Errore nell'ottimizzazione dei buffer TCP/IP";
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = "Errore durante l'ottimizzazione buffer TCP/IP";
                result.ErrorDetails = ex.Message;
                LogMessage($"Errore nell'ottimizzazione buffer TCP/IP: {ex.Message}", true);
            }

            return result;
        }

        /// <summary>
        /// Writes NonBestEffortLimit = 0 under the Psched policy key. The single sub-result's
        /// outcome and values are copied straight into the parent.
        /// </summary>
        public OptimizationResult OptimizeQoS()
        {
            var result = new OptimizationResult
            {
                OptimizationName = "Ottimizzazione QoS",
                Timestamp = DateTime.Now,
                RegistryPath = @"SOFTWARE\Policies\Microsoft\Windows\Psched"
            };

            try
            {
                var nonBestEffortResult = new OptimizationResult { OptimizationName = "NonBestEffortLimit" };
                // The path argument is result.RegistryPath, so editing the initializer above
                // changes where the value is written, as well as what is reported.
                ModifyRegistry(result.RegistryPath, "NonBestEffortLimit", 0, nonBestEffortResult);

                result.Success = nonBestEffortResult.Success;
                result.OriginalValue = nonBestEffortResult.OriginalValue;
                result.NewValue = nonBestEffortResult.NewValue;
                result.Message = result.Success ? "QoS ottimizzato con successo" : "Errore nell'ottimizzazione QoS";
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = "Errore durante l'ottimizzazione QoS";
                result.ErrorDetails = ex.Message;
                LogMessage($"Errore durante l'ottimizzazione QoS: {ex.Message}", true);
            }

            return result;
        }

        /// <summary>
        /// A single write of TcpNoDelay on the global TCP key. Success, OriginalValue and NewValue
        /// mirror that one sub-result.
        /// </summary>
        public OptimizationResult OptimizeTcpNagle()
        {
            var result = new OptimizationResult
            {
                OptimizationName = "Ottimizzazione TCP Nagle",
                Timestamp = DateTime.Now,
                RegistryPath = TCP_PARAMETERS_PATH
            };

            try
            {
                var tcpResult = new OptimizationResult { OptimizationName = "TcpNoDelay" };
                // 1 disattiva l'algoritmo di Nagle
                ModifyRegistry(TCP_PARAMETERS_PATH, "TcpNoDelay", 1, tcpResult);

                result.Success = tcpResult.Success;
                result.OriginalValue = tcpResult.OriginalValue;
                result.NewValue = tcpResult.NewValue;
                result.Message = result.Success ? "Algoritmo di Nagle configurato con successo" : "Errore nella configurazione dell'algoritmo di Nagle";
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = "Errore durante la configurazione dell'algoritmo di Nagle";
                result.ErrorDetails = ex.Message;
                LogMessage($"Errore durante la configurazione dell'algoritmo di Nagle: {ex.Message}", true);
            }

            return result;
        }

        /// <summary>
        /// A single write of DisabledComponents = 32 on the Tcpip6 parameters key. As in
        /// OptimizeQoS, the write path is taken from result.RegistryPath.
        /// </summary>
        public OptimizationResult OptimizeIPv6()
        {
            var result = new OptimizationResult
            {
                OptimizationName = "Ottimizzazione IPv6",
                Timestamp = DateTime.Now,
                RegistryPath = @"SYSTEM\CurrentControlSet\Services\Tcpip6\Parameters"
            };

            try
            {
                var ipv6Result = new OptimizationResult { OptimizationName = "DisabledComponents" };
                ModifyRegistry(result.RegistryPath, "DisabledComponents", 32, ipv6Result);

                result.Success = ipv6Result.Success;
                result.OriginalValue = ipv6Result.OriginalValue;
                result.NewValue = ipv6Result.NewValue;
                result.Message = result.Success ? "IPv6 ottimizzato con successo" : "Errore nell'ottimizzazione IPv6";
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = "Errore durante l'ottimizzazione IPv6";
                result.ErrorDetails = ex.Message;
                LogMessage($"Errore durante l'ottimizzazione IPv6: {ex.Message}", true);
            }

            return result;
        }

        /// <summary>
        /// Writes TcpAckFrequency = 1 and then TcpDelAckTicks = 0 on the global TCP key. Both must
        /// succeed for Success, and each value is reported under its own label.
        /// </summary>
        public OptimizationResult OptimizeTcpAcknowledgment()
        {
            var result = new OptimizationResult
            {
                OptimizationName = "Ottimizzazione TCP Acknowledgment",
                Timestamp = DateTime.Now,
                RegistryPath = TCP_PARAMETERS_PATH
            };

            try
            {
                var ackResult = new OptimizationResult { OptimizationName = "TcpAckFrequency" };
                var delackResult = new OptimizationResult { OptimizationName = "TcpDelAckTicks" };

                ModifyRegistry(TCP_PARAMETERS_PATH, "TcpAckFrequency", 1, ackResult);
                ModifyRegistry(TCP_PARAMETERS_PATH, "TcpDelAckTicks", 0, delackResult);

                // If TcpAckFrequency succeeds and TcpDelAckTicks fails, Success is false even
                // though the first value was already stored.
                result.Success = ackResult.Success && delackResult.Success;
                result.OriginalValue = $"AckFrequency={ackResult.OriginalValue}, DelAckTicks={delackResult.OriginalValue}";
                result.NewValue = $"AckFrequency={ackResult.NewValue}, DelAckTicks={delackResult.NewValue}";
                result.Message = result.Success ? "TCP Acknowledgment ottimizzato con successo" : "Errore nell'ottimizzazione TCP Acknowledgment";
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = "Errore durante l'ottimizzazione TCP Acknowledgment";
                result.ErrorDetails = ex.Message;
                LogMessage($"Errore durante l'ottimizzazione TCP Acknowledgment: {ex.Message}", true);
            }

            return result;
        }

        /// <summary>
        /// Writes the two ARP cache lifetimes on the global TCP key. Success needs both, and each
        /// original value is reported under its own label.
        /// </summary>
        public OptimizationResult OptimizeArpCache()
        {
            var result = new OptimizationResult
            {
                OptimizationName = "Ottimizzazione cache ARP",
                Timestamp = DateTime.Now,
                RegistryPath = TCP_PARAMETERS_PATH
            };

            try
            {
                var arpMinResult = new OptimizationResult { OptimizationName = "ArpCacheMinReferencedLife" };
                var arpCacheResult = new OptimizationResult { OptimizationName = "ArpCacheLife" };

                // Valori ottimizzati: Min Life 60 secondi, Cache Life 300 secondi
                ModifyRegistry(TCP_PARAMETERS_PATH, "ArpCacheMinReferencedLife", 60, arpMinResult);
                ModifyRegistry(TCP_PARAMETERS_PATH, "ArpCacheLife", 300, arpCacheResult);

                result.Success = arpMinResult.Success && arpCacheResult.Success;
                result.OriginalValue = $"MinReferencedLife={arpMinResult.OriginalValue}, CacheLife={arpCacheResult.OriginalValue}";
                result.NewValue = $"MinReferencedLife={arpMinResult.NewValue}, CacheLife={arpCacheResult.NewValue}";
                result.Message = result.Success ? "Cache ARP ottimizzata con successo" : "Errore nell'ottimizzazione cache ARP";
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = "Errore durante l'ottimizzazione della cache ARP";
                result.ErrorDetails = ex.Message;
                LogMessage($"Errore durante l'ottimizzazione della cache ARP: {ex.Message}", true);
            }

            return result;
        }

        /// <summary>
        /// The per-adapter form for LSO: every adapter with a DriverDesc gets LSOv1IPv4 = 1 and
        /// LSOv2IPv6 = 1. Unlike the global methods, one success out of the two is enough for an
        /// adapter to be listed, and one listed adapter is enough for Success.
        /// </summary>
        public OptimizationResult OptimizeLSO()
        {
            var result = new OptimizationResult
            {
                OptimizationName = "Ottimizzazione Large Send Offload (LSO)",
                Timestamp = DateTime.Now,
                RegistryPath = NETWORK_ADAPTER_PATH
            };

            try
            {
                using (var key = GetRegistryKeyWithFullControl(NETWORK_ADAPTER_PATH, true))
                {
                    if (key == null)
                        throw new Exception("Impossibile accedere alle chiavi degli adattatori di rete");

                    bool lsoModified = false;
                    StringBuilder originalValues = new StringBuilder();
                    StringBuilder newValues = new StringBuilder();

                    foreach (string subkeyName in key.GetSubKeyNames())
                    {
                        string adapterPath = $"{NETWORK_ADAPTER_PATH}\\{subkeyName}";
                        using (var adapterKey = GetRegistryKeyWithFullControl(adapterPath))
                        {
                            if (adapterKey?.GetValue("DriverDesc") != null)
                            {
                                string driverDesc = adapterKey.GetValue("DriverDesc").ToString();
                                var ipv4Result = new OptimizationResult { OptimizationName = $"LSO IPv4 - {driverDesc}" };
                                var ipv6Result = new OptimizationResult { OptimizationName = $"LSO IPv6 - {driverDesc}" };

                                ModifyRegistry(adapterPath, "LSOv1IPv4", 1, ipv4Result); // Enable
                                ModifyRegistry(adapterPath, "LSOv2IPv6", 1, ipv6Result); // Enable

                                // OR, not AND. If IPv4 succeeds and IPv6 fails, the adapter is
                                // still listed, and its IPv6 fields show whatever the failed
                                // sub-result was left holding.
                                if (ipv4Result.Success || ipv6Result.Success)
                                {
                                    originalValues.AppendLine($"{driverDesc}: IPv4={ipv4Result.OriginalValue}, IPv6={ipv6Result.OriginalValue}");
                                    newValues.AppendLine($"{driverDesc}: IPv4={ipv4Result.NewValue}, IPv6={ipv6Result.NewValue}");
                                    lsoModified = true;
                                }
                            }
                        }
                    }

                    result.OriginalValue = originalValues.ToString().TrimEnd();
                    result.NewValue = newValues.ToString().TrimEnd();
                    result.Success = lsoModified;
                    result.Message = lsoModified ? "LSO ottimizzato con successo" : "Nessun adattatore trovato";
                }
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = "Errore durante l'ottimizzazione LSO";
                result.ErrorDetails = ex.Message;
                LogMessage($"Errore durante l'ottimizzazione LSO: {ex.Message}", true);
            }

            return result;
        }

        /// <summary>
        /// Sets *RssBaseProcNumber = 2 and *NumRssQueues = 4 on each adapter with a DriverDesc.
        /// Reporting follows the same either-write-succeeds rule as OptimizeLSO.
        /// </summary>
        public OptimizationResult OptimizeRSS()
        {
            var result = new OptimizationResult
            {
                OptimizationName = "Ottimizzazione Receive Side Scaling (RSS)",
                Timestamp = DateTime.Now,
                RegistryPath = NETWORK_ADAPTER_PATH
            };

            try
            {
                using (var key = GetRegistryKeyWithFullControl(NETWORK_ADAPTER_PATH, true))
                {
                    if (key == null)
                        throw new Exception("Impossibile accedere alle chiavi degli adattatori di rete");

                    bool rssModified = false;
                    StringBuilder originalValues = new StringBuilder();
                    StringBuilder newValues = new StringBuilder();

                    foreach (string subkeyName in key.GetSubKeyNames())
                    {
                        string adapterPath = $"{NETWORK_ADAPTER_PATH}\\{subkeyName}";
                        using (var adapterKey = GetRegistryKeyWithFullControl(adapterPath))
                        {
                            if (adapterKey?.GetValue("DriverDesc") != null)
                            {
                                string driverDesc = adapterKey.GetValue("DriverDesc").ToString();
                                var rssResult = new OptimizationResult { OptimizationName = $"RSS BaseProcNumber - {driverDesc}" };
                                var numQueuesResult = new OptimizationResult { OptimizationName = $"RSS NumQueues - {driverDesc}" };

                                ModifyRegistry(adapterPath, "*RssBaseProcNumber", 2, rssResult);
                                ModifyRegistry(adapterPath, "*NumRssQueues", 4, numQueuesResult);

                                // An adapter where both writes fail contributes no line; if that
                                // holds for every adapter, the result is "Nessun adattatore
                                // trovato".
                                if (rssResult.Success || numQueuesResult.Success)
                                {
                                    originalValues.AppendLine($"{driverDesc}: BaseProcNumber={rssResult.OriginalValue}, NumQueues={numQueuesResult.OriginalValue}");
                                    newValues.AppendLine($"{driverDesc}: BaseProcNumber={rssResult.NewValue}, NumQueues={numQueuesResult.NewValue}");
                                    rssModified = true;
                                }
                            }
                        }
                    }

                    result.OriginalValue = originalValues.ToString().TrimEnd();
                    result.NewValue = newValues.ToString().TrimEnd();
                    result.Success = rssModified;
                    result.Message = rssModified ? "RSS ottimizzato con successo" : "Nessun adattatore trovato";
                }
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = "Errore durante l'ottimizzazione RSS";
                result.ErrorDetails = ex.Message;
                LogMessage($"Errore durante l'ottimizzazione RSS: {ex.Message}", true);
            }

            return result;
        }

        /// <summary>
        /// A single write of EnableTCPChimney = 0 on the global TCP key, mirrored into the parent
        /// result.
        /// </summary>
        public OptimizationResult OptimizeTcpChimney()
        {
            var result = new OptimizationResult
            {
                OptimizationName = "Ottimizzazione TCP Chimney",
                Timestamp = DateTime.Now,
                RegistryPath = TCP_PARAMETERS_PATH
            };

            try
            {
                var chimneyResult = new OptimizationResult { OptimizationName = "EnableTCPChimney" };
                ModifyRegistry(TCP_PARAMETERS_PATH, "EnableTCPChimney", 0, chimneyResult);

                result.Success = chimneyResult.Success;
                result.OriginalValue = chimneyResult.OriginalValue;
                result.NewValue = chimneyResult.NewValue;
                result.Message = result.Success ? "TCP Chimney ottimizzato con successo" : "Errore nell'ottimizzazione TCP Chimney";
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = "Errore durante l'ottimizzazione TCP Chimney";
                result.ErrorDetails = ex.Message;
                LogMessage($"Errore durante l'ottimizzazione TCP Chimney: {ex.Message}", true);
            }

            return result;
        }

        /// <summary>
        /// A single write of EnableTCPA = 1 on the global TCP key, mirrored into the parent result.
        /// </summary>
        public OptimizationResult OptimizeTcpFastPath()
        {
            var result = new OptimizationResult
            {
                OptimizationName = "Ottimizzazione TCP Fast Path",
                Timestamp = DateTime.Now,
                RegistryPath = TCP_PARAMETERS_PATH
            };

            try
            {
                var fastPathResult = new OptimizationResult { OptimizationName = "EnableTCPA" };
                ModifyRegistry(TCP_PARAMETERS_PATH, "EnableTCPA", 1, fastPathResult);

                result.Success = fastPathResult.Success;
                result.OriginalValue = fastPathResult.OriginalValue;
                result.NewValue = fastPathResult.NewValue;
                result.Message = result.Success ? "TCP Fast Path ottimizzato con successo" : "Errore nell'ottimizzazione TCP Fast Path";
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = "Errore durante l'ottimizzazione TCP Fast Path";
                result.ErrorDetails = ex.Message;
                LogMessage($"Errore durante l'ottimizzazione TCP Fast Path: {ex.Message}", true);
            }

            return result;
        }

        /// <summary>
        /// Writes only Tcp1323Opts = 1, the same name and value that OptimizeTcpIpBuffer writes as
        /// its third step. Either method alone leaves the value at 1.
        /// </summary>
        public OptimizationResult OptimizeTcpTimestamps()
        {
            var result = new OptimizationResult
            {
                OptimizationName = "Ottimizzazione TCP Timestamps",
                Timestamp = DateTime.Now,
                RegistryPath = TCP_PARAMETERS_PATH
            };

            try
            {
                var timestampsResult = new OptimizationResult { OptimizationName = "Tcp1323Opts" };
                // Valore 1 = Solo window scaling (più performante per reti veloci)
                ModifyRegistry(TCP_PARAMETERS_PATH, "Tcp1323Opts", 1, timestampsResult);

                result.Success = timestampsResult.Success;
                result.OriginalValue = timestampsResult.OriginalValue;
                result.NewValue = timestampsResult.NewValue;
                result.Message = result.Success ? "TCP Timestamps ottimizzato con successo" : "Errore nell'ottimizzazione TCP Timestamps";
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = "Errore durante l'ottimizzazione TCP Timestamps";
                result.ErrorDetails = ex.Message;
                LogMessage($"Errore durante l'ottimizzazione TCP Timestamps: {ex.Message}", true);
            }

            return result;
        }

        /// <summary>
        /// Writes *TransmitBuffers and *ReceiveBuffers = 256, but only on adapters whose
        /// description passes the wireless test below. OptimizeNetworkAdapterBuffers writes the
        /// same two names with 512 on every adapter, so for a wireless adapter the method run last
        /// sets the stored value.
        /// </summary>
        public OptimizationResult OptimizeMIMOSettings()
        {
            var result = new OptimizationResult
            {
                OptimizationName = "Ottimizzazione MIMO Settings",
                Timestamp = DateTime.Now,
                RegistryPath = NETWORK_ADAPTER_PATH
            };

            try
            {
                using (var key = GetRegistryKeyWithFullControl(NETWORK_ADAPTER_PATH, true))
                {
                    if (key == null)
                        throw new Exception("Impossibile accedere alle chiavi degli adattatori di rete");

                    bool mimoModified = false;
                    StringBuilder originalValues = new StringBuilder();
                    StringBuilder newValues = new StringBuilder();

                    foreach (string subkeyName in key.GetSubKeyNames())
                    {
                        string adapterPath = $"{NETWORK_ADAPTER_PATH}\\{subkeyName}";
                        using (var adapterKey = GetRegistryKeyWithFullControl(adapterPath))
                        {
                            if (adapterKey?.GetValue("DriverDesc") != null)
                            {
                                string driverDesc = adapterKey.GetValue("DriverDesc").ToString();
                                // A case-insensitive substring test on the description, using the
                                // current culture's ToLower. A description such as "Dual Band
                                // Wireless-AC" lowercases to a string containing "wireless" and
                                // passes. A description with neither substring is skipped without
                                // any result line. The same test appears in every wireless-only
                                // method.
                                if (driverDesc.ToLower().Contains("wireless") || driverDesc.ToLower().Contains("wifi"))
                                {
                                    var txResult = new OptimizationResult { OptimizationName = $"TransmitBuffers - {driverDesc}" };
                                    var rxResult = new OptimizationResult { OptimizationName = $"ReceiveBuffers - {driverDesc}" };

                                    // Impostiamo entrambi a 256 per massimizzare il throughput
                                    ModifyRegistry(adapterPath, "*TransmitBuffers", 256, txResult);
                                    // Both names are written to the same adapter path, and each
                                    // has its own sub-result, so one can fail without affecting
                                    // the other.
                                    ModifyRegistry(adapterPath, "*ReceiveBuffers", 256, rxResult);

                                    if (txResult.Success || rxResult.Success)
                                    {
                                        originalValues.AppendLine($"{driverDesc}: Tx={txResult.OriginalValue}, Rx={rxResult.OriginalValue}");
                                        newValues.AppendLine($"{driverDesc}: Tx={txResult.NewValue}, Rx={rxResult.NewValue}");
                                        mimoModified = true;
                                    }
                                }
                            }
                        }
                    }

                    result.OriginalValue = originalValues.ToString().TrimEnd();
                    result.NewValue = newValues.ToString().TrimEnd();
                    result.Success = mimoModified;
                    // The failure text names wireless adapters because non-wireless ones never
                    // reach the writes.
                    result.Message = mimoModified ? "MIMO Settings ottimizzate con successo" : "Nessun adattatore wireless trovato";
                }
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = "Errore durante l'ottimizzazione MIMO Settings";
                result.ErrorDetails = ex.Message;
                LogMessage($"Errore durante l'ottimizzazione MIMO Settings: {ex.Message}", true);
            }

            return result;
        }

        /// <summary>
        /// Wireless-only: each matching adapter gets *WirelessMode = 2 and *802.11nMode = 1. An
        /// adapter is listed when either write succeeds.
        /// </summary>
        public OptimizationResult OptimizeWirelessMode()
        {
            var result = new OptimizationResult
            {
                OptimizationName = "Ottimizzazione Wireless Mode",
                Timestamp = DateTime.Now,
                RegistryPath = NETWORK_ADAPTER_PATH
            };

            try
            {
                using (var key = GetRegistryKeyWithFullControl(NETWORK_ADAPTER_PATH, true))
                {
                    if (key == null)
                        throw new Exception("Impossibile accedere alle chiavi degli adattatori di rete");

                    bool modeModified = false;
                    StringBuilder originalValues = new StringBuilder();
                    StringBuilder newValues = new StringBuilder();

                    foreach (string subkeyName in key.GetSubKeyNames())
                    {
                        string adapterPath = $"{NETWORK_ADAPTER_PATH}\\{subkeyName}";
                        using (var adapterKey = GetRegistryKeyWithFullControl(adapterPath))
                        {
                            if (adapterKey?.GetValue("DriverDesc") != null)
                            {
                                string driverDesc = adapterKey.GetValue("DriverDesc").ToString();
                                if (driverDesc.ToLower().Contains("wireless") || driverDesc.ToLower().Contains("wifi"))
                                {
                                    var modeResult = new OptimizationResult { OptimizationName = $"WirelessMode - {driverDesc}" };
                                    var nModeResult = new OptimizationResult { OptimizationName = $"802.11nMode - {driverDesc}" };

                                    ModifyRegistry(adapterPath, "*WirelessMode", 2, modeResult); // 802.11n = 2
                                    ModifyRegistry(adapterPath, "*802.11nMode", 1, nModeResult); // Enable

                                    if (modeResult.Success || nModeResult.Success)
                                    {
                                        originalValues.AppendLine($"{driverDesc}: WMode={modeResult.OriginalValue}, nMode={nModeResult.OriginalValue}");
                                        newValues.AppendLine($"{driverDesc}: WMode={modeResult.NewValue}, nMode={nModeResult.NewValue}");
                                        modeModified = true;
                                    }
                                }
                            }
                        }
                    }

                    result.OriginalValue = originalValues.ToString().TrimEnd();
                    result.NewValue = newValues.ToString().TrimEnd();
                    result.Success = modeModified;
                    result.Message = modeModified ? "Wireless Mode ottimizzato con successo" : "Nessun adattatore wireless trovato";
                }
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = "Errore durante l'ottimizzazione Wireless Mode";
                result.ErrorDetails = ex.Message;
                LogMessage($"Errore durante l'ottimizzazione Wireless Mode: {ex.Message}", true);
            }

            return result;
        }

        /// <summary>
        /// Wireless-only, with one value per adapter: RoamingAggressiveness = 3, listed only when
        /// that write succeeds. Unlike the other per-adapter names here, this one has no leading
        /// asterisk, and it is passed through unchanged.
        /// </summary>
        public OptimizationResult OptimizeRoamingAggressiveness()
        {
            var result = new OptimizationResult
            {
                OptimizationName = "Ottimizzazione Roaming Aggressiveness",
                Timestamp = DateTime.Now,
                RegistryPath = NETWORK_ADAPTER_PATH
            };

            try
            {
                using (var key = GetRegistryKeyWithFullControl(NETWORK_ADAPTER_PATH, true))
                {
                    if (key == null)
                        throw new Exception("Impossibile accedere alle chiavi degli adattatori di rete");

                    bool roamingModified = false;
                    StringBuilder originalValues = new StringBuilder();
                    StringBuilder newValues = new StringBuilder();

                    foreach (string subkeyName in key.GetSubKeyNames())
                    {
                        string adapterPath = $"{NETWORK_ADAPTER_PATH}\\{subkeyName}";
                        using (var adapterKey = GetRegistryKeyWithFullControl(adapterPath))
                        {
                            if (adapterKey?.GetValue("DriverDesc") != null)
                            {
                                string driverDesc = adapterKey.GetValue("DriverDesc").ToString();
                                if (driverDesc.ToLower().Contains("wireless") || driverDesc.ToLower().Contains("wifi"))
                                {
                                    var roamingResult = new OptimizationResult { OptimizationName = $"RoamingAggressiveness - {driverDesc}" };
                                    
                                    // 3 = Medium (bilanciato tra stabilità e velocità di roaming)
                                    ModifyRegistry(adapterPath, "RoamingAggressiveness", 3, roamingResult);

                                    if (roamingResult.Success)
                                    {
                                        originalValues.AppendLine($"{driverDesc}: {roamingResult.OriginalValue}");
                                        newValues.AppendLine($"{driverDesc}: {roamingResult.NewValue}");
                                        roamingModified = true;
                                    }
                                }
                            }
                        }
                    }

                    result.OriginalValue = originalValues.ToString().TrimEnd();
                    result.NewValue = newValues.ToString().TrimEnd();
                    result.Success = roamingModified;
                    result.Message = roamingModified ? "Roaming Aggressiveness ottimizzato con successo" : "Nessun adattatore wireless trovato";
                }
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = "Errore durante l'ottimizzazione Roaming Aggressiveness";
                result.ErrorDetails = ex.Message;
                LogMessage($"Errore durante l'ottimizzazione Roaming Aggressiveness: {ex.Message}", true);
            }

            return result;
        }
        
        /// <summary>
        /// Wireless-only: writes *ChannelWidth24 and *ChannelWidth5, both with 1. The adapter is
        /// listed when either write succeeds, with the two values labelled by band.
        /// </summary>
        public OptimizationResult OptimizeChannelWidth()
        {
            var result = new OptimizationResult
            {
                OptimizationName = "Ottimizzazione Channel Width",
                Timestamp = DateTime.Now,
                RegistryPath = NETWORK_ADAPTER_PATH
            };

            try
            {
                using (var key = GetRegistryKeyWithFullControl(NETWORK_ADAPTER_PATH, true))
                {
                    if (key == null)
                        throw new Exception("Impossibile accedere alle chiavi degli adattatori di rete");

                    bool widthModified = false;
                    StringBuilder originalValues = new StringBuilder();
                    StringBuilder newValues = new StringBuilder();

                    foreach (string subkeyName in key.GetSubKeyNames())
                    {
                        string adapterPath = $"{NETWORK_ADAPTER_PATH}\\{subkeyName}";
                        using (var adapterKey = GetRegistryKeyWithFullControl(adapterPath))
                        {
                            if (adapterKey?.GetValue("DriverDesc") != null)
                            {
                                string driverDesc = adapterKey.GetValue("DriverDesc").ToString();
                                if (driverDesc.ToLower().Contains("wireless") || driverDesc.ToLower().Contains("wifi"))
                                {
                                    var width24Result = new OptimizationResult { OptimizationName = $"ChannelWidth24 - {driverDesc}" };
                                    var width5Result = new OptimizationResult { OptimizationName = $"ChannelWidth5 - {driverDesc}" };

                                    // 1 = 40MHz (bilanciato tra velocità e stabilità)
                                    ModifyRegistry(adapterPath, "*ChannelWidth24", 1, width24Result);
                                    ModifyRegistry(adapterPath, "*ChannelWidth5", 1, width5Result);

                                    if (width24Result.Success || width5Result.Success)
                                    {
                                        originalValues.AppendLine($"{driverDesc}: 2.4GHz={width24Result.OriginalValue}, 5GHz={width5Result.OriginalValue}");
                                        newValues.AppendLine($"{driverDesc}: 2.4GHz={width24Result.NewValue}, 5GHz={width5Result.NewValue}");
                                        widthModified = true;
                                    }
                                }
                            }
                        }
                    }

                    result.OriginalValue = originalValues.ToString().TrimEnd();
                    result.NewValue = newValues.ToString().TrimEnd();
                    result.Success = widthModified;
                    result.Message = widthModified ? "Channel Width ottimizzato con successo" : "Nessun adattatore wireless trovato";
                }
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = "Errore durante l'ottimizzazione Channel Width";
                result.ErrorDetails = ex.Message;
                LogMessage($"Errore durante l'ottimizzazione Channel Width: {ex.Message}", true);
            }

            return result;
        }

        /// <summary>
        /// Writes three values on the global TCP key: DnsPriority = 2, EnableMulticast = 0 and
        /// NameServer. Success needs all three.
        /// </summary>
        public OptimizationResult OptimizeDNS()
        {
            var result = new OptimizationResult
            {
                OptimizationName = "Ottimizzazione DNS",
                Timestamp = DateTime.Now,
                RegistryPath = TCP_PARAMETERS_PATH
            };

            try
            {
                var dnsPriorityResult = new OptimizationResult { OptimizationName = "DnsPriority" };
                var dnsMulticastResult = new OptimizationResult { OptimizationName = "EnableMulticast" };
                // NameServer is the only value in this class passed as a string rather than an
                // int. ModifyRegistry's real branch would force DWord, but this pair never takes
                // that branch, so the string reaches the simulated store's SetValue as given.
                var nameServerResult = new OptimizationResult { OptimizationName = "NameServer" };

                ModifyRegistry(TCP_PARAMETERS_PATH, "DnsPriority", 2, dnsPriorityResult);
                ModifyRegistry(TCP_PARAMETERS_PATH, "EnableMulticast", 0, dnsMulticastResult); //disabilitiamo il multicast per evitare ritardi non necessari
                
                // Impostiamo DNS Google come ottimizzazione predefinita
                ModifyRegistry(TCP_PARAMETERS_PATH, "NameServer", "8.8.8.8,8.8.4.4", nameServerResult);

                result.Success = dnsPriorityResult.Success && dnsMulticastResult.Success && nameServerResult.Success;
                result.OriginalValue = $"Priority={dnsPriorityResult.OriginalValue}, Multicast={dnsMulticastResult.OriginalValue}, NameServer={nameServerResult.OriginalValue}";
                result.NewValue = $"Priority={dnsPriorityResult.NewValue}, Multicast={dnsMulticastResult.NewValue}, NameServer={nameServerResult.NewValue}";
                result.Message = result.Success ? "DNS ottimizzato con successo" : "Errore nell'ottimizzazione DNS";
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = "Errore durante l'ottimizzazione DNS";
                result.ErrorDetails = ex.Message;
                LogMessage($"Errore durante l'ottimizzazione DNS: {ex.Message}", true);
            }

            return result;
        }

        /// <summary>
        /// Wireless-only: *TransmitPower = 100 and PowerSavingMode = 0 for each matching adapter.
        /// Either success lists the adapter.
        /// </summary>
        public OptimizationResult OptimizePowerOutput()
        {
            var result = new OptimizationResult
            {
                OptimizationName = "Ottimizzazione Power Output",
                Timestamp = DateTime.Now,
                RegistryPath = NETWORK_ADAPTER_PATH
            };

            try
            {
                using (var key = GetRegistryKeyWithFullControl(NETWORK_ADAPTER_PATH, true))
                {
                    if (key == null)
                        throw new Exception("Impossibile accedere alle chiavi degli adattatori di rete");

                    bool powerModified = false;
                    StringBuilder originalValues = new StringBuilder();
                    StringBuilder newValues = new StringBuilder();

                    foreach (string subkeyName in key.GetSubKeyNames())
                    {
                        string adapterPath = $"{NETWORK_ADAPTER_PATH}\\{subkeyName}";
                        using (var adapterKey = GetRegistryKeyWithFullControl(adapterPath))
                        {
                            if (adapterKey?.GetValue("DriverDesc") != null)
                            {
                                string driverDesc = adapterKey.GetValue("DriverDesc").ToString();
                                if (driverDesc.ToLower().Contains("wireless") || driverDesc.ToLower().Contains("wifi"))
                                {
                                    // Only matching wireless adapters build these sub-results.
                                    // Other adapters pass through the loop without any write or
                                    // backup call.
                                    var powerResult = new OptimizationResult { OptimizationName = $"TransmitPower - {driverDesc}" };
                                    var savingResult = new OptimizationResult { OptimizationName = $"PowerSaving - {driverDesc}" };

                                    // Massima potenza (100%)
                                    ModifyRegistry(adapterPath, "*TransmitPower", 100, powerResult);
                                    // Disabilita power saving
                                    ModifyRegistry(adapterPath, "PowerSavingMode", 0, savingResult);

                                    if (powerResult.Success || savingResult.Success)
                                    {
                                        originalValues.AppendLine($"{driverDesc}: Power={powerResult.OriginalValue}, PowerSave={savingResult.OriginalValue}");
                                        newValues.AppendLine($"{driverDesc}: Power={powerResult.NewValue}, PowerSave={savingResult.NewValue}");
                                        powerModified = true;
                                    }
                                }
                            }
                        }
                    }

                    result.OriginalValue = originalValues.ToString().TrimEnd();
                    result.NewValue = newValues.ToString().TrimEnd();
                    result.Success = powerModified;
                    result.Message = powerModified ? "Power Output ottimizzato con successo" : "Nessun adattatore wireless trovato";
                }
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = "Errore durante l'ottimizzazione Power Output";
                result.ErrorDetails = ex.Message;
                LogMessage($"Errore durante l'ottimizzazione Power Output: {ex.Message}", true);
            }

            return result;
        }

        /// <summary>
        /// Writes MTU = 1500, EnablePMTUDiscovery = 1 and EnablePMTUBHDetect = 1 on the global TCP
        /// key, not per adapter. Success needs all three.
        /// </summary>
        public OptimizationResult OptimizeMTU()
        {
            var result = new OptimizationResult
            {
                OptimizationName = "Ottimizzazione MTU",
                Timestamp = DateTime.Now,
                RegistryPath = TCP_PARAMETERS_PATH
            };

            try
            {
                var mtuResult = new OptimizationResult { OptimizationName = "MTU" };
                var pmtuResult = new OptimizationResult { OptimizationName = "EnablePMTUDiscovery" };
                var pmtuBHResult = new OptimizationResult { OptimizationName = "EnablePMTUBHDetect" };

                // Impostiamo MTU standard Ethernet e abilitiamo PMTU Discovery
                ModifyRegistry(TCP_PARAMETERS_PATH, "MTU", 1500, mtuResult);
                ModifyRegistry(TCP_PARAMETERS_PATH, "EnablePMTUDiscovery", 1, pmtuResult);
                ModifyRegistry(TCP_PARAMETERS_PATH, "EnablePMTUBHDetect", 1, pmtuBHResult);

                result.Success = mtuResult.Success && pmtuResult.Success && pmtuBHResult.Success;
                result.OriginalValue = $"MTU={mtuResult.OriginalValue}, PMTUDiscovery={pmtuResult.OriginalValue}, PMTUBHDetect={pmtuBHResult.OriginalValue}";
                result.NewValue = $"MTU={mtuResult.NewValue}, PMTUDiscovery={pmtuResult.NewValue}, PMTUBHDetect={pmtuBHResult.NewValue}";
                result.Message = result.Success ? "MTU ottimizzato con successo" : "Errore nell'ottimizzazione MTU";
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = "Errore durante l'ottimizzazione MTU";
                result.ErrorDetails = ex.Message;
                LogMessage($"Errore durante l'ottimizzazione MTU: {ex.Message}", true);
            }

            return result;
        }

        /// <summary>
        /// Writes the same two values as the first two steps of OptimizeTcpIpBuffer, in reverse
        /// order and with the same 65535. Success needs both.
        /// </summary>
        public OptimizationResult OptimizeTcpWindowSize()
        {
            var result = new OptimizationResult
            {
                OptimizationName = "Ottimizzazione TCP Window Size",
                Timestamp = DateTime.Now,
                RegistryPath = TCP_PARAMETERS_PATH
            };

            try
            {
                var windowSizeResult = new OptimizationResult { OptimizationName = "TcpWindowSize" };
                var globalMaxResult = new OptimizationResult { OptimizationName = "GlobalMaxTcpWindowSize" };

                // Impostiamo i valori massimi per TCP Window Size
                // 65535 è il valore massimo per supportare connessioni ad alta velocità
                ModifyRegistry(TCP_PARAMETERS_PATH, "TcpWindowSize", 65535, windowSizeResult);
                ModifyRegistry(TCP_PARAMETERS_PATH, "GlobalMaxTcpWindowSize", 65535, globalMaxResult);

                result.Success = windowSizeResult.Success && globalMaxResult.Success;
                result.OriginalValue = $"WindowSize={windowSizeResult.OriginalValue}, GlobalMax={globalMaxResult.OriginalValue}";
                result.NewValue = $"WindowSize={windowSizeResult.NewValue}, GlobalMax={globalMaxResult.NewValue}";
                result.Message = result.Success ? "TCP Window Size ottimizzato con successo" : "Errore nell'ottimizzazione TCP Window Size";
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = "Errore durante l'ottimizzazione TCP Window Size";
                result.ErrorDetails = ex.Message;
                LogMessage($"Errore durante l'ottimizzazione TCP Window Size: {ex.Message}", true);
            }

            return result;
        }

        /// <summary>
        /// Every adapter with a DriverDesc, wired or wireless, gets *TransmitBuffers and
        /// *ReceiveBuffers = 512. For example, running OptimizeMIMOSettings first and this method
        /// second leaves a wireless adapter at 512, while the reverse order leaves it at 256.
        /// </summary>
        public OptimizationResult OptimizeNetworkAdapterBuffers()
        {
            var result = new OptimizationResult
            {
                OptimizationName = "Ottimizzazione Network Adapter Buffers",
                Timestamp = DateTime.Now,
                RegistryPath = NETWORK_ADAPTER_PATH
            };

            try
            {
                using (var key = GetRegistryKeyWithFullControl(NETWORK_ADAPTER_PATH, true))
                {
                    if (key == null)
                        throw new Exception("Impossibile accedere alle chiavi degli adattatori di rete");

                    bool buffersModified = false;
                    StringBuilder originalValues = new StringBuilder();
                    StringBuilder newValues = new StringBuilder();

                    foreach (string subkeyName in key.GetSubKeyNames())
                    {
                        string adapterPath = $"{NETWORK_ADAPTER_PATH}\\{subkeyName}";
                        using (var adapterKey = GetRegistryKeyWithFullControl(adapterPath))
                        {
                            if (adapterKey?.GetValue("DriverDesc") != null)
                            {
                                string driverDesc = adapterKey.GetValue("DriverDesc").ToString();
                                var txResult = new OptimizationResult { OptimizationName = $"TransmitBuffers - {driverDesc}" };
                                var rxResult = new OptimizationResult { OptimizationName = $"ReceiveBuffers - {driverDesc}" };

                                // Impostiamo 512 buffer per Tx e Rx per massimizzare il throughput
                                ModifyRegistry(adapterPath, "*TransmitBuffers", 512, txResult);
                                ModifyRegistry(adapterPath, "*ReceiveBuffers", 512, rxResult);

                                if (txResult.Success || rxResult.Success)
                                {
                                    originalValues.AppendLine($"{driverDesc}: Tx={txResult.OriginalValue}, Rx={rxResult.OriginalValue}");
                                    newValues.AppendLine($"{driverDesc}: Tx={txResult.NewValue}, Rx={rxResult.NewValue}");
                                    buffersModified = true;
                                }
                            }
                        }
                    }

                    result.OriginalValue = originalValues.ToString().TrimEnd();
                    result.NewValue = newValues.ToString().TrimEnd();
                    result.Success = buffersModified;
                    result.Message = buffersModified ? "Network Adapter Buffers ottimizzati con successo" : "Nessun adattatore trovato";
                }
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = "Errore durante l'ottimizzazione dei buffer";
                result.ErrorDetails = ex.Message;
                LogMessage($"Errore durante l'ottimizzazione dei buffer: {ex.Message}", true);
            }

            return result;
        }

        /// <summary>
        /// Writes *SpeedDuplex = 0 on every adapter with a DriverDesc. An adapter is listed only
        /// when that single write succeeds.
        /// </summary>
        public OptimizationResult OptimizeSpeedDuplex()
        {
            var result = new OptimizationResult
            {
                OptimizationName = "Ottimizzazione Speed & Duplex",
                Timestamp = DateTime.Now,
                RegistryPath = NETWORK_ADAPTER_PATH
            };

            try
            {
                using (var key = GetRegistryKeyWithFullControl(NETWORK_ADAPTER_PATH, true))
                {
                    if (key == null)
                        throw new Exception("Impossibile accedere alle chiavi degli adattatori di rete");

                    bool speedModified = false;
                    StringBuilder originalValues = new StringBuilder();
                    StringBuilder newValues = new StringBuilder();

                    foreach (string subkeyName in key.GetSubKeyNames())
                    {
                        string adapterPath = $"{NETWORK_ADAPTER_PATH}\\{subkeyName}";
                        using (var adapterKey = GetRegistryKeyWithFullControl(adapterPath))
                        {
                            if (adapterKey?.GetValue("DriverDesc") != null)
                            {
                                string driverDesc = adapterKey.GetValue("DriverDesc").ToString();
                                var speedResult = new OptimizationResult { OptimizationName = $"SpeedDuplex - {driverDesc}" };

                                // Valore 0 = Auto Negotiation per sfruttare al massimo le capabilities dell'hardware
                                ModifyRegistry(adapterPath, "*SpeedDuplex", 0, speedResult);

                                if (speedResult.Success)
                                {
                                    originalValues.AppendLine($"{driverDesc}: {speedResult.OriginalValue}");
                                    newValues.AppendLine($"{driverDesc}: {speedResult.NewValue}");
                                    speedModified = true;
                                }
                            }
                        }
                    }

                    result.OriginalValue = originalValues.ToString().TrimEnd();
                    result.NewValue = newValues.ToString().TrimEnd();
                    result.Success = speedModified;
                    result.Message = speedModified ? "Speed & Duplex ottimizzato con successo" : "Nessun adattatore trovato";
                }
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = "Errore durante l'ottimizzazione Speed & Duplex";
                result.ErrorDetails = ex.Message;
                LogMessage($"Errore durante l'ottimizzazione Speed & Duplex: {ex.Message}", true);
            }

            return result;
        }

        /// <summary>
        /// Works on the real registry directly, outside ModifyRegistry: there is no backup call, no
        /// simulation, no administrator check and no OptimizationResult. It reads TcpWindowSize,
        /// waits one second, then writes the same value back with its existing type. The outcome is
        /// visible only in the log.
        /// </summary>
        public void TestRegistryModification()
        {
            string testPath = TCP_PARAMETERS_PATH;
            string testName = "TcpWindowSize";

            try
            {
                // Leggiamo il valore corrente
                using (var key = Registry.LocalMachine.OpenSubKey(testPath, false))
                {
                    // A missing key or value logs an empty original value rather than failing.
                    var currentValue = key?.GetValue(testName);
                    LogMessage($"Valore originale letto: {currentValue}");
                }

                // Aspettiamo un momento
                System.Threading.Thread.Sleep(1000);

                // Riscriviamo lo stesso valore
                using (var key = Registry.LocalMachine.OpenSubKey(testPath, true))
                {
                    // A missing key skips the write and logs nothing. Opening for write without
                    // sufficient rights throws, and that lands in the catch below.
                    if (key != null)
                    {
                        var currentValue = key.GetValue(testName);
                        // GetValueKind throws when the value does not exist, so a missing
                        // TcpWindowSize ends in the catch instead of being created.
                        var valueKind = key.GetValueKind(testName);
                        
                        // Riscriviamo esattamente lo stesso valore
                        key.SetValue(testName, currentValue, valueKind);
                        
                        LogMessage("Test completato: stesso valore riscritto con successo");
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessage($"Errore durante il test: {ex.Message}", true);
            }
        }

        /// <summary>
        /// The single entry point for every write the Optimize methods make. It always calls
        /// RegistryBackup.BackupValue first. It writes the real HKLM value only when the path
        /// contains NetworkOptimizer and the name contains DisclaimerAccepted, both case-sensitive
        /// substring tests; every other pair goes to SimulateRegistryModification. Both branches
        /// report through the passed result. An exception from BackupValue is not caught here and
        /// reaches the calling method's catch.
        /// </summary>
        private void ModifyRegistry(string path, string name, object value, OptimizationResult result)
        {
            // Records the value before it changes, so that RestoreBackup can write it back.
            RegistryBackup.BackupValue(path, name);

            // Se stiamo modificando il flag DisclaimerAccepted, eseguiamo sempre l'operazione reale
            if (path.Contains("NetworkOptimizer") && name.Contains("DisclaimerAccepted"))
            {
                try
                {
                    // A writable open, which may create the key and always adds the access rule. A
                    // null result means no administrator rights or a failed open, and it is turned
                    // into an exception so the catch fills ErrorDetails.
                    using (var key = GetRegistryKeyWithFullControl(path, true))
                    {
                        if (key == null)
                            throw new Exception($"Impossibile accedere alla chiave: {path}");

                        // The original value is captured as text before the write. An absent value
                        // reads as "Non impostato".
                        var originalValue = key.GetValue(name)?.ToString() ?? "Non impostato";
                        result.OriginalValue = originalValue;

                        // The kind is always DWord, so the value must convert to a 32-bit integer.
                        // A string such as the NameServer list would throw here and be reported
                        // through the catch.
                        key.SetValue(name, value, RegistryValueKind.DWord);
                        result.NewValue = value.ToString();
                        result.Success = true;

                        LogMessage($"Modificato {name} in {path} da {originalValue} a {value}");
                    }
                }
                catch (Exception ex)
                {
                    // OriginalValue keeps whatever was captured before a failing SetValue, while
                    // NewValue stays unset.
                    result.Success = false;
                    result.ErrorDetails = ex.Message;
                    LogMessage($"Errore durante la modifica del registro: {ex.Message}", true);
                }
            }
            else
            {
                // Per tutte le altre modifiche usiamo la simulazione
                SimulateRegistryModification(path, name, value, result);
            }
        }

        /// <summary>
        /// Mirrors the real branch against SimulatedRegistry: read the old value, write the new
        /// one, then report. The result fields are filled only after SetValue returns, so a
        /// throwing store sets only Success and ErrorDetails and leaves OriginalValue and NewValue
        /// as they were.
        /// </summary>
        private void SimulateRegistryModification(string path, string name, object value, OptimizationResult result)
        {
            try
            {
                // A null from the store becomes "Non impostato", the same text the real branch
                // uses for an absent value.
                var originalValue = _simulatedRegistry.GetValue(path, name) ?? "Non impostato";
                _simulatedRegistry.SetValue(path, name, value);

                result.Success = true;
                result.OriginalValue = originalValue.ToString();
                result.NewValue = value.ToString();
                // The [SIMULAZIONE] tag is what separates simulated writes from real ones in the
                // log file.
                LogMessage($"[SIMULAZIONE] Modificato {name} in {path} da {originalValue} a {value}");
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.ErrorDetails = ex.Message;
                LogMessage($"[SIMULAZIONE] Errore: {ex.Message}", true);
            }
        }
    }
}
