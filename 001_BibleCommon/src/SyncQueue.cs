/*
 * Blocking FIFO queue for passing items between threads. Enqueue adds an item under a monitor lock
 * on the inner queue and sets an auto-reset event. Dequeue waits on that event or on a
 * manual-reset interrupt event. A returned default(T) cannot be told apart from an enqueued
 * default value, a timeout or an interrupt.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Bible.Common
{
    //Generic monitored blocking queue class
    public class SyncQueue<T>
    {
        /// <summary>
        /// Index 0 signals that items were added and index 1 is the interrupt flag. WaitAny returns
        /// the lowest signaled index, so a pending item signal wins over a set interrupt.
        /// </summary>
        private WaitHandle[] handles = new WaitHandle[] {
  new AutoResetEvent(false),
  new ManualResetEvent(false)
 };
        private Queue<T> _q = new Queue<T>();


        public int Count
        {
            get
            {
                int count = 0;
                try
                {
                    Monitor.Enter(_q);
                    count = _q.Count;
                }
                finally
                {
                    Monitor.Exit(_q);
                }
                return count;
            }
        }


        public T Peek()
        {
            try
            {
                Monitor.Enter(_q);
                if (_q.Count > 0)
                    return _q.Peek();
            }
            finally
            {
                Monitor.Exit(_q);
            }

            return default(T); //queue was empty
        }
    

        public void Enqueue(T element)
        {
            try
            {
                Monitor.Enter(_q);
                _q.Enqueue(element);
                ((AutoResetEvent)handles[0]).Set();
            }
            finally
            {
                Monitor.Exit(_q);
            }
        }


        public T Dequeue(int timeout_milliseconds)
        {
            try
            {
                // Loops again when the item event fired but another consumer already emptied the
                // queue. Any other WaitAny result, the interrupt or a timeout, ends the loop.
                while (WaitHandle.WaitAny(handles, timeout_milliseconds, true) == 0)
                { //signal en
                    try
                    {
                        Monitor.Enter(_q);
                        if (_q.Count > 0)
                        {   //must re-check who-ever signaled could dequeue in between
                            T element = _q.Dequeue();
                            // An auto-reset event holds only one signal no matter how many Enqueue
                            // calls happened, so the remaining items need a new signal.
                            if (_q.Count > 0)
                            {   //if someone pushed again, signal again
                                ((AutoResetEvent)handles[0]).Set();
                            }
                            return element;
                        }
                    }
                    finally
                    {
                        Monitor.Exit(_q);
                    }
                }
                //the only way we get here is we got the interrupt signal or there's a timeout
                return default(T);
            }
            catch (Exception)
            {
                // Any exception while waiting or dequeuing also yields default(T).
                return default(T);
            }
        }


        public T Dequeue()
        {
            // -1 means waiting without a timeout, until an item arrives or Interrupt is called.
            return Dequeue(-1);
        }


        public void Interrupt()
        { //aka 'stop the queue'
            ((ManualResetEvent)handles[1]).Set();
        }


        public void Uninterrupt()
        { //aka 'resume after that!!!'
            ((ManualResetEvent)handles[1]).Reset();
        }
    }
}
