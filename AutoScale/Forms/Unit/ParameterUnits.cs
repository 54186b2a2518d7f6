using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AutoScale.Forms.ScaleConfig;
using Opc.Ua.Reference.Client;
using Opc.Ua.Reference.Client.Device;

namespace AutoScale.Forms.Unit
{
    /// <summary>Parameter panels over one tag group of a PLC, as UCNumericSetting shows them.</summary>
    internal static class ParameterGroup
    {
        /// <summary>The items of the server's group of that name (none when the server or group is missing).</summary>
        public static List<Item> Items(Server server, string group)
        {
            Group found = server == null ? null : server.Groups.FirstOrDefault(g => g.Name == group);
            return found == null || found.Items == null ? new List<Item>() : found.Items;
        }
    }

    /// <summary>The factory settings of the line's devices (main PLC, group FactoryDevices).</summary>
    public class UCFactoryDevices : UCNumericSetting
    {
        public UCFactoryDevices(IOpcuaSession OpcuaSession, Server OpcServer, Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages)
            : base(OpcuaSession, ParameterGroup.Items(OpcServer, "FactoryDevices"), dicLanguages, "FactoryDevices")
        {
        }
    }

    /// <summary>The second page of device factory settings of PLC <c>num</c> (group FactoryDevices2).</summary>
    public class UCDeviceFactory2 : UCNumericSetting
    {
        public UCDeviceFactory2(IOpcuaSession OpcuaSession, Server OpcServer, Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, string num)
            : base(OpcuaSession, ParameterGroup.Items(OpcServer, "FactoryDevices2"), dicLanguages, "FactoryDevices2_" + num)
        {
        }
    }

    /// <summary>The belt conveyor's settings (group BeltConveyor).</summary>
    public class UCDeviceBeltConveyor : UCNumericSetting
    {
        public UCDeviceBeltConveyor(IOpcuaSession OpcuaSession, Server OpcServer, Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages)
            : base(OpcuaSession, ParameterGroup.Items(OpcServer, "BeltConveyor"), dicLanguages, "BeltConveyor")
        {
        }
    }
}

namespace AutoScale.Forms.Unit.UCMixerUnit
{
    /// <summary>The internal mixer's factory settings (mixer PLC, group MixerParameter).</summary>
    public class UCFactoryMixer : UCNumericSetting
    {
        public UCFactoryMixer(IOpcuaSession OpcuaSession, Server OpcServer, Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages)
            : base(OpcuaSession, ParameterGroup.Items(OpcServer, "MixerParameter"), dicLanguages, "MixerParameter")
        {
        }
    }

    /// <summary>A high/low-speed mixer's factory settings (its PLC, group HLMixerParameter).</summary>
    public class UCFactoryHLMixer : UCNumericSetting
    {
        public UCFactoryHLMixer(IOpcuaSession OpcuaSession, Server OpcServer, Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages)
            : base(OpcuaSession, ParameterGroup.Items(OpcServer, "HLMixerParameter"), dicLanguages, "HLMixerParameter" + (OpcServer == null ? "" : OpcServer.Num.ToString()))
        {
        }
    }
}

namespace AutoScale.Forms.ScaleConfig
{
    /// <summary>A scale's discharge-screw settings (scale PLC, group ScrewParameter).</summary>
    public class UCScrewScale : UCNumericSetting
    {
        public UCScrewScale(IOpcuaSession OpcuaSession, Server OpcServer, Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, string scaleNo)
            : base(OpcuaSession, AutoScale.Forms.Unit.ParameterGroup.Items(OpcServer, "ScrewParameter"), dicLanguages, "ScrewParameter" + scaleNo)
        {
        }
    }

    /// <summary>A scale's feeding-motor settings (scale PLC, group FeedingMotorParameter).</summary>
    public class UCFeedingScale : UCNumericSetting
    {
        public UCFeedingScale(IOpcuaSession OpcuaSession, Server OpcServer, Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, string scaleNo)
            : base(OpcuaSession, AutoScale.Forms.Unit.ParameterGroup.Items(OpcServer, "FeedingMotorParameter"), dicLanguages, "FeedingMotorParameter" + scaleNo)
        {
        }
    }
}
