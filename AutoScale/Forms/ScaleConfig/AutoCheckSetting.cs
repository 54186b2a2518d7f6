using System;

namespace AutoScale.Forms.ScaleConfig
{
    /// <summary>
    /// 自动验证设置
    /// </summary>
    public class AutoCheckSetting
    {
        /// <summary>
        /// 秤号
        /// </summary>
        public int ScaleNo { get; set; }
        /// <summary>
        /// 是否启用
        /// </summary>
        public bool IsCheck { get; set; }
        /// <summary>
        /// 标定类型
        /// </summary>
        public Int16 CalibrateType { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime CalibrateStartTime { get; set; }
        /// <summary>
        /// 标定值
        /// </summary>
        public decimal SetCheckValue { get; set; }
    /// <summary>
    /// 是否完成
    /// </summary>
    public bool IsComplete { get; set; }
    }
}
