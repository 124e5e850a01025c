using System;

namespace NetworkOptimizer
{
    /// <summary>
    /// Record of one applied optimization, with before and after values as text.
    /// </summary>
    public class OptimizationResult
    {
        public string OptimizationName { get; set; }    // Nome dell'ottimizzazione
        public DateTime Timestamp { get; set; }          // Quando è stata applicata
        public bool Success { get; set; }                // Se l'operazione è riuscita
        public string Message { get; set; }             // Messaggio descrittivo
        public string ErrorDetails { get; set; }        // Dettagli in caso di errore

        // Metodo helper per verificare se ci sono cambiamenti effettivi
        public bool HasChanges()
        {
            return !string.IsNullOrEmpty(OriginalValue) && 
                   !string.IsNullOrEmpty(NewValue) && 
                   OriginalValue != NewValue;
        }

        // Informazioni aggiuntive specifiche per ogni ottimizzazione
        public string RegistryPath { get; set; }        // Percorso nel registro modificato
        public string OriginalValue { get; set; }       // Valore prima della modifica
        public string NewValue { get; set; }            // Nuovo valore applicato
    }
}
