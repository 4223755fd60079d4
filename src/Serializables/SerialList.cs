using System;
using System.Collections;
using System.Collections.Generic;

namespace Serializables
{
    /// <summary>
    /// A list the inspector can edit, also as an element of another list (palette rows). The data
    /// is the serialized items list.
    /// </summary>
    [Serializable]
    public class SerialList<T> : IEnumerable<T>
    {
        public List<T> items = new List<T>();

        public T this[int index] => items[index];

        public IEnumerator<T> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
