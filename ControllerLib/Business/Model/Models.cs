using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ControllerLib.Business.Component;
using ControllerLib.Business.Enum;

namespace ControllerLib.Business.Model
{
    /// <summary>A list the screens bind to: it reports what is added and removed.</summary>
    public class NotifyList<T> : ObservableCollection<T>
    {
        public void ForEach(Action<T> action)
        {
            foreach (T item in this.ToList()) action(item);
        }

        /// <summary>Puts <paramref name="items"/> in place of what the list holds.</summary>
        public void Fill(IEnumerable<T> items)
        {
            List<T> fresh = items.ToList();
            Clear();
            foreach (T item in fresh) Add(item);
        }
    }

    /// <summary>A work order being produced, with all its formula lines; the machine fills the one it holds.</summary>
    public class WorkOrderModel : NotifyState
    {
        private string workOrderNo, formulaGUID;
        private int currentBatch, targetBatchNum;
        public string WorkOrderNo { get { return workOrderNo; } set { Set(ref workOrderNo, value); } }
        public int CurrentBatch { get { return currentBatch; } set { Set(ref currentBatch, value); } }
        public int TargetBatchNum { get { return targetBatchNum; } set { Set(ref targetBatchNum, value); } }
        public string FormulaGUID { get { return formulaGUID; } set { Set(ref formulaGUID, value); } }
        public NotifyList<FormulaDetailModel> FormulaDetailModels { get; } = new NotifyList<FormulaDetailModel>();
        /// <summary>The mixing steps shown for the order.</summary>
        public System.Data.DataTable ShowProcessModels { get; } = new System.Data.DataTable();

        /// <summary>Takes the order <paramref name="order"/> in place of this one.</summary>
        public void Fill(WorkOrderModel order)
        {
            WorkOrderNo = order.WorkOrderNo;
            CurrentBatch = order.CurrentBatch;
            TargetBatchNum = order.TargetBatchNum;
            FormulaGUID = order.FormulaGUID;
            FormulaDetailModels.Fill(order.FormulaDetailModels);
        }
    }

    /// <summary>The section (step) of the current batch that one scale weighs.</summary>
    public class MeasuringSectionModel : NotifyState
    {
        private string workOrderNo;
        private int currentBatch, section;
        public string WorkOrderNo { get { return workOrderNo; } set { Set(ref workOrderNo, value); } }
        public int CurrentBatch { get { return currentBatch; } set { Set(ref currentBatch, value); } }
        public int Section { get { return section; } set { Set(ref section, value); } }
        public NotifyList<FormulaDetailModel> FormulaDetailModels { get; } = new NotifyList<FormulaDetailModel>();

        /// <summary>Takes the section <paramref name="other"/> in place of this one.</summary>
        public void Fill(MeasuringSectionModel other)
        {
            WorkOrderNo = other.WorkOrderNo;
            CurrentBatch = other.CurrentBatch;
            Section = other.Section;
            FormulaDetailModels.Fill(other.FormulaDetailModels);
        }
    }

    /// <summary>One material line of a formula as a scale weighs it; the weighing's progress is notified.</summary>
    public class FormulaDetailModel : NotifyState
    {
        private decimal actualValue, barcodeWeight;
        private MeteringEnum meteringEnum;
        public string WorkOrderNo { get; set; }
        public int ScaleNo { get; set; }
        public int Section { get; set; }
        /// <summary>The line's place on the shared pipeline (1–12), as the PLC counts it.</summary>
        public int Sequence { get; set; }
        public string MaterialNo { get; set; }
        public string MaterialName { get; set; }
        public decimal SetValue { get; set; }
        public decimal ActualValue { get { return actualValue; } set { Set(ref actualValue, value); } }
        /// <summary>The weight of the barcodes scanned for a line weighed by hand.</summary>
        public decimal BarcodeWeight { get { return barcodeWeight; } set { Set(ref barcodeWeight, value); } }
        /// <summary>The working parameters (MI0303) the scale is given with the set value.</summary>
        public decimal Speed1 { get; set; }
        public decimal DropDiff { get; set; }
        public decimal Tolerance { get; set; }
        public decimal Inch { get; set; }
        public int AreaNo { get; set; }
        public string BucketNo { get; set; }
        /// <summary>The bin's number in the PLC.</summary>
        public int BarrelNo { get; set; }
        public string BucketGroupNo { get; set; }
        public int ChannelNo { get; set; }
        public MeteringEnum MeteringEnum { get { return meteringEnum; } set { Set(ref meteringEnum, value); } }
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
        /// <summary>The weight is outside the line's tolerance (an NG batch in the production statistics).</summary>
        public bool IsError { get; set; }
    }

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
