/*
 * Describes one selectable optimization: its display text, a group label, the action to run, and
 * fields for its completion state and result.
 */
using System;

namespace NetworkOptimizer.Models
{
    public class OptimizationItem
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsSelected { get; set; }
        public Action OptimizationAction { get; set; }
        public bool IsCompleted { get; set; }
        public string Result { get; set; }
        public string Group { get; set; }  // Per raggruppare le ottimizzazioni simili
    }
}
