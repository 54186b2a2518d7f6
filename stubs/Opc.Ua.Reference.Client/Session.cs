// STAND-IN for the maker's PLC client library: sessions, groups and subscriptions over the
// simulated PLC (SimulatedPlc.cs). Answers arrive later, in order, on the asking screen's thread or a worker thread.
using System;
using System.Collections.Generic;
using System.Linq;
using Opc.Ua.Reference.Client.Device;
using Opc.Ua.Reference.Client.Event;

namespace Opc.Ua.Reference.Client
{
    /// <summary>How a session reaches its PLC (security and transport settings); opaque to the program.</summary>
    public interface IOpcuaConfig
    {
    }

    public interface IOpcuaSession : IDisposable
    {
        event ReceiveEvent.SessionEventArgs ConnectComplete;
        void Create();
        IOpcuaGroup CreateGroup(Group group);
        IOpcuaGroup CreateGroup(List<Item> items, string groupName);
    }

    public interface IOpcuaGroup
    {
        List<Item> Items { get; }
        event ReceiveEvent.AsyncReadCompleteEventHandler AsyncReadComplete;
        event ReceiveEvent.AsyncWriteCompleteEventHandler AsyncWriteComplete;
        void AsyncRead(Item[] items, object requestHandle);
        void AsyncWrite(Item[] items, object requestHandle);
    }

    public interface IOpcuaSubscription
    {
    }

    /// <summary>A session with one PLC; Create connects and reports through ConnectComplete.</summary>
    public abstract class Session : IOpcuaSession
    {
        protected Session(IOpcuaConfig config, Server server)
        {
            Config = config;
            Server = server;
        }

        public IOpcuaConfig Config { get; private set; }
        public Server Server { get; private set; }
        internal bool Disposed { get; private set; }
        internal readonly List<Subscription> Subscriptions = new List<Subscription>();
        /// <summary>The session's reads and writes, applied and answered in the order they were made.</summary>
        internal readonly Sequence Answers = new Sequence();

        public event ReceiveEvent.SessionEventArgs ConnectComplete;

        public void Create()
        {
            SimulatedPlc.Raise(() => ConnectComplete?.Invoke(!Disposed));
        }

        /// <summary>A group over the given group's items; a null group gives an empty group.</summary>
        public IOpcuaGroup CreateGroup(Group group)
        {
            return new OpcGroup(this, group == null ? null : group.Items);
        }

        public IOpcuaGroup CreateGroup(List<Item> items, string groupName)
        {
            return new OpcGroup(this, items);
        }

        /// <summary>Closes the session and ends its subscriptions.</summary>
        public void Dispose()
        {
            Disposed = true;
            foreach (Subscription s in Subscriptions.ToArray()) SimulatedPlc.Remove(s);
            Subscriptions.Clear();
        }
    }

    /// <summary>An OPC UA session (CommType 1–9).</summary>
    public class OpcuaSession : Session
    {
        public OpcuaSession(IOpcuaConfig config, Server server, string sessionName) : base(config, server)
        {
        }
    }

    /// <summary>A session over the maker's other transport (CommType 0 and 10 up).</summary>
    public class ZJSession : Session
    {
        public ZJSession(IOpcuaConfig config, Server server) : base(config, server)
        {
        }
    }

    /// <summary>
    /// Reads and writes its items; each completion comes back with the caller's request handle.
    /// Writes address tags by NodeId, so fresh items carrying only NodeId and Value work too.
    /// </summary>
    internal class OpcGroup : IOpcuaGroup
    {
        private readonly Session session;

        internal OpcGroup(Session session, List<Item> items)
        {
            this.session = session;
            Items = items ?? new List<Item>();
            foreach (Item item in Items) SimulatedPlc.Register(item);
        }

        public List<Item> Items { get; private set; }
        public event ReceiveEvent.AsyncReadCompleteEventHandler AsyncReadComplete;
        public event ReceiveEvent.AsyncWriteCompleteEventHandler AsyncWriteComplete;

        public void AsyncRead(Item[] items, object requestHandle)
        {
            if (session.Disposed) return;
            session.Answers.Add(System.Threading.SynchronizationContext.Current, () =>
            {
                Item[] values = SimulatedPlc.Fill(items ?? new Item[0]);
                AsyncReadComplete?.Invoke(values, requestHandle);
            });
        }

        public void AsyncWrite(Item[] items, object requestHandle)
        {
            if (session.Disposed) return;
            Item[] written = (items ?? new Item[0]).Where(i => i != null).ToArray();
            object[] values = written.Select(i => i.Value).ToArray();
            session.Answers.Add(System.Threading.SynchronizationContext.Current, () =>
            {
                for (int i = 0; i < written.Length; i++)
                {
                    SimulatedPlc.Write(written[i].NodeId, values[i]);
                    written[i].ResultID = true;
                    written[i].StatusCode = "Good";
                }
                AsyncWriteComplete?.Invoke(written, requestHandle);
            });
        }
    }

    /// <summary>Calls back with every item at first, then with the items whose values changed in the PLC (each time with copies that keep the values of that moment).</summary>
    public abstract class Subscription : IOpcuaSubscription
    {
        private readonly List<Item> items;
        private readonly ReceiveEvent.DataChangeEventHandler onDataChange;
        private readonly System.Threading.SynchronizationContext context = System.Threading.SynchronizationContext.Current;
        private readonly Sequence delivered = new Sequence();

        protected Subscription(IOpcuaSession session, List<Item> items, string subscriptionName, ReceiveEvent.DataChangeEventHandler onDataChange)
        {
            this.items = items ?? new List<Item>();
            this.onDataChange = onDataChange;
            Name = subscriptionName;
            foreach (Item item in this.items) SimulatedPlc.Register(item);
            Session owner = session as Session;
            if (owner != null && owner.Disposed) return;
            owner?.Subscriptions.Add(this);
            // As an OPC UA subscription does, the first notification carries every item's value, before any change.
            SimulatedPlc.Add(this, () => Notify(SimulatedPlc.Fill(this.items.Select(i => i.Copy()).ToArray())));
        }

        /// <summary>Calls back later, one after another in the order the changes came, on the subscribing screen's thread or a worker thread.</summary>
        private void Notify(Item[] values)
        {
            delivered.Add(context, () => onDataChange?.Invoke(values, Name));
        }

        public string Name { get; private set; }

        internal bool Watches(string nodeId)
        {
            return items.Any(i => i.NodeId == nodeId);
        }

        internal void Changed(string nodeId)
        {
            Notify(SimulatedPlc.Fill(items.Where(i => i.NodeId == nodeId).Select(i => i.Copy()).ToArray()));
        }
    }

    public class OpcuaSubscription : Subscription
    {
        public OpcuaSubscription(IOpcuaSession session, List<Item> items, string subscriptionName, ReceiveEvent.DataChangeEventHandler onDataChange)
            : base(session, items, subscriptionName, onDataChange)
        {
        }
    }

    public class ZJSubscription : Subscription
    {
        public ZJSubscription(IOpcuaSession session, List<Item> items, string subscriptionName, ReceiveEvent.DataChangeEventHandler onDataChange)
            : base(session, items, subscriptionName, onDataChange)
        {
        }
    }
}

namespace Opc.Ua.Reference.Client
{
    /// <summary>The settings a session connects with (application name); the simulated PLC needs no more.</summary>
    public class OpcuaConfig : IOpcuaConfig
    {
        public string ApplicationName { get; set; }
    }
}
