namespace AutoScale.Model
{
    /// <summary>A work group (t_BAS_Groups).</summary>
    public class GroupsModel
    {
        public string GroupNo { get; set; }
        public string Notes { get; set; }
    }

    /// <summary>One time slot of a shift (t_BAS_ShiftsEntry); times are 'HH:mm', minutes count from midnight.</summary>
    public class ShiftsEntryModel
    {
        public int ID { get; set; }
        public string ShiftGuid { get; set; }
        public string ShiftName { get; set; }
        public string GroupNo { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public int StartTimeMinutes { get; set; }
        public int EndTimeMinutes { get; set; }
        /// <summary>The slot ends on the next day.</summary>
        public bool IsMorrow { get; set; }
    }

    /// <summary>One entry of the operation log (t_SYS_OperationLog; the column is OldValve).</summary>
    public class OperationLog
    {
        public string OperatingForm { get; set; }
        public string OperatingType { get; set; }
        public string Operator { get; set; }
        /// <summary>Written to the OperatingObject column.</summary>
        public string OperatingContent { get; set; }
        public string Field { get; set; }
        public string OldValve { get; set; }
        public string NewValue { get; set; }
        /// <summary>"yyyy-MM-dd HH:mm:ss".</summary>
        public string OperatingTime { get; set; }
    }

    /// <summary>A stock correction of one bin (t_BAS_BucketStockAdjustment).</summary>
    public class BucketStockAdjustmentModel
    {
        public int AreaNo { get; set; }
        public string BucketNo { get; set; }
        public string MaterialNo { get; set; }
        public decimal Qty { get; set; }
        public int AdjustFlag { get; set; }
    }

    /// <summary>A bin a scanned material may be fed from: the channel type (scale) and the PLC bin number.</summary>
    public class BarcodeScanningModel
    {
        public int ChannelType { get; set; }
        public int BucketNo { get; set; }
    }

    /// <summary>An alarm to log (t_SYS_AlarmLog).</summary>
    public class AlarmModel
    {
        public string AlarmGroup { get; set; }
        public string AlarmCode { get; set; }
        public string AlarmMsg { get; set; }
        public string AlarmNote { get; set; }
        public string WorkOrderNo { get; set; }
        public int Batch { get; set; }
    }

    /// <summary>A material barcode received into a bin.</summary>
    public class MaterialBarcodeModel
    {
        public string Barcode { get; set; }
        public string BucketNo { get; set; }
        public string op1 { get; set; }
    }
}
