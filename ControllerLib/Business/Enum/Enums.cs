namespace ControllerLib.Business.Enum
{
    /// <summary>Where a formula line stands in its section's weighing.</summary>
    public enum MeteringEnum
    {
        WaitMetering = 0,
        Metering = 1,
        MeteringComplete = 2
    }

    /// <summary>The scales of a line; the number is the scale's PLC server Num and its area groups' Num.</summary>
    public enum ScaleTypeEnum
    {
        BigPackScale = 1,
        MediumBagScale = 2,
        TonBarrelScale = 3,
        LiquidScale = 4
    }

    /// <summary>The transports of Server.CommType: 0 the maker's other transport, 1–9 OPC UA, 10 up again the other one.</summary>
    public static class CommTypeEnum
    {
        public const int WcfClient = 0;
        public const int OpcuaClient = 9;
    }
}

namespace ControllerLib.Business
{
    /// <summary>Valves of the liquid scales besides the channel valves; the value is the tag's ClientHandle.</summary>
    public enum OtherValveType
    {
        Blowdown_Valve = 114,
        RelayTank_BlowdownValve = 115,
        AirBlowing_Valve = 116,
        OtherValveA_L = 120,
        OtherValveB_L = 122
    }

    /// <summary>Parts of a powder scale that the manual screen switches and logs.</summary>
    public enum EnumComponentDesc
    {
        EnumHighSpeed = 1,
        EnumAbsorbingValve = 2,
        EnumVibration = 3
    }
}
