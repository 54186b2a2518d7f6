// STAND-IN for the maker's PLC client library: the PC/PLC request handshakes over a group's
// flags (client handles 1 Start, 2 Request, 3 Receive, 4 Complete).
using System.Linq;
using Opc.Ua.Reference.Client.Device;
using Opc.Ua.Reference.Client.Event;

namespace Opc.Ua.Reference.Client.Handshake
{
    /// <summary>The handshake flags as last seen in the PLC.</summary>
    public class HandshakeValue
    {
        public bool Start { get; set; }
        public bool Request { get; set; }
        public bool Receive { get; set; }
        public bool Complete { get; set; }
    }

    /// <summary>A handshake the PC starts and the PLC completes.</summary>
    public interface IPCRequestHandshake
    {
        HandshakeValue handshakeValue { get; }
        event ReceiveEvent.DeviceActionEventArgs DeviceActionComplete;
        void DeviceAction(object arg);
    }

    /// <summary>A handshake the PLC starts (it raises Request); the PC answers when it has taken the data.</summary>
    public interface IPLCRequestHandshake
    {
        void GetRequestOFF();
    }

    /// <summary>
    /// DeviceAction sets Start once the PLC has dropped Complete from the last action; when the
    /// PLC sets Complete, Start is cleared again and DeviceActionComplete reports the action's
    /// argument. handshakeValue follows the four flags as the PLC reports them.
    /// </summary>
    public class PCRequestHandshake : IPCRequestHandshake
    {
        private readonly IOpcuaGroup group;
        private object pending;
        private bool waiting, started;
        private readonly object locker = new object();

        public PCRequestHandshake(IOpcuaSession session, Group group)
        {
            this.group = session.CreateGroup(group ?? new Group());
            handshakeValue = new HandshakeValue();
            new OpcuaSubscription(session, this.group.Items, "PCRequestHandshake", OnChange);
        }

        public HandshakeValue handshakeValue { get; private set; }

        public event ReceiveEvent.DeviceActionEventArgs DeviceActionComplete;

        public void DeviceAction(object arg)
        {
            lock (locker)
            {
                pending = arg;
                started = !handshakeValue.Complete;
                waiting = !started;
            }
            if (started) Write(1, true);
        }

        private void OnChange(Item[] values, object requestHandle)
        {
            foreach (Item item in values.Where(v => v.ResultID && v.Value is bool))
            {
                bool on = (bool)item.Value;
                if (item.ClientHandle == 1) handshakeValue.Start = on;
                else if (item.ClientHandle == 2) handshakeValue.Request = on;
                else if (item.ClientHandle == 3) handshakeValue.Receive = on;
                else if (item.ClientHandle == 4)
                {
                    object arg;
                    bool complete, start;
                    lock (locker)
                    {
                        handshakeValue.Complete = on;
                        complete = on && started;
                        start = !on && waiting;
                        if (complete) started = false;
                        if (start) { waiting = false; started = true; }
                        arg = pending;
                    }
                    if (start) Write(1, true);
                    if (!complete) continue;
                    Write(1, false);
                    DeviceActionComplete?.Invoke(arg, arg);
                }
            }
        }

        private void Write(int clientHandle, bool value)
        {
            Item flag = group.Items.FirstOrDefault(i => i.ClientHandle == clientHandle);
            if (flag == null) return;
            group.AsyncWrite(new[] { new Item { NodeId = flag.NodeId, ClientHandle = clientHandle, Value = value } }, clientHandle);
        }
    }

    /// <summary>The same handshake over the maker's other transport.</summary>
    public class ZJPCRequestHandshake : PCRequestHandshake
    {
        public ZJPCRequestHandshake(IOpcuaSession session, Group group) : base(session, group)
        {
        }
    }

    /// <summary>Answers the PLC's request (client handle 2) by clearing it once the PC has the data.</summary>
    public class PLCRequestHandshake : IPLCRequestHandshake
    {
        private readonly IOpcuaGroup group;

        public PLCRequestHandshake(IOpcuaSession session, Group group)
        {
            this.group = session.CreateGroup(group);
        }

        public void GetRequestOFF()
        {
            Item request = group.Items.FirstOrDefault(i => i.ClientHandle == 2);
            if (request != null)
                group.AsyncWrite(new[] { new Item { NodeId = request.NodeId, ClientHandle = 2, Value = false } }, 2);
        }
    }
}
