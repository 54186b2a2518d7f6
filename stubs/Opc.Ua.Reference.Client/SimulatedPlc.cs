// STAND-IN: the simulated PLC behind the client library stand-in. One tag store for the whole
// process, keyed by NodeId: a write keeps the value (in the tag's own type: bool, Int16 or Int32),
// a read answers with it, and every subscription that holds a changed tag is called. A test plays
// the PLC by writing a tag with Write, and starts from a PLC of its own with Reset.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Opc.Ua.Reference.Client.Device;

namespace Opc.Ua.Reference.Client
{
    public static class SimulatedPlc
    {
        private static readonly object locker = new object();
        private static readonly Dictionary<string, object> tags = new Dictionary<string, object>();
        private static readonly List<Subscription> subscriptions = new List<Subscription>();

        /// <summary>
        /// Makes a configured tag known, with the item's value in the tag's own type (a word of
        /// Byte 1 an Int16, of Byte 2 an Int32), unless it already is.
        /// </summary>
        internal static void Register(Item item)
        {
            if (item == null || string.IsNullOrEmpty(item.NodeId)) return;
            object value = item.Value;
            if ((item.Byte == 1 || item.Byte == 2) && value is IConvertible && !(value is bool))
                value = item.Byte == 2 ? (object)Convert.ToInt32(value) : Convert.ToInt16(value);
            lock (locker)
            {
                if (!tags.ContainsKey(item.NodeId)) tags[item.NodeId] = value;
            }
        }

        /// <summary>Forgets every tag and subscription, so that a test's PLC starts from the configured values.</summary>
        public static void Reset()
        {
            lock (locker)
            {
                tags.Clear();
                subscriptions.Clear();
            }
        }

        /// <summary>The tag's value, or null while no group, subscription or write has made it known.</summary>
        public static object Read(string nodeId)
        {
            lock (locker)
            {
                object value;
                return tags.TryGetValue(nodeId, out value) ? value : null;
            }
        }

        /// <summary>
        /// Sets the tag, converted to the type it already holds, and calls the subscriptions that
        /// watch it when the value changed (each change queued before the next write).
        /// </summary>
        public static void Write(string nodeId, object value)
        {
            lock (locker)
            {
                object old;
                tags.TryGetValue(nodeId, out old);
                if (old != null && value != null && old.GetType() != value.GetType() && value is IConvertible)
                    value = Convert.ChangeType(value, old.GetType());
                tags[nodeId] = value;
                if (Equals(old, value)) return;
                foreach (Subscription s in subscriptions.Where(s => s.Watches(nodeId)).ToArray()) s.Changed(nodeId);
            }
        }

        /// <summary>Adds the subscription and queues its first values before any later change.</summary>
        internal static void Add(Subscription subscription, Action first)
        {
            lock (locker)
            {
                subscriptions.Add(subscription);
                first();
            }
        }

        internal static void Remove(Subscription subscription)
        {
            lock (locker) subscriptions.Remove(subscription);
        }

        /// <summary>Fills the items from the store and marks them read.</summary>
        internal static Item[] Fill(Item[] items)
        {
            foreach (Item item in items)
            {
                if (item == null) continue;
                Register(item);
                item.Value = Read(item.NodeId);
                item.ResultID = true;
                item.StatusCode = "Good";
            }
            return items;
        }

        /// <summary>
        /// Runs a callback later, as the PLC's answers arrive: on the asking thread's
        /// synchronization context (a screen's thread) when it has one, else on a worker thread.
        /// </summary>
        internal static void Raise(Action callback)
        {
            Raise(SynchronizationContext.Current, callback);
        }

        internal static void Raise(SynchronizationContext context, Action callback)
        {
            if (context != null) context.Post(o => callback(), null);
            else Task.Run(callback);
        }
    }

    /// <summary>
    /// Runs callbacks one at a time in the order they were added, each on the context it was
    /// added with (a screen's thread) or, without one, on a worker thread.
    /// </summary>
    internal sealed class Sequence
    {
        private readonly Queue<KeyValuePair<SynchronizationContext, Action>> pending = new Queue<KeyValuePair<SynchronizationContext, Action>>();
        private bool running;

        internal void Add(SynchronizationContext context, Action callback)
        {
            lock (pending)
            {
                pending.Enqueue(new KeyValuePair<SynchronizationContext, Action>(context, callback));
                if (running) return;
                running = true;
            }
            Run(context);
        }

        private void Run(SynchronizationContext context)
        {
            SimulatedPlc.Raise(context, () =>
            {
                while (true)
                {
                    Action next;
                    lock (pending)
                    {
                        if (pending.Count == 0) { running = false; return; }
                        if (pending.Peek().Key != context) { Run(pending.Peek().Key); return; }
                        next = pending.Dequeue().Value;
                    }
                    try { next(); }
                    catch { Run(context); throw; }
                }
            });
        }
    }
}
