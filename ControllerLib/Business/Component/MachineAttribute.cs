using System.Collections.Generic;

namespace ControllerLib.Business.Component
{
    /// <summary>The machine's settings and state, shared by the whole program.</summary>
    public static class MachineAttribute
    {
        /// <summary>The logged-in user, written into the weighing records.</summary>
        public static string UserName { get; set; }

        /// <summary>The state the run button stands in.</summary>
        public static SRunEnum SystemButtonRun { get; set; } = SRunEnum.自动启动;

        public static int MachineID { get; set; } = 1;
        public static int CommType { get; set; }
        public static bool IsContinuousBatch { get; set; }
        /// <summary>The production lines (LineNo, e.g. A or A,B).</summary>
        public static string[] Lines { get; set; } = new[] { "A" };
        public static bool UseModbusInterface { get; set; }
        /// <summary>One entry per scale of the ScaleType setting.</summary>
        public static List<AttributeNotify.ScaleSettingType> HostScaleType { get; set; } = new List<AttributeNotify.ScaleSettingType>();
        public static string ScaleType { get; set; }
        public static bool ExistRubberScale { get; set; }
        public static bool IsMovingRubber { get; set; }
        public static bool IsMovingConveyor { get; set; }
        public static bool ExistRubberConveyor { get; set; }
        public static bool ManualScaleUse { get; set; }
        public static int ManualScaleCommType { get; set; }
        public static string ScaleCOM { get; set; }
        public static bool RubberOnlyScan { get; set; }
        public static bool UseAutomaticControl { get; set; }
        public static int XLength { get; set; } = 600;
        public static int YMax1 { get; set; } = 200;
        public static int YMax2 { get; set; } = 100;
        public static int XInterval { get; set; } = 60;
        public static int YInterval1 { get; set; } = 20;
        public static int YInterval2 { get; set; } = 10;
        public static bool FoolProofing { get; set; }
        public static string BarcodeCheckingType { get; set; }
        public static bool MaterialNeedExpDate { get; set; }
        public static int BucketLowGaugeValue { get; set; }
        public static bool BucketLock { get; set; }
        public static string RemoteIP { get; set; }
        public static int RemotePort { get; set; }
        public static bool SendMQTT { get; set; }
        public static bool UseHighMixerControl { get; set; }
        public static bool UseLowMixerControl { get; set; }
        public static int LowMixerBatch { get; set; }
        public static bool isHighMixerSpeed { get; set; }
        public static bool BeltConveyorExist { get; set; }
        public static bool QRCodeIsShow { get; set; }
    }

    /// <summary>Notifying settings of the machine's parts.</summary>
    public static class AttributeNotify
    {
        /// <summary>One scale of the ScaleType setting, with its flags from the other per-scale settings.</summary>
        public class ScaleSettingType
        {
            public int ScaleNo { get; set; }
            /// <summary>True for a powder scale (P), false for a liquid one.</summary>
            public bool PL { get; set; }
            public bool MiddleBucket { get; set; }
            public bool BlankingWay { get; set; }
            public bool SamePipeline { get; set; }
            public int DecimalDigit { get; set; }
        }
    }

    /// <summary>
    /// The run button's states. The button shows the next command, so while the machine runs it
    /// stands in 暂停, 清料 or 清料停止; Start, Handle and Bucket name those running states.
    /// </summary>
    public enum SRunEnum
    {
        自动启动,
        剂量启动,
        暂停,
        清料,
        清料停止,
        完成,
        Start = 暂停,
        Handle = 清料,
        Bucket = 清料停止
    }
}
