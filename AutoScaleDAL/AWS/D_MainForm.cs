/*
 * Reads and writes the weighing line's work orders, working parameters, manual-mode bins and alarm
 * log by building SQL text and running it through one dbHelper.DB instance. When
 * Common.Mtd.IntegratedDbMode is set, most queries also filter on Common.Mtd.BU_Code and
 * Common.Mtd.MachineID, or write them as Corp and MachineID, so several machines can share one
 * database. Text values go through SqlText before they are placed inside quotes, while numbers and
 * settings are formatted in as they are. Updates that must land together are collected as a list
 * and passed to ExecuteSqlTran in one call. Each method's catch rethrows, so exceptions reach the
 * caller unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Transactions;
using AutoScale.Model;
using AutoScale.Model.AWS;
using System.Windows.Forms;

namespace AutoScale.DAL.AWS
{
    public class D_MainForm
    {
        /// <summary>
        /// Every method of an instance runs its SQL through this one helper, chosen by the
        /// constructor used.
        /// </summary>
        private dbHelper.DB _db;

        public D_MainForm()
        {
            _db = new dbHelper.DB();
        }

        public D_MainForm(string connStr, string dbIp)
        {
            _db = new dbHelper.DB(connStr, dbIp);
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string SqlText(string value)
        {
            // Doubles each single quote so the value stays inside its quoted literal, e.g. O'Neil
            // becomes O''Neil. A null comes back as null, which String.Format and AppendFormat
            // then write as empty text.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 获取菜单列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetMenuLevel()
        {
            try
            {
                return _db.ExecuteDataTable("select id,MenuName,LevelID from t_SYS_MenuLevel");
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 排产列表要显示的工单表
        /// </summary>
        /// <returns></returns>
        public DataTable GetWorkOrderList()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Both branches return today's two most recently finished orders (state 3) first,
                // then up to six orders in state 1 or 2, with state 2 before state 1 and each in
                // SortID order.
                if (!Common.Mtd.IntegratedDbMode)
                {
                    //已经完成的工单显示前2个
                    sb.AppendLine("select * from (select top 2 * from (select top 2 WorkOrderNo,OrderState,SortID,FinishBatchNum BatchNum from t_MFG_WorkOrder ");
                    // Style 120 cuts both dates to yyyy-mm-dd, so only orders started today count.
                    // The inner top 2 takes the highest SortIDs and the outer select puts them
                    // back in ascending order, e.g. finished SortIDs 4, 5, 6 give 6, 5 and are
                    // shown as 5, 6.
                    sb.AppendLine(" where CONVERT(varchar(10),StartTime,120)=CONVERT(varchar(10),getdate(),120) and OrderState=3 order by SortID desc) tb order by SortID) tt ");
                    sb.AppendLine(" union all ");
                    // UNION ALL takes its column names from the first select, so TargetBatchNum of
                    // the pending orders appears under the BatchNum column.
                    sb.AppendLine("select * from (select top 6 WorkOrderNo,OrderState,SortID,TargetBatchNum from t_MFG_WorkOrder where OrderState in (1,2) order by OrderState desc,SortID) tb2");
                }
                else
                {
                    //已经完成的工单显示前2个
                    sb.AppendLine("select * from (select top 2 * from (select top 2 WorkOrderNo,OrderState,SortID,FinishBatchNum BatchNum from t_MFG_WorkOrder ");
                    sb.AppendLine("  where CONVERT(varchar(10),StartTime,120)=CONVERT(varchar(10),getdate(),120) and OrderState=3");
                    sb.AppendLine(string.Format(" and BU_Code='{0}' and MachineID={1} order by SortID desc) tb order by SortID) tt ", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                    sb.AppendLine(" union all ");
                    sb.AppendLine(" select * from (select top 6 WorkOrderNo,OrderState,SortID,TargetBatchNum from t_MFG_WorkOrder where OrderState in (1,2)");
                    sb.AppendLine(string.Format(" and BU_Code='{0}' and MachineID={1} order by OrderState desc,SortID) tb2", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                }
                return _db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 排产列表要显示的工单表
        /// </summary>
        /// <returns></returns>
        public DataTable GetWorkOrderList(int FinishRows, int AllRows)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // FinishRows limits today's finished orders and AllRows limits the pending ones; a
                // FinishRows of 0 makes top 0 return no finished rows. Both halves keep the same
                // number of columns so the UNION ALL lines up.
                if (!Common.Mtd.IntegratedDbMode)
                {
                    //已经完成的工单显示前FinishRows个
                    sb.AppendLine(string.Format("select * from (select top {0} * from (select top {1} WorkOrderNo,t2.FormulaCode,OrderState,SortID,FinishBatchNum BatchNum,t2.FormulaName from t_MFG_WorkOrder t1 left join t_MFG_Formula t2 on t1.FormulaGUID=t2.[GUID] ", FinishRows, FinishRows));
                    sb.AppendLine(" where CONVERT(varchar(10),StartTime,120)=CONVERT(varchar(10),getdate(),120) and OrderState=3 order by SortID desc) tb order by SortID) tt ");
                    sb.AppendLine(" union all ");
                    sb.AppendLine(string.Format("select * from (select top {0} WorkOrderNo,t2.FormulaCode,OrderState,SortID,TargetBatchNum,t2.FormulaName from t_MFG_WorkOrder t1 left join t_MFG_Formula t2 on t1.FormulaGUID=t2.[GUID] where OrderState in (1,2) order by OrderState desc,SortID) tb2", AllRows));
                }
                else
                {
                    //已经完成的工单显示前FinishRows个
                    sb.AppendLine(string.Format(" select * from (select top {0} * from (", FinishRows));
                    // This branch selects no FormulaName, so its table has one column fewer than
                    // the other branch's.
                    sb.AppendLine(string.Format("select top {0} WorkOrderNo,t2.FormulaCode,OrderState,SortID,FinishBatchNum BatchNum  ", FinishRows));
                    sb.AppendLine(" from t_MFG_WorkOrder t1 left join t_MFG_Formula t2 on t1.FormulaGUID=t2.[GUID]");
                    sb.AppendLine(" where CONVERT(varchar(10),StartTime,120)=CONVERT(varchar(10),getdate(),120) and OrderState=3");
                    sb.AppendLine(string.Format(" and t1.BU_Code='{0}' and t1.MachineID={1} order by SortID desc) tb order by SortID) tt ", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                    sb.AppendLine(" union all ");
                    sb.AppendLine(string.Format("select * from (select top {0} WorkOrderNo,t2.FormulaCode,OrderState,SortID,TargetBatchNum  ",AllRows));
                    sb.AppendLine(" from t_MFG_WorkOrder t1 left join t_MFG_Formula t2 on t1.FormulaGUID=t2.[GUID]");
                    sb.AppendLine(string.Format(" where OrderState in (1,2) and t1.BU_Code='{0}' and t1.MachineID={1} order by OrderState desc,SortID) tb2", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                }
                return _db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 包含总重量的排产列表要显示的工单表
        /// </summary>
        /// <returns></returns>
        public DataTable GetWorkOrderListNew() 
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Without integrated mode each row also carries OrderWeight and FinishWeight; the
                // integrated branch returns only the work order columns.
                if (!Common.Mtd.IntegratedDbMode)
                {
                    //已经完成的工单显示前2个
                    
                    sb.AppendLine("select tb.WorkOrderNo,OrderState,SortID,BatchNum,TargetBatchNum,ProductNo,OrderWeight,cast(SUM(ISNULL(WeighingValue,0)) as float) FinishWeight from (");
                    // OrderWeight is one batch's material weight times the target batches, e.g.
                    // materials of 20 and 5 kg with 4 target batches give 25 * 4 = 100.
                    sb.AppendLine("select tt.WorkOrderNo,OrderState,SortID,BatchNum,TargetBatchNum,ProductNo,SUM(tf.MaterialWeight)*tt.TargetBatchNum OrderWeight from ");
                    sb.AppendLine("(select top 2 WorkOrderNo,OrderState,SortID,FinishBatchNum BatchNum,TargetBatchNum,ProductNo from t_MFG_WorkOrder  ");
                    sb.AppendLine("where CONVERT(varchar(10),StartTime,120)=CONVERT(varchar(10),getdate(),120) and OrderState=3 order by SortID desc )tt");
                    sb.AppendLine("left join t_MFG_WorkOrderFormula tf on tf.WorkOrderNo=tt.WorkOrderNo  group by tt.WorkOrderNo,OrderState,SortID,BatchNum,TargetBatchNum,ProductNo");
                    sb.AppendLine("union all ");
                    sb.AppendLine("select tw.WorkOrderNo,OrderState,SortID,BatchNum,TargetBatchNum,ProductNo,SUM(tf.MaterialWeight)*tw.TargetBatchNum OrderWeight from ");
                    sb.AppendLine("(");
                    // Top 1000 caps the pending orders; the rows are grouped per order before the
                    // weighing join, so each order's OrderWeight is counted once.
                    sb.AppendLine("select top 1000 WorkOrderNo,OrderState,SortID,FinishBatchNum BatchNum,TargetBatchNum,ProductNo from t_MFG_WorkOrder");
                    sb.AppendLine("where OrderState in (1,2) order by OrderState desc,SortID");
                    sb.AppendLine(") tw ");
                    sb.AppendLine("left join t_MFG_WorkOrderFormula tf on tf.WorkOrderNo=tw.WorkOrderNo  group by tw.WorkOrderNo,OrderState,SortID,BatchNum,TargetBatchNum,ProductNo");
                    sb.AppendLine(" ) tb left join t_MFG_WeighingRecord tb2 on tb.WorkOrderNo=tb2.WorkOrderNo and tb2.IsValid=1");
                    sb.AppendLine("group by tb.WorkOrderNo,OrderState,SortID,BatchNum,TargetBatchNum,ProductNo,OrderWeight order by OrderState desc,SortID");
                }
                else
                {
                    //已经完成的工单显示前2个
                    sb.AppendLine("select * from (select top 2 * from (select top 2 WorkOrderNo,OrderState,SortID,FinishBatchNum BatchNum,TargetBatchNum,ProductNo from t_MFG_WorkOrder ");
                    sb.AppendLine(" where CONVERT(varchar(10),StartTime,120)=CONVERT(varchar(10),getdate(),120) and OrderState=3");
                    sb.AppendLine(string.Format(" and BU_Code='{0}' and MachineID={1} order by SortID desc) tb order by SortID) tt ", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                    sb.AppendLine(" union all ");
                    sb.AppendLine(" select * from (select top 1000 WorkOrderNo,OrderState,SortID,FinishBatchNum BatchNum,TargetBatchNum,ProductNo from t_MFG_WorkOrder where OrderState in (1,2)");
                    sb.AppendLine(string.Format(" and BU_Code='{0}' and MachineID={1} order by OrderState desc,SortID) tb2", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                }
                return _db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取工作参数表
        /// </summary>
        /// <returns></returns>
        public DataTable GetWorkingParameter(string WorkOrderNo)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // The join on t_MFG_WorkOrder supplies FormulaGUID, which UpdateWorkingParameter
                // uses as MFormulaGUID to find the formula's own rows; parts missing from
                // t_BAS_Parts keep a null PartName.
                sb.AppendLine("select t1.id,t3.FormulaGUID,t1.WorkOrderNo,ScaleNo,StepNo,MaterialNo,PartName,MaterialWeight,Speed1,DropDiff,Tolerance,Inch from t_MFG_WorkOrderFormula t1 ");
                sb.AppendLine("left join t_BAS_Parts t2 on t1.MaterialNo=t2.PartNo ");
                sb.AppendLine("left join t_MFG_WorkOrder t3 on t1.WorkOrderNo=t3.WorkOrderNo ");
                // The rows come back in weighing order; an unknown order number gives an empty
                // table.
                sb.AppendFormat("where t1.WorkOrderNo='{0}' order by WeighingSequenceNo", SqlText(WorkOrderNo));
                return _db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 更新工作参数表，以及配方记录表
        /// </summary>
        /// <param name="lt"></param>
        public void UpdateWorkingParameter(List<FormulaEntryModel> lt) 
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                List<string> lts = new List<string>();
                // Each entry yields two statements: one for the work order's row by id and one for
                // the formula's row matched by MFormulaGUID, StepNo and MaterialNo, so later
                // orders of that formula get the same settings.
                foreach (FormulaEntryModel feModel in lt) 
                {
                    // Index 3 is the id and index 4 is Inch, matching the argument order rather
                    // than the column order.
                    sb.AppendFormat("update t_MFG_WorkOrderFormula set Speed1={0},DropDiff={1},Tolerance={2},Inch={4},UpdateTime=getdate() where id={3}",
                        feModel.Speed1,
                        feModel.DropDiff,
                        feModel.Tolerance,
                        feModel.id,feModel.Inch);
                    lts.Add(sb.ToString());
                    sb.Clear();
                    sb.AppendFormat("update t_MFG_FormulaEntry set Speed1={0},DropDiff={1},Tolerance={2},Inch={6},UpdateTime=getdate() where MFormulaGUID='{3}' and StepNo={4} and MaterialNo='{5}'",
                        feModel.Speed1,
                        feModel.DropDiff,
                        feModel.Tolerance,
                        SqlText(Convert.ToString(feModel.MFormulaGUID)),
                        feModel.StepNo,
                        SqlText(Convert.ToString(feModel.MaterialNo)), feModel.Inch);
                    lts.Add(sb.ToString());
                    sb.Clear();
                }
                // All statements of all entries are passed in one call; an empty list passes an
                // empty list.
                _db.ExecuteSqlTran(lts);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取下一个工单
        /// </summary>
        /// <returns></returns>
        public DataTable GetNextWorkOrder()
        {
            try
            {
                string sqlstr;
                if (!Common.Mtd.IntegratedDbMode)
                {
                    // The next order is the one in state 1 with the lowest SortID; when there is
                    // none the table is empty.
                    sqlstr = "select top 1 WorkOrderNo,SortID from t_MFG_WorkOrder where OrderState=1 order by SortID";
                }
                else
                {
                    sqlstr = string.Format("select top 1 WorkOrderNo,SortID from t_MFG_WorkOrder where OrderState=1 and BU_Code='{0}' and MachineID={1} order by SortID",Common.Mtd.BU_Code, Common.Mtd.MachineID);
                }
                return _db.ExecuteDataTable(sqlstr);
            }
            catch 
            {

                throw;
            }
        }

        /// <summary>
        /// 插单操作
        /// </summary>
        public void UpdateSortIDForChaDan(string wo1, string wo2, int sid2)
        {
            try
            {
                // Reads wo1's current SortID before anything changes, since wo2 receives it. An
                // order number that matches nothing leaves no SortID to parse.
                int sid1 = int.Parse(_db.ExecuteScalar("select SortID from t_MFG_WorkOrder where WorkOrderNo='" + SqlText(wo1) + "'").ToString());
                StringBuilder sb = new StringBuilder();
                List<string> lstr = new List<string>();
                // Swaps the two positions: e.g. wo1 at SortID 7 and sid2 of 3 put wo1 at 3, marked
                // IsJump=1, and wo2 at 7.
                sb.AppendFormat("update t_MFG_WorkOrder set SortID={0},IsJump=1,UpdateTime=getdate() where WorkOrderNo='{1}'", sid2, SqlText(wo1));
                lstr.Add(sb.ToString());
                sb.Clear();

                sb.AppendFormat("update t_MFG_WorkOrder set SortID={0},UpdateTime=getdate() where WorkOrderNo='{1}'", sid1, SqlText(wo2));
                lstr.Add(sb.ToString());
                sb.Clear();
                _db.ExecuteSqlTran(lstr);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 更改批次数
        /// </summary>
        /// <param name="WorkOrderNo"></param>
        /// <param name="BatchNum"></param>
        public void UpdateTargetBatchNum(string WorkOrderNo, string BatchNum) 
        {
            try
            {
                // BatchNum is parsed before the SQL is built, so text that is not a whole number
                // throws FormatException and no update runs.
                _db.ExecuteNonQuery("update t_MFG_WorkOrder set TargetBatchNum=" + int.Parse(BatchNum) + ",UpdateTime=getdate() where WorkOrderNo='" + SqlText(WorkOrderNo) + "'");
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取手动模式下料斗号
        /// </summary>
        /// <param name="ChannelType"></param>
        /// <param name="ChannelNo"></param>
        /// <returns></returns>
        public DataTable GetBucketNoForManualMode(int ChannelType, int ChannelNo)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // The left join keeps a channel without a bin; ISNULL then gives AreaNo -1 and
                // PlcBucketNo 0. A stored AreaNo of 1 comes back as 0.
                sb.AppendLine(" select ISNULL(AreaNo,0)-1 AreaNo,ISNULL(PlcBucketNo,0) PlcBucketNo from t_BAS_MachineChannels t1 left join t_BAS_Buckets t2 on t1.BucketID=t2.id ");
                // AppendFormat adds no line break, so the Corp filter below follows this text
                // directly behind its leading space.
                sb.AppendFormat(" where MachineID='{0}' and ChannelType={1} and ChannelNo={2}", Common.Mtd.MachineID, ChannelType, ChannelNo);
                if (Common.Mtd.IntegratedDbMode) sb.AppendLine(string.Format(" and t1.Corp='{0}'", Common.Mtd.BU_Code));
                return _db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 添加报警记录
        /// </summary>
        /// <param name="am"></param>
        public void AddAlarmMsg(AlarmModel am) 
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Each text field is escaped once here and reused by both inserts below.
                string alarmGroup = SqlText(Convert.ToString(am.AlarmGroup));
                string alarmCode = SqlText(Convert.ToString(am.AlarmCode));
                string alarmNote = SqlText(Convert.ToString(am.AlarmNote));
                string workOrderNo = SqlText(Convert.ToString(am.WorkOrderNo));
                if (!Common.Mtd.IntegratedDbMode)
                {
                    // The alarm code is written to both AlarmCode and AlarmMsg, and Batch goes in
                    // unquoted as a number.
                    sb.AppendFormat("insert into t_SYS_AlarmLog(AlarmGroup,AlarmCode,AlarmMsg,MachineID,AlarmTime,Notes,WorkOrderNo,Batch) values('{0}','{1}','{2}',{3},getdate(),'{4}','{5}',{6})"
                        , alarmGroup, alarmCode, alarmCode, Common.Mtd.MachineID, alarmNote, workOrderNo, am.Batch);
                    _db.ExecuteNonQuery(sb.ToString());
                    // With MESExist the alarm is also written to the MES database through a
                    // four-part name; the two inserts are separate calls with no transaction scope
                    // around them.
                    if (Common.Mtd.MESExist)
                    {
                        sb.Clear();
                        sb.AppendFormat("insert into MES.PY_SFIS.dbo.t_SYS_ZAlarmLog (AlarmGroup,AlarmCode,AlarmMsg,MachineID,AlarmTime,Notes) values('{0}','{1}','{2}',{3},getdate(),'{4}')"
                            , alarmGroup, alarmCode, alarmCode, Common.Mtd.MachineID, alarmNote);
                        _db.ExecuteNonQuery(sb.ToString());
                    }
                }
                else
                {
                    // Integrated mode writes only to the shared PMS table, tagging the row with
                    // the business unit as Corp.
                    sb.AppendFormat("insert into [PMS].[dbo].[t_SYS_ZAlarmLog](AlarmGroup,AlarmCode,AlarmMsg,MachineID,AlarmTime,Notes,WorkOrderNo,Batch,Corp) values('{0}','{1}','{2}',{3},getdate(),'{4}','{5}',{6},'{7}')"
                        , alarmGroup, alarmCode, alarmCode, Common.Mtd.MachineID, alarmNote, workOrderNo, am.Batch, Common.Mtd.BU_Code);
                    _db.ExecuteNonQuery(sb.ToString());
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 清空表并写入dataTable信息
        /// </summary>
        /// <param name="TableName"></param>
        /// <param name="dt"></param>
        public void SaveDataTableToDB(string TableName, DataTable dt)
        {
            try
            {
                // The emptying and the insert share one transaction, so a failed insert leaves
                // the table's old rows in place.
                using (TransactionScope scope = new TransactionScope())
                {
                    StringBuilder sb = new StringBuilder();
                    // TableName goes into the SQL as given; TRUNCATE removes every row and resets
                    // the table's identity seed.
                    sb.AppendFormat("truncate table {0}", TableName);
                    _db.ExecuteNonQuery(sb.ToString());
                    // The where 1=0 select returns no rows and only supplies the table's column
                    // layout used to save dt.
                    _db.SaveDataTableToDB(string.Format("select * from {0} where 1=0",TableName), dt);
                    // Without Complete the scope rolls back on dispose, so any exception above
                    // leaves the table as it was.
                    scope.Complete();
                }
            }
            catch
            {
                throw;
            }
        }

    }
}
