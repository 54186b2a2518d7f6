// STAND-IN for the maker's PLC client library: the callback delegates and the countdown timer.
using System;
using System.Threading;
using Opc.Ua.Reference.Client.Device;

namespace Opc.Ua.Reference.Client.Event
{
    /// <summary>The library's callback signatures.</summary>
    public static class ReceiveEvent
    {
        public delegate void SessionEventArgs(bool Status);
        public delegate void DataChangeEventHandler(Item[] values, object requestHandle);
        public delegate void AsyncReadCompleteEventHandler(Item[] ItemValues, object requestHandle);
        public delegate void AsyncWriteCompleteEventHandler(Item[] ItemValues, object requestHandle);
        public delegate void DountdownEventArgs(object[] ActionEventArgs);
        public delegate void DeviceActionEventArgs(object ActionEventArgs, object requestHandle);
    }

    /// <summary>A countdown: TimeElapsedComplete gets Start's arguments when the time runs out before Stop.</summary>
    public class Dountdown
    {
        private readonly int seconds;
        private Timer timer;
        private readonly object locker = new object();

        public Dountdown(int seconds)
        {
            this.seconds = seconds;
        }

        public event ReceiveEvent.DountdownEventArgs TimeElapsedComplete;

        /// <summary>Starts (or restarts) the countdown.</summary>
        public void Start(params object[] args)
        {
            lock (locker)
            {
                timer?.Dispose();
                Timer own = null;
                own = new Timer(o =>
                {
                    lock (locker)
                    {
                        if (timer != own) return;
                        timer.Dispose();
                        timer = null;
                    }
                    TimeElapsedComplete?.Invoke(args);
                }, null, TimeSpan.FromSeconds(seconds), Timeout.InfiniteTimeSpan);
                timer = own;
            }
        }

        public void Stop()
        {
            lock (locker)
            {
                timer?.Dispose();
                timer = null;
            }
        }
    }
}
