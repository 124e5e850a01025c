/*
 * Result of a full registry backup. It holds one BackupEntry per value looked up, general error
 * texts, the path of the written file, and an overall Success flag.
 */
using System;
using System.Collections.Generic;

namespace NetworkOptimizer.Models
{
    public class BackupReport
    {
        public DateTime Timestamp { get; set; }
        /// <summary>
        /// Starts as an empty list, which BackupReportForm iterates directly.
        /// </summary>
        public List<BackupEntry> Entries { get; set; } = new List<BackupEntry>();
        public List<string> Errors { get; set; } = new List<string>();
        public string BackupPath { get; set; }
        public bool Success { get; set; }

        /// <summary>
        /// Value holds the .reg-formatted text; ErrorMessage is set only when WasBackedUp is false.
        /// </summary>
        public class BackupEntry
        {
            public string KeyPath { get; set; }
            public string ValueName { get; set; }
            public string Value { get; set; }
            public bool WasBackedUp { get; set; }
            public string ErrorMessage { get; set; }
        }
    }
}
