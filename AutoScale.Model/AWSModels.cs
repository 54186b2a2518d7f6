/*
 * Plain data holders for formulas, their ingredient lines, constant-temperature parameters, bins
 * and shifts, with no logic of their own. A formula reaches its lines only through
 * FormulaEntryList, and each line and parameter set carries a formula GUID string of its own.
 */
using System.Collections.Generic;

namespace AutoScale.Model.AWS
{
    /// <summary>A formula (recipe, t_MFG_Formula) with its ingredient lines.</summary>
    public class FormulaModel
    {
        public string GUID { get; set; }
        public string FormulaCode { get; set; }
        public string FormulaName { get; set; }
        public string FormulaVersion { get; set; }
        public string FormulaGroupNo { get; set; }
        public string MachineCode { get; set; }
        public string ProcCode { get; set; }
        /// <summary>
        /// Stays null until something assigns it, so code walking a formula's lines must allow for
        /// a missing list as well as an empty one.
        /// </summary>
        public List<FormulaEntryModel> FormulaEntryList { get; set; }
    }

    /// <summary>One ingredient line of a formula (t_MFG_FormulaEntry); ScaleNo 0 is the manual scale.</summary>
    public class FormulaEntryModel
    {
        public int id { get; set; }
        public string MFormulaGUID { get; set; }
        public string MaterialNo { get; set; }
        /// <summary>
        /// Both are nullable, so a line may carry no weight or step, and arithmetic or ordering on
        /// them has to deal with null first.
        /// </summary>
        public decimal? MaterialWeight { get; set; }
        public int? StepNo { get; set; }
        /// <summary>
        /// Not nullable and defaults to 0, so a line whose scale was never set reads as the manual
        /// scale.
        /// </summary>
        public int ScaleNo { get; set; }
        public decimal Speed1 { get; set; }
        public decimal DropDiff { get; set; }
        public decimal Tolerance { get; set; }
        public decimal Inch { get; set; }
    }

    /// <summary>The constant-temperature mixing parameters of a formula.</summary>
    public class ConstantTemperatureParamModel
    {
        public string FormulaGUID { get; set; }
        public decimal P { get; set; }
        public decimal I { get; set; }
        public decimal D { get; set; }
        public decimal MinRotatingSpeed { get; set; }
        public decimal MaxRotatingSpeed { get; set; }
    }

    /// <summary>A bin (t_BAS_Buckets).</summary>
    public class BucketsModel
    {
        public int AreaNo { get; set; }
        public string BucketGroup { get; set; }
        public string BucketNo { get; set; }
        public int PlcBucketNo { get; set; }
    }

    /// <summary>A shift (t_BAS_Shifts).</summary>
    public class ShiftsModel
    {
        public string ShiftNo { get; set; }
        public string Notes { get; set; }
    }
}
