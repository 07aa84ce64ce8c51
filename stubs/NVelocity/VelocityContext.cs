// Stand-in for NVelocity (not served here): the context that holds a template's values by name.
using System.Collections.Generic;
using NVelocity.Context;

namespace NVelocity.Context
{
    public interface IContext
    {
        object Get(string key);

        object Put(string key, object value);
    }
}

namespace NVelocity
{
    public class VelocityContext : IContext
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        /// <summary>
        /// The value put under key, or null.
        /// </summary>
        public object Get(string key)
        {
            return _values.TryGetValue(key, out var value) ? value : null;
        }

        /// <summary>
        /// Puts value under key and returns the value it replaces, or null.
        /// </summary>
        public object Put(string key, object value)
        {
            var old = Get(key);
            _values[key] = value;
            return old;
        }
    }
}
