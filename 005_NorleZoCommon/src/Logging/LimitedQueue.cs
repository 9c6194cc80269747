/*
 * Keeps at most a fixed number of items in first-in-first-out order, dropping the oldest once the
 * limit is passed. Adds are serialized by a lock, while TryDequeue and GetAll read the concurrent
 * queue directly without it.
 */
using System.Collections.Concurrent;

namespace NorleZo.Common.Logging;

public class LimitedQueue<T>
{
    private object _queueLock = new();
    public int _size { get; set; }
    private readonly ConcurrentQueue<T> _queue = new();

    public LimitedQueue(int size)
    {
        // Zero or negative sizes are rejected.
        _size = size > 0 ? size : throw new ArgumentException("LimitedQueue must be greater than zero");
    }

    public void Enqueue(T obj)
    {
        lock (_queueLock)
        {
            _queue.Enqueue(obj);

            // Only needed for thread collisions
            while (_queue.Count > _size && _queue.TryDequeue(out _))
            {
            }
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
