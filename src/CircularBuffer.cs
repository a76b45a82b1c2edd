namespace ElriVel
{
    /// <summary>
    /// Fixed-capacity ring buffer. put refuses an item when full, so nothing already stored is
    /// overwritten.
    /// </summary>
    public class CircularBuffer<T>
    {
        T[] items;
        int head;       //次に取り出す位置
        int count;      //格納数

        public CircularBuffer(int capacity)
        {
            items = new T[capacity];
            head = 0;
            count = 0;
        }

        public int Count
        {
            get { return (count); }
        }

        public bool put(T item)
        {
            if (count == items.Length) { return (false); }
            // The tail slot is (head + count) % Length: with capacity 4, head 3 and count 2, the
            // item goes to index 1.
            items[(head + count) % items.Length] = item;
            count++;
            return (true);
        }

        public T get()
        {
            // get does not check Count, so callers take at most Count items.
            T item = items[head];
            head = (head + 1) % items.Length;
            count--;
            return (item);
        }

        public void reset()
        {
            head = 0;
            count = 0;
        }
    }
}
