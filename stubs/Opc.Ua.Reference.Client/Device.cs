// STAND-IN for the maker's PLC client library (Opc.Ua.Reference.Client), which no registry serves.
// The PLCs are devices these machines lack: sessions, groups and subscriptions here talk to
// SimulatedPlc, one process-wide tag store (see SimulatedPlc.cs).
using System.Collections.Generic;

namespace Opc.Ua.Reference.Client.Device
{
    /// <summary>One PLC tag: its address and description, the program's handles, and its value.</summary>
    public class Item
    {
        public string NodeId { get; set; }
        public int ClientHandle { get; set; }
        public int ServerHandle { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string LanguageCode { get; set; }
        public string Type { get; set; }
        /// <summary>Width of the PLC word: 1 = 16-bit, 2 = 32-bit.</summary>
        public int Byte { get; set; }
        public int DecimalDigit { get; set; }
        public double SamplingInterval { get; set; }
        public string Path { get; set; }
        public object Value { get; set; }
        public double MinValue { get; set; }
        public double MaxValue { get; set; }
        public object DefaultValue { get; set; }
        public string Range { get; set; }
        /// <summary>True when the last read or write of this item succeeded.</summary>
        public bool ResultID { get; set; }
        public object StatusCode { get; set; }

        /// <summary>The item as it stands now, for a notification that keeps its values.</summary>
        internal Item Copy()
        {
            return (Item)MemberwiseClone();
        }
    }

    /// <summary>A named set of tags read and written together.</summary>
    public class Group
    {
        public string Name { get; set; }
        public int Num { get; set; }
        public List<Item> Items { get; set; }
    }

    /// <summary>One configured PLC: the program picks it by Name, Num and CommType.</summary>
    public class Server
    {
        public string Name { get; set; }
        public int Num { get; set; }
        public int CommType { get; set; }
        /// <summary>Where the PLC is reached, e.g. opc.tcp://127.0.0.1:4840.</summary>
        public string Endpoint { get; set; }
        public List<Group> Groups { get; set; }
    }
}

namespace Opc.Ua.Reference.Client.Base { internal static class Namespace { } }
namespace Opc.Ua.Reference.Client.Log { internal static class Namespace { } }
namespace Opc.Ua.Reference.Client.PLC { internal static class Namespace { } }
namespace Opc.Ua.Reference.Client.Peripheral.Device { internal static class Namespace { } }
namespace Opc.Ua.Reference.ScanConfig { internal static class Namespace { } }
