namespace AutoScale.Forms.SpiralSetting
{
    /// <summary>
    /// 通道信息
    /// </summary>
    public class MachineChannel
    {
        /// <summary>
        /// 通道编号
        /// </summary>
        public int ChannelNo { get; set; }

        /// <summary>
        /// 通道类型
        /// </summary>
        public int ChannelType { get; set; }

        /// <summary>
        /// PLC罐编号
        /// </summary>
        public int PLCBucketNo { get; set; }

        /// <summary>
        /// 通道是否启用
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// 罐编号
        /// </summary>
        public string BucketNo { get; set; }

        /// <summary>
        /// 物料编号
        /// </summary>
        public string MaterialNo { get; set; }
    }
}
