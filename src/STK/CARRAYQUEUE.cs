using System;

namespace Agilent.N9340B.STK
{
    /// <summary>
    /// Thread-safe FIFO of command strings, a bounded ring that drops new entries when full.
    /// </summary>
    public class CARRAYQUEUE
    {
        private const int _QUEUE_SIZE = 256;

        private object[] _Items = new object[_QUEUE_SIZE];
        private int _Head;
        private int _Count;
        private bool _Insertable = true;

        /// <summary>
        /// While false, Insert drops its entry.
        /// </summary>
        public bool Insertable
        {
            get { return _Insertable; }
            set { _Insertable = value; }
        }

        public void Insert(object tItem)
        {
            lock (_Items)
            {
                if (!_Insertable || _Count == _QUEUE_SIZE)
                    return;
                _Items[(_Head + _Count) % _QUEUE_SIZE] = tItem;
                _Count++;
            }
        }

        /// <summary>
        /// Returns the oldest entry, or null when the queue is empty.
        /// </summary>
        public object Get()
        {
            lock (_Items)
            {
                if (_Count == 0)
                    return null;
                object tItem = _Items[_Head];
                _Items[_Head] = null;
                _Head = (_Head + 1) % _QUEUE_SIZE;
                _Count--;
                return tItem;
            }
        }
    }
}
