/*
 * Collects before/after pairs for settings. AddChange normalizes the old value and replaces the
 * description when nothing would change.
 */
using System.Collections.Generic;

namespace NetworkOptimizer
{
    public class OptimizationSummary
    {
        public List<OptimizationChange> Changes { get; set; } = new List<OptimizationChange>();

        /// <summary>
        /// Example: old "" and new "1" store "Non impostato" → "1" with the given description. Old
        /// "TRUE" and new "true" store "Ottimizzazione non necessaria", because the comparison
        /// ignores case.
        /// </summary>
        public void AddChange(string parameter, string oldValue, string newValue, string description)
        {
            // Se oldValue è null o vuoto, usa un valore predefinito
            if (string.IsNullOrEmpty(oldValue))
            {
                oldValue = "Non impostato";
            }

            // A null newValue never matches, so the given description is kept.
            string resultDescription = oldValue.Equals(newValue, System.StringComparison.OrdinalIgnoreCase) ? 
                "Ottimizzazione non necessaria" : 
                description;

            Changes.Add(new OptimizationChange
            {
                ParameterName = parameter,
                OriginalValue = oldValue,
                NewValue = newValue,
                Description = resultDescription
            });
        }
    }

    /// <summary>
    /// A plain record of one parameter's original value, new value and description text.
    /// </summary>
    public class OptimizationChange
    {
        public string ParameterName { get; set; }
        public string OriginalValue { get; set; }
        public string NewValue { get; set; }
        public string Description { get; set; }
    }
}
