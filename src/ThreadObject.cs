/*
 * Wraps one value so reads and writes from different threads each happen under the same lock; it
 * is used for the download cancel flag.
 */
namespace WebFlashHub
{
    public class ThreadObject<T>
    {
        private object locker = new object();
        private T _val;
        public T value
        {
            get
            {
                T val = default(T);
                lock (locker)
                {
                    val = _val;
                }
                return val;
            }

            set
            {
                lock (locker)
                {
                    _val = value;
                }
            }
        }
    }
}
