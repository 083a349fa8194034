using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GarnoNo
{
    /// <summary>
    /// Serializable wrapper around a list (subclassed per element type so it can be serialized),
    /// indexable and enumerable like the list it holds.
    /// </summary>
    [Serializable]
    public class ReorderableList<T> : IEnumerable<T>
    {
        [SerializeField]
        private List<T> list = new List<T>();

        public List<T> List
        {
            get { return list; }
            set { list = value; }
        }

        public T this[int index]
        {
            get { return list[index]; }
            set { list[index] = value; }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
