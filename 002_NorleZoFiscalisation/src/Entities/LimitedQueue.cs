/*
 * Keeps a bounded first-in-first-out buffer of recent items; adding past capacity discards the
 * oldest, and readers take items singly or copy them all.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System;
using System.Linq;

namespace NorleZo.Fiscalisation.Entities
{
    public class LimitedQueue<T>
    {
        private object _queueLock = new object();
        private readonly ConcurrentQueue<T> _queue = new ConcurrentQueue<T>();

        public LimitedQueue(int size)
        {
            _size = size > 0 ? size : throw new ArgumentException("LimitedQueue must be greater than zero");
        }

        public int _size { get; set; }

        public void Enqueue(T obj)
        {
            lock(_queueLock)
            {
                // After adding, the oldest items are removed until the count fits: with size 3, a
                // fourth item evicts the first one.
                _queue.Enqueue(obj);
                while (_queue.Count > _size && _queue.TryDequeue(out T _));
            }
        }

        public bool TryDequeue(out T result)
        {
            return _queue.TryDequeue(out result);
        }

        public List<T> GetAll()
        {
            return _queue.ToList();
        }
    }
}
