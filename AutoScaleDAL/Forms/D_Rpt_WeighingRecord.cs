/*
 * Builds and runs one SQL statement that reports, for each formula, how many distinct weighing
 * batches fell in a date range, how many of those were flagged as errors, and the error
 * percentage. Valid weighing records are reduced to distinct work-order/batch pairs, counted per
 * work order with their error counts, then summed per formula.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Data;
using dbHelper;

namespace AutoScale.DAL.Forms
{
    /// <summary>
    /// 统计数据访问层
    /// </summary>
    public class D_Rpt_WeighingRecord
    {
        #region 初始化
        /// <summary>
        /// 定义连接对象
        /// </summary>
        private DB db;

        /// <summary>
        /// 构造函数
        /// </summary>
        public D_Rpt_WeighingRecord()
        {
            db = new DB();
        }

        public D_Rpt_WeighingRecord(string connStr, string dbIp)
        {
            db = new DB(connStr, dbIp);
        }
        #endregion

        public DataTable GetProductionStatistics(DateTime From, DateTime To)
        {
            try
            {
                String fromstr = From.ToString("yyyy-MM-dd");
                String tostr   = string.Empty;
                // The end bound is the last second of To's day, so a To at any time on day D gives
                // "D 23:59:59" and the whole final day is included. From keeps only its date, so
                // the range starts at the beginning of that day.
                tostr = To.AddDays(1).Date.AddSeconds(-1).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

                StringBuilder sb = new StringBuilder();
                sb.AppendLine("select FormulaCode,FormulaName, TotalBatch ,NGBatch,");
                // For example, 3 NG batches out of 40 gives 300/40 = 7.50. A null result becomes
                // 0.
                sb.AppendLine("cast(ISNULL( (Cast(CAST(NGBatch*100 AS FLOAT)/TotalBatch As decimal(16,2))),0 ) as real) as NGRate,");
                // The range strings are repeated on every row so the report can show its period.
                sb.AppendFormat("'{0}' as FromTime,'{1}' as ToTime ", fromstr, tostr);
                sb.AppendLine("from( ");
                sb.AppendLine("select  tt.FormulaCode, tt.FormulaName,SUM(tt.Batch) as TotalBatch ,SUM(tt.NGBatch) as NGBatch ");
                sb.AppendLine("from (select t3.FormulaCode ,t3.FormulaName,COUNT(Batch) as Batch,isnull (t6.NGBatch,0) as NGBatch ");
                // Distinct pairs make a batch weighed several times count once.
                sb.AppendFormat("from (select distinct WorkOrderNo,Batch from [dbo].[t_MFG_WeighingRecord] where [WeighTime] >='{0}' and [WeighTime]<='{1}' and IsValid=1) t1 ", fromstr, tostr);
                sb.AppendLine("left join (select WorkOrderNo,count(Batch) as NGBatch from ");
                // A work order with no error batches gets no row here, so its NGBatch is null and
                // becomes 0 above.
                sb.AppendFormat("(select distinct WorkOrderNo,Batch from [dbo].[t_MFG_WeighingRecord] where [WeighTime] >='{0}' and [WeighTime]<='{1}' and IsError!=0 and IsValid=1  ) A ", fromstr, tostr);
                sb.AppendLine("group by WorkOrderNo)  t6 on  t6.WorkOrderNo =  t1.WorkOrderNo ");
                sb.AppendLine("left join  t_MFG_WorkOrder t2 on t2.WorkOrderNo = t1.WorkOrderNo ");
                // Left joins keep batches whose work order or formula is not found. Those rows end
                // up under a null formula code and name.
                sb.AppendLine("left join t_MFG_Formula t3 on t3.GUID = t2.FormulaGUID ");
                // The inner grouping is one row per work order (with its NG count), so the outer
                // query sums every order's batches and NG batches into one row per formula.
                sb.AppendLine("group by t1.WorkOrderNo,t3.FormulaCode,t3.FormulaName ,t6.NGBatch ");
                sb.AppendLine(") tt group by  FormulaCode,FormulaName)tn ");

                return db.ExecuteDataTable(sb.ToString());
            }
            catch 
            {
                throw;
            }
        }
        
        
    }
}
