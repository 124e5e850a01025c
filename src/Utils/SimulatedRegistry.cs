/*
 * Keeps registry-style values in memory, keyed by path and then value name, without touching the
 * Windows registry. SetValue creates the inner map on first use and overwrites an existing name,
 * and lookups are case-sensitive.
 */
using System.Collections.Generic;

namespace NetworkOptimizer.Utils
{
    public class SimulatedRegistry
    {
        private Dictionary<string, Dictionary<string, object>> _simulatedKeys;

        public SimulatedRegistry()
        {
            _simulatedKeys = new Dictionary<string, Dictionary<string, object>>();
        }

        public void SetValue(string path, string name, object value)
        {
            if (!_simulatedKeys.ContainsKey(path))
            {
                _simulatedKeys[path] = new Dictionary<string, object>();
            }
            _simulatedKeys[path][name] = value;
        }

        public object GetValue(string path, string name)
        {
            // A stored null and a missing path or name both return null, so callers cannot tell
            // them apart.
            if (_simulatedKeys.ContainsKey(path) && _simulatedKeys[path].ContainsKey(name))
            {
                return _simulatedKeys[path][name];
            }
            return null;
        }

        public void Clear()
        {
            _simulatedKeys.Clear();
        }
    }
}
