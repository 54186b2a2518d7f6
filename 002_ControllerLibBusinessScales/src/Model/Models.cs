using System;
using System.Collections.Generic;
using ControllerLib.Business.Enum;

namespace ControllerLib.Business.Model
{
    /// <summary>A work order being produced, with all its formula lines.</summary>
    public class WorkOrderModel
    {
        public string WorkOrderNo { get; set; }
        public int CurrentBatch { get; set; }
        public int TargetBatchNum { get; set; }
        public string FormulaGUID { get; set; }
        public List<FormulaDetailModel> FormulaDetailModels { get; set; } = new List<FormulaDetailModel>();
        /// <summary>The mixing steps shown for the order.</summary>
        public System.Data.DataTable ShowProcessModels { get; set; }
    }

    /// <summary>The section (step) of the current batch that one scale weighs.</summary>
    public class MeasuringSectionModel
    {
        public string WorkOrderNo { get; set; }
        public int CurrentBatch { get; set; }
        public int Section { get; set; }
        public List<FormulaDetailModel> FormulaDetailModels { get; set; } = new List<FormulaDetailModel>();
    }

    /// <summary>One material line of a formula as a scale weighs it.</summary>
    public class FormulaDetailModel
    {
        public string WorkOrderNo { get; set; }
        public int ScaleNo { get; set; }
        public int Section { get; set; }
        /// <summary>The line's place on the shared pipeline (1–12), as the PLC counts it.</summary>
        public int Sequence { get; set; }
        public string MaterialNo { get; set; }
        public string MaterialName { get; set; }
        public decimal SetValue { get; set; }
        public decimal ActualValue { get; set; }
        public int AreaNo { get; set; }
        public string BucketNo { get; set; }
        /// <summary>The bin's number in the PLC.</summary>
        public int BarrelNo { get; set; }
        public string BucketGroupNo { get; set; }
        public int ChannelNo { get; set; }
        public MeteringEnum MeteringEnum { get; set; }
        public bool Asking { get; set; }
        public int AskTime { get; set; }
        public int HighSpeedTime { get; set; }
        public int LowSpeedTime { get; set; }
        public DateTime StartTime { get; set; } = DateTime.Now;
    }

    /// <summary>One weighed material (t_MFG_WeighingRecord).</summary>
    public class WeighingRecordModel
    {
        public string WorkOrderNo { get; set; }
        public int Batch { get; set; }
        public int StepNo { get; set; }
        public string ScaleNo { get; set; }
        public int ChannelNo { get; set; }
        public int AreaNo { get; set; }
        public int BucketNo { get; set; }
        public string BucketGroupNo { get; set; }
        public string MaterialNo { get; set; }
        public double WeighingValue { get; set; }
        public string StartTime { get; set; }
        public int HighSpeedTime { get; set; }
        public int LowSpeedTime { get; set; }
        public string OperatorID { get; set; }
    }
}

namespace ControllerLib.Business.Model
{
    /// <summary>One sample of a mixing curve.</summary>
    public class MixerProcessModel
    {
        public double OrderRank { get; set; }
        public System.TimeSpan OrderRankTimeSpan { get; set; }
        public double ActualPressure { get; set; }
        public double ActualSpeed { get; set; }
        public double ActualTemperature { get; set; }
        public double ActualCurrent { get; set; }
        public double ActualPower { get; set; }
    }
}
