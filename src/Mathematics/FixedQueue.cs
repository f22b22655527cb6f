using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TheBridge.Mathematics
{
    /// <summary>
    /// A queue that keeps only the most recent items: pushing onto a full queue drops the oldest.
    /// Enumerates from the oldest to the newest.
    /// </summary>
    internal class FixedQueue<T> : IEnumerable<T>
    {
        private readonly Queue<T> items;

        public readonly int MaxSize;

        public FixedQueue(int maxSize)
        {
            MaxSize = maxSize;
            items = new Queue<T>(maxSize);
        }

        public int Count
        {
            get { return items.Count; }
        }

        public void Push(T item)
        {
            items.Enqueue(item);
            if (items.Count > MaxSize)
                items.Dequeue();
        }

        /// <summary>
        /// The largest item held.
        /// </summary>
        public T Max()
        {
            return Enumerable.Max(items);
        }

        public void Clear()
        {
            items.Clear();
        }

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
