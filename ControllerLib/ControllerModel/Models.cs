using System;

namespace ControllerModel
{
    /// <summary>An operator's change, as the screens log it (t_SYS_OperationLog).</summary>
    public class OperationLog
    {
        public string OperatingForm { get; set; }
        public string OperatingType { get; set; }
        public string Operator { get; set; }
        public DateTime OperatingTime { get; set; }
        public string OperatingContent { get; set; }
        public string Field { get; set; }
        public string OldValue { get; set; }
        public string NewValue { get; set; }
    }

    /// <summary>A bin as a scale channel reaches it, and whether the scale holds it.</summary>
    public class BucketChannelModel
    {
        public int AreaNo { get; set; }
        public int PlcBucketNo { get; set; }
        public int ChannelNo { get; set; }
        /// <summary>The shared pipeline the bin feeds through.</summary>
        public string BucketChannel { get; set; }
        public int BucketStatus { get; set; }
    }

    /// <summary>The languages of the program's texts.</summary>
    public enum E_Language
    {
        zh_CN,
        en_US
    }
}

namespace ControllerModel.DB { internal static class Namespace { } }
namespace ControllerDAL.Device { internal static class Namespace { } }
namespace ControllerLib.Utility { internal static class Namespace { } }
namespace ControllerLib.Business.Helper { internal static class Namespace { } }
