using System;
using System.Collections.Generic;

namespace ComponentParts
{
    /// <summary>
    /// A dictionary that raises ValueChanged, with the key as sender, whenever a value is added or
    /// set, so one part can tell the others that something changed.
    /// </summary>
    public class DictionaryEx<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public event EventHandler ValueChanged;

        public new TValue this[TKey key]
        {
            get { return base[key]; }
            set
            {
                base[key] = value;
                ValueChanged?.Invoke(key, EventArgs.Empty);
            }
        }

        public new void Add(TKey key, TValue value)
        {
            base.Add(key, value);
            ValueChanged?.Invoke(key, EventArgs.Empty);
        }
    }
}
