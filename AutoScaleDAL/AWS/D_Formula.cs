/*
 * Builds and runs SQL for recipe data: headers, material entries, mixing process steps, discharge
 * routing, constant-temperature parameters and recipe groups. Each method assembles statement text
 * with StringBuilder and passes it to the shared DB helper, either directly or as a list given to
 * ExecuteSqlTran or ExecuteSqlTran_1 so related writes go together. Flags on Common.Mtd shape many
 * statements: IntegratedDbMode adds Corp and machine filters, and UseHighMixerControl picks the
 * high-mixer routing procedure and limits step numbering to high-mixer rows. Entry writes keep
 * derived data current by re-running a routing procedure and adjusting MaterialTotalWeight.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using dbHelper;
using System.Text;
using AutoScale.Model;
using AutoScale.Model.AWS;

namespace AutoScale.DAL.AWS
{
    /// <summary>
    /// 数据层设置接口。
    /// </summary>
    public class D_Formula
    {
        /// <summary>
        /// Single DB helper that runs every statement built in this class; every method depends on
        /// it, so it must exist before any call.
        /// </summary>
        private dbHelper.DB _db;
        /// <summary>
        /// Word-bank helper used only by GetProcessConfig, to test for language columns and to
        /// resolve the language column name.
        /// </summary>
        private D_WordBank _wb;
        /// <summary>
        /// XML word-bank helper, built from the same arguments as the other two helpers.
        /// </summary>
        private D_WordBank_XML _wbx;
        public D_Formula()
        {
            // Default construction builds all three helpers with their parameterless constructors,
            // so they share whatever default connection those constructors choose.
            _db = new DB();
            _wb = new D_WordBank();
            _wbx = new D_WordBank_XML();
        }
        public D_Formula(string connStr, string dbIp)
        {
            // The same connection string and server address go to all three helpers, so recipe
            // queries and language lookups hit the same server.
            _db = new DB(connStr, dbIp);
            _wb = new D_WordBank(connStr, dbIp);
            _wbx = new D_WordBank_XML(connStr, dbIp);
        }

        /// <summary>
        /// 转义SQL字符串常量中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string SqlText(object value)
        {
            // Doubles each single quote so the value can sit inside a '...' SQL literal; for
            // example a'b becomes a''b. Convert.ToString turns null into an empty string, so a
            // null value becomes an empty literal rather than an error.
            return Convert.ToString(value).Replace("'", "''");
        }

        #region 基础配方接口

        /// <summary>
        /// 获取配方参数
        /// </summary>
        /// <returns></returns>
        public DataTable GetFormula(string formulaGroupNo = "")
        {
            try
            {
                StringBuilder sbIdbms = new StringBuilder();
                // In the standalone database every valid recipe row is returned; in integrated
                // mode the same columns are narrowed to the current Corp and MachineID so one
                // shared table serves several business units and machines.
                if (!Common.Mtd.IntegratedDbMode)
                {
                    sbIdbms.Append("select [GUID],FormulaCode,FormulaName,FormulaVersion,MaterialTotalWeight,MachineCode,ProcCode,CreateTime,UpdateTime,ReviewState,ReviewTime ");
                    // ISNULL turns missing P, I, D and rotating-speed limits into 0, so callers
                    // can read them as numbers without checking for DBNull.
                    sbIdbms.Append(" ,isnull([P],0) [P],isnull([I],0) [I],isnull([D],0) [D],isnull([MinRotatingSpeed],0) [MinRotatingSpeed],isnull([MaxRotatingSpeed],0) [MaxRotatingSpeed] ,FormulaGroupNo from t_MFG_Formula where ValidFlag=1");
                    // An empty or whitespace group number means no group filter, so every recipe
                    // is returned.
                    if (!string.IsNullOrWhiteSpace(formulaGroupNo))
                    {
                        sbIdbms.AppendLine($" and FormulaGroupNo = '{SqlText(formulaGroupNo)}' ");
                    }
                }
                else
                {
                    sbIdbms.AppendLine(" select [GUID],FormulaCode,FormulaName,FormulaVersion,MaterialTotalWeight,MachineCode,ProcCode,CreateTime,UpdateTime,ReviewState,ReviewTime");
                    sbIdbms.AppendLine(" ,isnull([P],0) [P],isnull([I],0) [I],isnull([D],0) [D],isnull([MinRotatingSpeed],0) [MinRotatingSpeed],isnull([MaxRotatingSpeed],0) [MaxRotatingSpeed] ,FormulaGroupNo from t_MFG_Formula where ValidFlag=1");
                    // Corp and MachineCode are taken from the global Common.Mtd settings rather
                    // than from a parameter, so the result depends on which machine is configured.
                    sbIdbms.AppendLine($" and Corp='{Common.Mtd.BU_Code}' and MachineCode={Common.Mtd.MachineID}");
                    if (!string.IsNullOrWhiteSpace(formulaGroupNo))
                    {
                        sbIdbms.AppendLine($" and FormulaGroupNo = '{SqlText(formulaGroupNo)}' ");
                    }
                }
                return _db.ExecuteDataTable(sbIdbms.ToString());
            }
            catch { throw; }
        }

        /// <summary>
        /// 获取可用配方列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetFormula2(string formulaGroupNo = "")
        {
            try
            {
                StringBuilder sbIdbms = new StringBuilder();
                // Same filtering as GetFormula, but only rows with ReviewState=1 are returned, so
                // recipes toggled back to 0 by VerifyFormula drop out of this list.
                if (!Common.Mtd.IntegratedDbMode) 
                {
                    sbIdbms.AppendLine("select [GUID],FormulaCode,FormulaName,FormulaVersion,MaterialTotalWeight,MachineCode,ProcCode,CreateTime,UpdateTime,FormulaGroupNo from t_MFG_Formula where ValidFlag=1 and ReviewState=1");
                    if (!string.IsNullOrWhiteSpace(formulaGroupNo)) sbIdbms.AppendLine($" and FormulaGroupNo = '{SqlText(formulaGroupNo)}' ");
                }
                else
                {
                    sbIdbms.AppendLine(" select [GUID],FormulaCode,FormulaName,FormulaVersion,MaterialTotalWeight,MachineCode,ProcCode,CreateTime,UpdateTime ,FormulaGroupNo from t_MFG_Formula");
                    sbIdbms.AppendLine(" where ValidFlag=1 and ReviewState=1");
                    sbIdbms.AppendLine($" and Corp='{Common.Mtd.BU_Code}' and MachineCode={Common.Mtd.MachineID} ");
                    if (!string.IsNullOrWhiteSpace(formulaGroupNo)) sbIdbms.AppendLine($" and FormulaGroupNo = '{SqlText(formulaGroupNo)}' ");
                }
                return _db.ExecuteDataTable(sbIdbms.ToString());
            }
            catch { throw; }
        }

        /// <summary>
        /// 检查配方是否合格
        /// </summary>
        /// <param name="fm"></param>
        /// <returns></returns>
        public int CheckFormulaProcess(FormulaModel fm)
        {
            try
            {
                // Returns 0 when the recipe passes, 1 when its last process step is not the
                // expected closing action, and 2 when an IN2 entry uses a scale whose type letter
                // is P; the step check runs first, so a recipe failing both reports 1.
                StringBuilder sbIdbms = new StringBuilder();
                //是否有停止
                sbIdbms.AppendLine(" select top 1 t2.ConfigSN from t_MFG_FormulaProcess t1 left join t_MFG_ProcessConfig t2 on t1.ActionID=t2.id");
                sbIdbms.AppendLine($" where MFormulaGUID='{fm.GUID}'");
                if (Common.Mtd.UseHighMixerControl) sbIdbms.AppendLine(" and t1.IsLowMixer = 0");
                sbIdbms.AppendLine(" order by SN desc");
                object obj = _db.ExecuteScalar(sbIdbms.ToString());
                // When the query returns null the step check is skipped and the scale check runs.
                if (obj != null)
                {
                    // The expected ConfigSN of the final step differs by mode: "10" without
                    // high-mixer control and "25" with it; any other value returns 1.
                    if (!Common.Mtd.UseHighMixerControl)
                    {
                        if (!(obj.ToString() == "10")) return 1;
                    }
                    else
                    {
                        if (!(obj.ToString() == "25")) return 1;
                    }
                }
                //秤类是否匹配
                sbIdbms.Clear();
                // Collects the distinct scale numbers used by entries under the recipe's IN2
                // process steps; the left join means entries are found through their ProcessID
                // link.
                sbIdbms.AppendFormat("select distinct t2.ScaleNo from t_MFG_FormulaProcess t1 left join t_MFG_FormulaEntry t2 on t1.id=t2.ProcessID where t1.MFormulaGUID='{0}' and ConfigCode='IN2'", fm.GUID);
                DataTable dtInGredItem = _db.ExecuteDataTable(sbIdbms.ToString());
                if (dtInGredItem.Rows.Count > 0)
                {
                    // The text form of ScaleType supplies one letter per scale, in order, and
                    // missing letters default to "P". Example: text "XP" gives ss = {"X","P","P"},
                    // so an IN2 entry on scale 1 passes while one on scale 2 or 3 returns 2.
                    string str = Common.Mtd.ScaleType.ToString();
                    string[] ss = { "P", "P", "P" };
                    if (str.Length > 0) ss[0] = str.Substring(0, 1);
                    if (str.Length > 1) ss[1] = str.Substring(1, 1);
                    if (str.Length > 2) ss[2] = str.Substring(2, 1);
                    foreach (DataRow dr in dtInGredItem.Rows)
                    {
                        // Scale numbers other than 1, 2 and 3 match no case and never fail the
                        // check.
                        switch (dr["ScaleNo"].ToString())
                        {
                            case "1":
                                if (ss[0] == "P") return 2;
                                break;
                            case "2":
                                if (ss[1] == "P") return 2;
                                break;
                            case "3":
                                if (ss[2] == "P") return 2;
                                break;
                        }
                    }
                }
                return 0;
            }
            catch { throw; }
        }

        /// <summary>
        /// 切换配方审查
        /// </summary>
        /// <param name="fm"></param>
        public void VerifyFormula(FormulaModel fm)
        {
            try
            {
                StringBuilder sbIdbms = new StringBuilder();
                // Toggles the review flag: 1 becomes 0 and any other value, including NULL,
                // becomes 1; ReviewTime is stamped with the database server's clock on every
                // toggle.
                sbIdbms.AppendFormat("update t_MFG_Formula set ReviewState=CASE ReviewState WHEN 1 THEN 0 ELSE 1 END,ReviewTime=getdate() where [GUID]='{0}'", fm.GUID);
                _db.ExecuteNonQuery(sbIdbms.ToString());
            }
            catch { throw; }
        }

        /// <summary>
        /// 蜡分类型切换，添加蜡ID到ActionID列
        /// </summary>
        /// <param name="ProcessID"></param>
        /// <param name="ConfigCode"></param>
        public void SwitchFeedType(string ProcessID, string ConfigCode)
        {
            try
            {
                StringBuilder sbIdbms = new StringBuilder();
                // UPDATE ... FROM joins the process row with the group-A config row carrying the
                // same ConfigCode, so ConfigCode and ActionID change together; if no such config
                // row exists, the join is empty and the row is left unchanged.
                sbIdbms.AppendFormat("update t_MFG_FormulaProcess set ConfigCode='{0}',ActionID=t1.id " +
                                     "from t_MFG_ProcessConfig t1 where t1.ConfigGroup='A' and t1.ConfigCode='{1}' and t_MFG_FormulaProcess.id={2}",
                                     ConfigCode, ConfigCode, ProcessID);
                _db.ExecuteNonQuery(sbIdbms.ToString());
            }
            catch { throw; }
        }

        /// <summary>
        /// 获取搅拌平台对应的SN
        /// </summary>
        /// <param name="PlatformID"></param>
        /// <returns></returns>
        public int GetPlatformConfigSN(int PlatformID)
        {
            try
            {
                // Returns the platform's ConfigSN as an int; Int32.Parse throws when the stored
                // value is not an integer.
                return Int32.Parse(_db.ExecuteScalar($"select ConfigSN from t_MFG_ProcessConfig where id={PlatformID}").ToString());
            }
            catch { throw; }
        }

        /// <summary>
        /// 判断配方代码是否已存在
        /// </summary>
        /// <param name="fm"></param>
        /// <returns></returns>
        public bool isFormulaExisting(FormulaModel fm)
        {
            try
            {
                // Without integrated mode the code must be unique across the whole table; in
                // integrated mode the same code may exist for another Corp or machine, so the
                // count is limited to the current ones.
                if (!Common.Mtd.IntegratedDbMode)
                {
                    return Int32.Parse(_db.ExecuteScalar("select COUNT(FormulaCode) from t_MFG_Formula where FormulaCode='" + SqlText(fm.FormulaCode) + "'").ToString()) > 0;
                }
                else
                {
                    StringBuilder sbIdbms = new StringBuilder();
                    sbIdbms.AppendLine($"select COUNT(FormulaCode) from t_MFG_Formula where FormulaCode='{SqlText(fm.FormulaCode)}'");
                    sbIdbms.AppendLine($" and Corp='{Common.Mtd.BU_Code}' and  MachineCode={Common.Mtd.MachineID}");
                    return Int32.Parse(_db.ExecuteScalar(sbIdbms.ToString()).ToString()) > 0;
                }
            }
            catch { throw; }
        }

        /// <summary>
        /// 添加配方代码表记录
        /// </summary>
        /// <param name="fm"></param>
        public void AddFormula(FormulaModel fm)
        {
            try
            {
                List<string> l = new List<string>();
                StringBuilder sbIdbms = new StringBuilder();
                if (!Common.Mtd.IntegratedDbMode)
                {
                    // ProductNo is filled with FormulaCode, and the GUID is a new 32-digit hex
                    // string without hyphens ("N" format), the same form used by CopyFormula and
                    // AddFormulaByImport.
                    sbIdbms.AppendFormat("INSERT INTO t_MFG_Formula([GUID],ProductNo,FormulaCode,FormulaName,FormulaVersion,MachineCode,ProcCode,FormulaGroupNo) " +
                                        "VALUES('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}')", Guid.NewGuid().ToString("N"), SqlText(fm.FormulaCode), SqlText(fm.FormulaCode),
                                        SqlText(fm.FormulaName), SqlText(fm.FormulaVersion), SqlText(fm.MachineCode), SqlText(fm.ProcCode), SqlText(fm.FormulaGroupNo));
                    l.Add(sbIdbms.ToString());
                }
                else
                {
                    // The integrated-mode insert also records Corp, so the row is visible to the
                    // Corp-filtered reads in GetFormula and isFormulaExisting.
                    sbIdbms.AppendFormat("INSERT INTO t_MFG_Formula([GUID],ProductNo,FormulaCode,FormulaName,FormulaVersion,MachineCode,ProcCode,Corp,FormulaGroupNo) " +
                                         "VALUES('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}')", Guid.NewGuid().ToString("N"), SqlText(fm.FormulaCode), SqlText(fm.FormulaCode),
                                         SqlText(fm.FormulaName), SqlText(fm.FormulaVersion), SqlText(fm.MachineCode), SqlText(fm.ProcCode), Common.Mtd.BU_Code, SqlText(fm.FormulaGroupNo));
                    l.Add(sbIdbms.ToString());
                }
                sbIdbms.Clear();
                // Even a single statement goes through ExecuteSqlTran, the same call the
                // multi-statement writes use.
                _db.ExecuteSqlTran(l);
            }
            catch { throw; }
        }

        /// <summary>
        /// 检查配方是否可以删除
        /// </summary>
        /// <param name="fm"></param>
        /// <returns></returns>
        public bool CanBeDeleteFormula(FormulaModel fm)
        {
            try
            {
                // Returns true only when no work order refers to the recipe's GUID, i.e. a count
                // of 0.
                return Int32.Parse(_db.ExecuteScalar("select COUNT(id) from t_MFG_WorkOrder where FormulaGUID='" + fm.GUID + "'").ToString()) <= 0;
            }
            catch { throw; }
        }

        /// <summary>
        /// 删除配方代码表记录
        /// </summary>
        /// <param name="fm"></param>
        public void DeleteFormula(FormulaModel fm)
        {
            try
            {
                List<string> l = new List<string>();
                StringBuilder sbIdbms = new StringBuilder();
                // Child tables (routing, entries, process steps) are removed before the header
                // row, and all statements are handed to ExecuteSqlTran as one list.
                sbIdbms.AppendFormat("DELETE FROM t_MFG_FormulaBlowdownRouting WHERE MFormulaGUID='{0}'", fm.GUID);
                l.Add(sbIdbms.ToString());
                sbIdbms.Clear();
                sbIdbms.AppendFormat("DELETE FROM t_MFG_FormulaEntry WHERE MFormulaGUID='{0}'", fm.GUID);
                l.Add(sbIdbms.ToString());
                sbIdbms.Clear();
                sbIdbms.AppendFormat("DELETE FROM t_MFG_FormulaProcess WHERE MFormulaGUID='{0}'", fm.GUID);
                l.Add(sbIdbms.ToString());
                sbIdbms.Clear();
                sbIdbms.AppendFormat("DELETE FROM t_MFG_Formula WHERE [GUID]='{0}'", fm.GUID);
                l.Add(sbIdbms.ToString());
                sbIdbms.Clear();
                // When AllowDeleteFormula is "2", the recipe's work orders and their records are
                // removed too, even if CanBeDeleteFormula would have returned false.
                if (Common.Mtd.AllowDeleteFormula == "2")
                {
                    // Each of these deletes finds its rows through a subquery on t_MFG_WorkOrder,
                    // so they must stay before the final t_MFG_WorkOrder delete; once the work
                    // orders are gone the subqueries would find nothing and the records would
                    // remain.
                    sbIdbms.AppendFormat("delete from t_MFG_WeighingRecord where WorkOrderNo in (select WorkOrderNo from t_MFG_WorkOrder where FormulaGUID='{0}')", fm.GUID);
                    l.Add(sbIdbms.ToString());
                    sbIdbms.Clear();
                    sbIdbms.AppendFormat("delete from t_MFG_WeighingRecordBarcode where WorkOrderNo in (select WorkOrderNo from t_MFG_WorkOrder where FormulaGUID='{0}')", fm.GUID);
                    l.Add(sbIdbms.ToString());
                    sbIdbms.Clear();
                    sbIdbms.AppendFormat("delete from t_MFG_WorkOrderCompletionBarcode where WorkOrderNo in (select WorkOrderNo from t_MFG_WorkOrder where FormulaGUID='{0}')", fm.GUID);
                    l.Add(sbIdbms.ToString());
                    sbIdbms.Clear();
                    sbIdbms.AppendFormat("delete from t_MFG_ProcessDataCollection where WorkOrderNo in (select WorkOrderNo from t_MFG_WorkOrder where FormulaGUID='{0}')", fm.GUID);
                    l.Add(sbIdbms.ToString());
                    sbIdbms.Clear();
                    sbIdbms.AppendFormat("delete from t_MFG_ProcessTypeRecord where WorkOrderNo in (select WorkOrderNo from t_MFG_WorkOrder where FormulaGUID='{0}')", fm.GUID);
                    l.Add(sbIdbms.ToString());
                    sbIdbms.Clear();
                    sbIdbms.AppendFormat("delete from t_MFG_WeighingRecheckRecord where WorkOrderNo in (select WorkOrderNo from t_MFG_WorkOrder where FormulaGUID='{0}')", fm.GUID);
                    l.Add(sbIdbms.ToString());
                    sbIdbms.Clear();
                    sbIdbms.AppendFormat("delete from t_MFG_WorkOrderFormula where WorkOrderNo in (select WorkOrderNo from t_MFG_WorkOrder where FormulaGUID='{0}')", fm.GUID);
                    l.Add(sbIdbms.ToString());
                    sbIdbms.Clear();
                    sbIdbms.AppendFormat("delete from t_MFG_WorkOrderBlowdownRouting where WorkOrderNo in (select WorkOrderNo from t_MFG_WorkOrder where FormulaGUID='{0}')", fm.GUID);
                    l.Add(sbIdbms.ToString());
                    sbIdbms.Clear();
                    sbIdbms.AppendFormat("delete from t_MFG_WorkOrderProcess where WorkOrderNo in (select WorkOrderNo from t_MFG_WorkOrder where FormulaGUID='{0}')", fm.GUID);
                    l.Add(sbIdbms.ToString());
                    sbIdbms.Clear();
                    // The work-order rows themselves go last, after every table that is looked up
                    // through them.
                    sbIdbms.AppendFormat("delete from t_MFG_WorkOrder where FormulaGUID='{0}'", fm.GUID);
                    l.Add(sbIdbms.ToString());
                    sbIdbms.Clear();
                }
                _db.ExecuteSqlTran(l);
            }
            catch { throw; }
        }

        /// <summary>
        /// 删除配方代码表记录
        /// </summary>
        /// <param name="fm"></param>
        public void DeleteFormulaOld(FormulaModel fm)
        {
            try
            {
                // Removes the recipe's routing, entries, process steps and header in that order;
                // work orders and their records are not touched.
                List<string> l = new List<string>();
                StringBuilder sbIdbms = new StringBuilder();
                sbIdbms.AppendFormat("DELETE FROM t_MFG_FormulaBlowdownRouting WHERE MFormulaGUID='{0}'", fm.GUID);
                l.Add(sbIdbms.ToString());
                sbIdbms.Clear();
                sbIdbms.AppendFormat("DELETE FROM t_MFG_FormulaEntry WHERE MFormulaGUID='{0}'", fm.GUID);
                l.Add(sbIdbms.ToString());
                sbIdbms.Clear();
                sbIdbms.AppendFormat("DELETE FROM t_MFG_FormulaProcess WHERE MFormulaGUID='{0}'", fm.GUID);
                l.Add(sbIdbms.ToString());
                sbIdbms.Clear();
                sbIdbms.AppendFormat("DELETE FROM t_MFG_Formula WHERE [GUID]='{0}'", fm.GUID);
                l.Add(sbIdbms.ToString());
                sbIdbms.Clear();
                _db.ExecuteSqlTran(l);
            }
            catch { throw; }
        }

        #endregion

        #region 配料参数表接口

        /// <summary>
        /// 获取配方参数
        /// </summary>
        /// <returns></returns>
        public DataTable GetFormulaEntryParam(FormulaEntryModel fepm)
        {
            try
            {
                // Lists the entries of one recipe with their part names; StepNo is cast to
                // varchar, so callers read it as text.
                StringBuilder sbIdbms = new StringBuilder();
                string strDbName = Common.Mtd.IntegratedDbMode ? string.Empty : "Tanks.";
                sbIdbms.AppendLine(" select t1.id,MFormulaGUID,MaterialNo,PartName,ScaleNo,MaterialWeight,CAST(StepNo as varchar) StepNo,Speed1,DropDiff,Tolerance,Inch,WeighingSequenceNo,t1.UpdateTime,t1.CreateTime");
                // Only placeholder {1}, the recipe GUID, appears in the format text, so strDbName
                // has no effect on the query.
                sbIdbms.AppendFormat(" from t_MFG_FormulaEntry t1 left join t_BAS_Parts t2 on t1.MaterialNo=t2.PartNo where MFormulaGUID='{1}'", strDbName, fepm.MFormulaGUID);
                return _db.ExecuteDataTable(sbIdbms.ToString());
            }
            catch { throw; }
        }

        /// <summary>
        /// 获取配方参数
        /// </summary>
        /// <returns></returns>
        public DataTable GetFormulaEntryParam(string FormulaCode)
        {
            try
            {
                StringBuilder sbIdbms = new StringBuilder();
                // Looks up a recipe's entries by its code rather than its GUID;
                // UpdateFormulaByImport uses this result as the stored side of its comparison.
                if (!Common.Mtd.IntegratedDbMode)
                {
                    // MaterialWeight and StepNo are cast to varchar so that the import comparisons
                    // can read them with Field<string> and compare them as text with the imported
                    // values.
                    sbIdbms.Append(" select t1.id,t1.MFormulaGUID,t1.MaterialNo,PartName,t1.ScaleNo,CAST(t1.MaterialWeight as varchar) MaterialWeight,CAST(t1.StepNo as varchar) StepNo,t1.Speed1,t1.DropDiff,t1.Tolerance,Inch,t1.WeighingSequenceNo, ");
                    sbIdbms.Append(" t1.UpdateTime,t1.CreateTime from t_MFG_FormulaEntry t1 ");
                    sbIdbms.Append(" left join t_BAS_Parts t2 on t1.MaterialNo=t2.PartNo ");
                    sbIdbms.Append(" left join [t_MFG_Formula] t3 on t3.GUID=t1.MFormulaGUID ");
                    sbIdbms.AppendFormat("where t3.[FormulaCode]='{0}'", SqlText(FormulaCode));
                }
                else
                {
                    sbIdbms.Append(" select t1.id,t1.MFormulaGUID,t1.MaterialNo,PartName,t1.ScaleNo,CAST(t1.MaterialWeight as varchar) MaterialWeight,CAST(t1.StepNo as varchar) StepNo,t1.Speed1,t1.DropDiff,t1.Tolerance,Inch,t1.WeighingSequenceNo, ");
                    sbIdbms.Append(" t1.UpdateTime,t1.CreateTime from t_MFG_FormulaEntry t1 ");
                    // In integrated mode part names come from t_BAS_Parts in the LineInventory
                    // database, and the recipe is further limited to the current Corp and machine.
                    sbIdbms.Append(" left join LineInventory.dbo.t_BAS_Parts t2 on t1.MaterialNo=t2.PartNo ");
                    sbIdbms.Append(" left join [t_MFG_Formula] t3 on t3.GUID=t1.MFormulaGUID ");
                    sbIdbms.AppendFormat("where t3.[FormulaCode]='{0}' ", SqlText(FormulaCode));
                    sbIdbms.AppendLine($" and t3.Corp='{Common.Mtd.BU_Code}'  and t3.MachineCode={Common.Mtd.MachineID}");
                }
                return _db.ExecuteDataTable(sbIdbms.ToString());
            }
            catch { throw; }
        }

        /// <summary>
        /// 获取秤类型
        /// </summary>
        /// <param name="pn"></param>
        /// <returns></returns>
        public DataTable GetScaleType(string pn)
        {
            try
            {
                StringBuilder sbIdbms = new StringBuilder();
                string strDbName = Common.Mtd.IntegratedDbMode ? string.Empty : "Tanks.";
                // Returns the distinct channel types of the buckets holding the material on the
                // current machine.
                sbIdbms.AppendLine(" select distinct ChannelType from  t_BAS_Buckets t1 ");
                sbIdbms.AppendLine(" left join  t_BAS_MachineChannels t2 on t1.id=t2.BucketID");
                sbIdbms.AppendFormat(" where MaterialNo='{0}' and MachineID={1}", SqlText(pn), Common.Mtd.MachineID);
                if (Common.Mtd.IntegratedDbMode) sbIdbms.AppendLine($" and t2.Corp='{Common.Mtd.BU_Code}'");
                DataTable dt = _db.ExecuteDataTable(sbIdbms.ToString());
                // When no channel is found, a one-row table with ChannelType 0 is returned, so
                // callers always get at least one row.
                if (!(dt.Rows.Count > 0))
                {
                    dt = _db.ExecuteDataTable("select 0 ChannelType");
                }
                return dt;
            }
            catch { throw; }
        }

        /// <summary>
        /// 判断配方配料是否已存在
        /// </summary>
        /// <param name="fem"></param>
        /// <returns></returns>
        public bool IsExistFormulaEntry(FormulaEntryModel fem)
        {
            try
            {
                // True when an active entry (ValidFlag=1) already exists with the same recipe,
                // step, scale and material.
                return Int32.Parse(_db.ExecuteScalar(string.Format("select COUNT(id) from t_MFG_FormulaEntry where " +
                    "MFormulaGUID='{0}' and StepNo={1} and ScaleNo={2} and MaterialNo='{3}' and ValidFlag=1",
                    fem.MFormulaGUID, fem.StepNo, fem.ScaleNo, SqlText(fem.MaterialNo))).ToString()) > 0;
            }
            catch { throw; }
        }

        /// <summary>
        /// 添加配方配料表
        /// </summary>
        /// <param name="fem"></param>
        public void AddFormulaEntry(FormulaEntryModel fem)
        {
            try
            {
                // Adds one entry and, in the same list passed to ExecuteSqlTran, fills its machine
                // parameters, rebuilds the discharge routing and adds its weight to the recipe
                // total.
                StringBuilder sbIdbms = new StringBuilder();
                string strSeq = string.Empty;
                string strDbName = Common.Mtd.IntegratedDbMode ? string.Empty : "Tanks.";
                // Only scale-weighed entries (ScaleNo > 0) look up a channel number: the enabled
                // channel on this machine whose type equals ScaleNo and whose bucket holds the
                // material. With ScaleNo 0, or no match, strSeq stays empty.
                if (fem.ScaleNo > 0)
                {
                    sbIdbms.AppendLine("select t2.ChannelNo from t_BAS_Buckets t1 left join t_BAS_MachineChannels t2 on t1.id=t2.BucketID and t2.IsEnabled=1 ");
                    sbIdbms.AppendFormat(" where t2.MachineID={0} and t2.ChannelType={1} and t1.MaterialNo='{2}'", Common.Mtd.MachineID, fem.ScaleNo, SqlText(fem.MaterialNo));
                    if (Common.Mtd.IntegratedDbMode) sbIdbms.AppendLine($" and t2.Corp='{Common.Mtd.BU_Code}'");
                    object obj = _db.ExecuteScalar(sbIdbms.ToString());
                    if (obj != null) strSeq = obj.ToString();
                    sbIdbms.Clear();
                }
                List<string> l = new List<string>();
                sbIdbms.AppendFormat("insert into t_MFG_FormulaEntry(MFormulaGUID,ScaleNo,MaterialNo,MaterialWeight,StepNo) values('{0}',{1},'{2}',{3},{4})",
                    fem.MFormulaGUID, fem.ScaleNo, SqlText(fem.MaterialNo), fem.MaterialWeight, fem.StepNo);
                l.Add(sbIdbms.ToString());
                sbIdbms.Clear();
                if (!Common.Mtd.IntegratedDbMode)
                {
                    // Machine parameters are matched by text key: the entry's ScaleNo plus
                    // "-channel" when a channel was found. Example: ScaleNo 2 with channel 5 looks
                    // up '2-5'; ScaleNo 2 without a channel looks up '2'.
                    sbIdbms.AppendLine(" update t_MFG_FormulaEntry set Speed1=t1.Speed1,Speed2=t1.Speed2,DropDiff=t1.DropDiff,Tolerance=t1.Tolerance,Inch=t1.Inch");
                    // Only rows whose Speed1 is still null are filled, so entries that already
                    // have parameters keep them; every such entry of the recipe whose key matches
                    // with this same suffix is updated, not just the new one.
                    sbIdbms.AppendLine(string.Format(" from t_BAS_MachineParameter t1 where t1.ScaleNo=CAST(t_MFG_FormulaEntry.ScaleNo as varchar)+'{1}' and MFormulaGUID='{0}' and t_MFG_FormulaEntry.Speed1 is null",
                        fem.MFormulaGUID, string.IsNullOrEmpty(strSeq) ? strSeq : string.Format("-{0}", strSeq)));
                }
                else
                {
                    sbIdbms.AppendLine(" update t_MFG_FormulaEntry set Speed1=t1.Speed1,Speed2=t1.Speed2,DropDiff=t1.DropDiff,Tolerance=t1.Tolerance,Inch=t1.Inch");
                    sbIdbms.AppendLine(string.Format(" from t_BAS_MachineParameter t1 where  t1.ScaleNo=CAST(t_MFG_FormulaEntry.ScaleNo as varchar)+'{1}' and MFormulaGUID='{0}' and t_MFG_FormulaEntry.Speed1 is null",
                        fem.MFormulaGUID, string.IsNullOrEmpty(strSeq) ? strSeq : string.Format("-{0}", strSeq)));
                    // In integrated mode the parameter row must also belong to the current Corp
                    // and machine.
                    sbIdbms.AppendLine($" and t1.Corp='{Common.Mtd.BU_Code}' and t1.MachineID={Common.Mtd.MachineID} ");
                }
                l.Add(sbIdbms.ToString());
                // The routing procedure is chosen by UseHighMixerControl, and it runs after the
                // insert so the new entry is part of the rebuilt routing.
                if (!Common.Mtd.UseHighMixerControl)
                {
                    sbIdbms.Clear();
                    sbIdbms.AppendFormat("exec p_CreateFormulaBlowdownRouting '{0}'", fem.MFormulaGUID);
                    l.Add(sbIdbms.ToString());
                }
                else
                {
                    sbIdbms.Clear();
                    sbIdbms.AppendFormat("exec p_CreateHighFormulaBlowdownRouting '{0}'", fem.MFormulaGUID);
                    l.Add(sbIdbms.ToString());
                }
                sbIdbms.Clear();
                // The total is adjusted incrementally, with ISNULL treating a missing total as 0;
                // for example a total of 100 and a new entry of 25 gives 125.
                sbIdbms.AppendFormat("update t_MFG_Formula set MaterialTotalWeight=ISNULL(MaterialTotalWeight,0)+{0} where [GUID]='{1}'",
                    fem.MaterialWeight, fem.MFormulaGUID);
                l.Add(sbIdbms.ToString());
                sbIdbms.Clear();
                _db.ExecuteSqlTran(l);
            }
            catch { throw; }
        }

        /// <summary>
        /// 删除配方配料表
        /// </summary>
        /// <param name="fem"></param>
        public void DelFormulaEntry(FormulaEntryModel fem)
        {
            try
            {
                // Reads the stored row first because scale class and step decide the renumbering.
                // A missing row gives scaleNo -1 (treated as a scale class) and an empty GUID.
                DataTable dt = _db.ExecuteDataTable("select MFormulaGUID,ScaleNo,StepNo from t_MFG_FormulaEntry where id=" + fem.id);
                int scaleNo = dt.Rows.Count > 0 ? int.Parse(dt.Rows[0]["ScaleNo"].ToString()) : -1;
                int stepNo = dt.Rows.Count > 0 ? int.Parse(dt.Rows[0]["StepNo"].ToString()) : 0;
                string strGUID = dt.Rows.Count > 0 ? dt.Rows[0]["MFormulaGUID"].ToString() : "";
                // Entries are numbered in two separate step sequences: manual entries (ScaleNo=0)
                // and scale entries (ScaleNo>0). strDT selects the sequence the deleted entry
                // belongs to.
                string strDT = scaleNo == 0 ? "ScaleNo=0" : "ScaleNo>0";
                // Counts the entries sharing the deleted entry's step in its sequence; 1 means the
                // step becomes empty once this row is deleted.
                int stepEntryCount = int.Parse(_db.ExecuteScalar("select count(id) from t_MFG_FormulaEntry where MFormulaGUID='" + strGUID + "' and " + strDT +
                    " and StepNo=" + stepNo).ToString());
                List<string> l = new List<string>();
                StringBuilder sbIdbms = new StringBuilder();
                sbIdbms.AppendFormat("DELETE FROM t_MFG_FormulaEntry WHERE id={0}", fem.id);
                l.Add(sbIdbms.ToString());
                sbIdbms.Clear();
                // When the step empties, later steps close the gap. Example: scale entries at
                // steps 1, 2, 3 with a single entry at step 2; step-3 entries and the IN1 process
                // step 3 both become step 2.
                if (stepEntryCount == 1)
                {
                    // Manual entries pair with IN0 process steps and scale entries with IN1, so
                    // the matching process steps are renumbered alongside the entries.
                    string strIn = scaleNo == 0 ? "IN0" : "IN1";
                    sbIdbms.AppendFormat("update t_MFG_FormulaEntry set StepNo=StepNo-1 where MFormulaGUID='{0}' and {1} and StepNo>{2}", strGUID, strDT, stepNo);
                    l.Add(sbIdbms.ToString());
                    sbIdbms.Clear();
                    sbIdbms.AppendFormat("update t_MFG_FormulaProcess set StepNo=StepNo-1 where MFormulaGUID='{0}' and ConfigCode='{1}' and StepNo>{2}", strGUID, strIn, stepNo);
                    l.Add(sbIdbms.ToString());
                    sbIdbms.Clear();
                    if (scaleNo == 0)
                    {
                        // After renumbering, ProcessID is re-linked for the shifted entries
                        // (StepNo >= the deleted step) by matching step numbers with the
                        // renumbered process rows.
                        sbIdbms.AppendFormat("update t_MFG_FormulaEntry set ProcessID=t1.id from (select id,StepNo from t_MFG_FormulaProcess where MFormulaGUID='{0}' and ConfigCode='IN0') t1 " +
                            "where MFormulaGUID='{1}' and ScaleNo=0 and t_MFG_FormulaEntry.StepNo>={2} and t_MFG_FormulaEntry.StepNo=t1.StepNo", strGUID, strGUID, stepNo);
                    }
                    else
                    {
                        sbIdbms.AppendFormat("update t_MFG_FormulaEntry set ProcessID=t1.id from (select id,StepNo from t_MFG_FormulaProcess where MFormulaGUID='{0}' and ConfigCode='IN1') t1 " +
                            "where MFormulaGUID='{1}' and ScaleNo>0 and t_MFG_FormulaEntry.StepNo>={2} and t_MFG_FormulaEntry.StepNo=t1.StepNo", strGUID, strGUID, stepNo);
                    }
                    l.Add(sbIdbms.ToString());
                    sbIdbms.Clear();
                }
                // The routing rebuild and total-weight change use fem.MFormulaGUID and
                // fem.MaterialWeight from the caller, not the values read from the database, so
                // the caller must fill both.
                sbIdbms.AppendFormat(Common.Mtd.UseHighMixerControl ? "exec p_CreateHighFormulaBlowdownRouting '{0}'" : "exec p_CreateFormulaBlowdownRouting '{0}'", fem.MFormulaGUID);
                l.Add(sbIdbms.ToString());
                sbIdbms.Clear();
                // Subtracts the deleted weight from the stored total; a total of 125 minus an
                // entry of 25 gives 100.
                sbIdbms.AppendFormat("update t_MFG_Formula set MaterialTotalWeight=ISNULL(MaterialTotalWeight,0)-{0} where [GUID]='{1}'",
                    fem.MaterialWeight, fem.MFormulaGUID);
                l.Add(sbIdbms.ToString());
                sbIdbms.Clear();
                _db.ExecuteSqlTran(l);
            }
            catch { throw; }
        }

        /// <summary>
        /// 保存配方配料表修改,dgv参数
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="dgv"></param>
        /// <param name="strGuid"></param>
        public void SaveFormulaEntry(DataTable dt, DataGridView dgv, string strGuid)
        {
            try
            {
                // The "where 1=0" query returns no rows, only the column layout, which SaveDgvChg
                // uses to write the grid's changes in dt back to t_MFG_FormulaEntry.
                _db.SaveDgvChg("select id,MFormulaGUID,MaterialNo,ScaleNo,MaterialWeight,StepNo,Speed1,DropDiff,Tolerance,Inch,WeighingSequenceNo,UpdateTime,CreateTime from t_MFG_FormulaEntry where 1=0",
                    dt, dgv);
                List<string> l = new List<string>();
                StringBuilder sbIdbms = new StringBuilder();
                // The total is recomputed from scratch as the SUM of the recipe's entries rather
                // than adjusted, so grid edits to weights are reflected; with no entries left, SUM
                // yields NULL and the total becomes NULL.
                sbIdbms.AppendFormat("update t_MFG_Formula set MaterialTotalWeight=wt from (select SUM(MaterialWeight) wt from t_MFG_FormulaEntry where MFormulaGUID='{0}') t where [GUID]='{1}'", strGuid, strGuid);
                l.Add(sbIdbms.ToString());
                sbIdbms.Clear();
                _db.ExecuteSqlTran(l);
            }
            catch { throw; }
        }

        #endregion

        #region 放料顺序表接口

        /// <summary>
        /// 获取放料路径配置
        /// </summary>
        /// <param name="strGuid"></param>
        /// <returns></returns>
        public DataTable GetBlowdownRouting(string strGuid)
        {
            try
            {
                // Rows are ordered by step and then scale, the order in which discharge steps are
                // listed for the recipe.
                return _db.ExecuteDataTable("select id,StepNo,ScaleNo,Interval from t_MFG_FormulaBlowdownRouting where MFormulaGUID='" + strGuid + "' order by StepNo,ScaleNo");
            }
            catch { throw; }
        }

        /// <summary>
        /// 保存放料路径配置
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="dgv"></param>
        public void SaveBlowdownRouting(DataTable dt, DataGridView dgv)
        {
            try
            {
                // As with SaveFormulaEntry, the empty schema query only supplies the columns
                // SaveDgvChg maps the grid changes onto.
                _db.SaveDgvChg("select id,StepNo,ScaleNo,Interval from t_MFG_FormulaBlowdownRouting where 1=0", dt, dgv);
            }
            catch { throw; }
        }

        #endregion

        #region 配方配料表复制

        /// <summary>
        /// 配方配料表复制
        /// </summary>
        /// <param name="fm"></param>
        public void CopyFormula(FormulaModel fm)
        {
            try
            {
                // The copy's header fields come from fm, while the detail rows are read using
                // fm.GUID, so fm must carry the source GUID together with the header values wanted
                // for the new recipe.
                string strGuid = Guid.NewGuid().ToString("N");
                List<string> l = new List<string>();
                StringBuilder sbIdbms = new StringBuilder();
                if (!Common.Mtd.IntegratedDbMode)
                {
                    sbIdbms.AppendLine(" INSERT INTO t_MFG_Formula([GUID],ProductNo,FormulaCode,FormulaName,FormulaVersion,FormulaGroupNo,MachineCode)");
                    sbIdbms.AppendFormat(" VALUES('{0}','{1}','{2}','{3}','{4}','{5}','{6}')",
                        strGuid, SqlText(fm.FormulaCode), SqlText(fm.FormulaCode), SqlText(fm.FormulaName), SqlText(fm.FormulaVersion), SqlText(fm.FormulaGroupNo),SqlText(fm.MachineCode));
                }
                else
                {
                    sbIdbms.AppendLine(" INSERT INTO t_MFG_Formula([GUID],ProductNo,FormulaCode,FormulaName,FormulaVersion,FormulaGroupNo,MachineCode,Corp) ");
                    sbIdbms.AppendFormat(" VALUES('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}')",
                        strGuid, SqlText(fm.FormulaCode), SqlText(fm.FormulaCode), SqlText(fm.FormulaName), SqlText(fm.FormulaVersion), SqlText(fm.FormulaGroupNo), SqlText(fm.MachineCode), Common.Mtd.BU_Code);

                }
                l.Add(sbIdbms.ToString());
                sbIdbms.Clear();
                // The total weight is copied from the source header through a subquery, since the
                // new header was inserted without it.
                sbIdbms.AppendFormat("update t_MFG_Formula set MaterialTotalWeight=mtwt from (select MaterialTotalWeight mtwt from t_MFG_Formula where [GUID]='{0}') tb where [GUID]='{1}'", fm.GUID, strGuid);
                l.Add(sbIdbms.ToString());
                sbIdbms.Clear();
                // Entries are copied with their machine parameters, so the copy does not depend on
                // the Speed1-is-null fill used by AddFormulaEntry.
                sbIdbms.AppendLine(" insert into t_MFG_FormulaEntry(MFormulaGUID,FormulaType,ScaleNo,MaterialNo,MaterialWeight,StepNo,Speed1,Speed2,DropDiff,Tolerance,Inch,WeighingSequenceNo) ");
                sbIdbms.AppendFormat(" select '{0}',FormulaType,ScaleNo,MaterialNo,MaterialWeight,StepNo,Speed1,Speed2,DropDiff,Tolerance,Inch,WeighingSequenceNo from t_MFG_FormulaEntry where MFormulaGUID='{1}'",
                    strGuid, fm.GUID);
                l.Add(sbIdbms.ToString());
                sbIdbms.Clear();
                // Process steps keep their SN, StepNo and IsLowMixer values, so numbering and the
                // high/low mixer split match the source.
                sbIdbms.AppendLine(" insert into t_MFG_FormulaProcess(MFormulaGUID,SN,StepNo,ConfigCode,ActionID,MixingTime,MixingTemp,RotateSpeed,Pressure,PlatformID,ClosingConditionID,TurningTimes,RisingTime,FallingTime,[HighLowSpeedID],[IsLowMixer]) ");
                sbIdbms.AppendFormat(" select '{0}',SN,StepNo,ConfigCode,ActionID,MixingTime,MixingTemp,RotateSpeed,Pressure,PlatformID,ClosingConditionID,TurningTimes,RisingTime,FallingTime,[HighLowSpeedID],[IsLowMixer] from t_MFG_FormulaProcess where MFormulaGUID='{1}'",
                    strGuid, fm.GUID);
                l.Add(sbIdbms.ToString());
                sbIdbms.Clear();
                sbIdbms.AppendLine(" insert into t_MFG_FormulaBlowdownRouting(MFormulaGUID,StepNo,ScaleNo,Interval) ");
                sbIdbms.AppendFormat(" select '{0}',StepNo,ScaleNo,Interval from t_MFG_FormulaBlowdownRouting where MFormulaGUID='{1}'",
                    strGuid, fm.GUID);
                l.Add(sbIdbms.ToString());
                // The routing rows were copied just above, and the matching routing procedure then
                // runs on the new GUID.
                if (!Common.Mtd.UseHighMixerControl)
                {
                    sbIdbms.Clear();
                    sbIdbms.AppendLine($"exec p_CreateFormulaBlowdownRouting '{strGuid}'");
                    l.Add(sbIdbms.ToString());
                    sbIdbms.Clear();
                }
                else
                {
                    sbIdbms.Clear();
                    sbIdbms.AppendFormat("exec p_CreateHighFormulaBlowdownRouting '{0}'", strGuid);
                    l.Add(sbIdbms.ToString());
                }
                _db.ExecuteSqlTran(l);
            }
            catch { throw; }
        }

        #endregion

        #region 导入表格

        /// <summary>
        /// 导入添加
        /// </summary>
        /// <param name="fm"></param>
        public bool AddFormulaByImport(FormulaModel fm)
        {
            try
            {
                StringBuilder sbIdbms = new StringBuilder();
                ArrayList par = new ArrayList();
                // A new GUID is assigned to fm itself, so AddFormulaEntryByImport and the final
                // update see it through fm.GUID.
                fm.GUID = Guid.NewGuid().ToString("N");
                if (!Common.Mtd.IntegratedDbMode)
                {
                    sbIdbms.AppendLine(" INSERT INTO t_MFG_Formula([GUID],ProductNo,FormulaCode,FormulaName,FormulaVersion,MachineCode)");
                    // MachineCode is taken from the configured MachineID rather than from fm.
                    sbIdbms.AppendLine(string.Format(" VALUES('{0}','{1}','{2}','{3}','{4}','{5}')",
                        fm.GUID, SqlText(fm.FormulaCode), SqlText(fm.FormulaCode), SqlText(fm.FormulaName), SqlText(fm.FormulaVersion), Common.Mtd.MachineID));
                    par.Add(sbIdbms.ToString());
                }
                else
                {
                    sbIdbms.AppendLine(" INSERT INTO t_MFG_Formula([GUID],ProductNo,FormulaCode,FormulaName,FormulaVersion,MachineCode,Corp)");
                    sbIdbms.AppendLine(string.Format(" VALUES('{0}','{1}','{2}','{3}','{4}','{5}','{6}')",
                        fm.GUID, SqlText(fm.FormulaCode), SqlText(fm.FormulaCode), SqlText(fm.FormulaName), SqlText(fm.FormulaVersion), Common.Mtd.MachineID, Common.Mtd.BU_Code));
                    par.Add(sbIdbms.ToString());
                }
                // Each entry appends its own statements to par; lookups inside
                // AddFormulaEntryByImport run immediately, while the inserts wait in the list.
                foreach (FormulaEntryModel fepm in fm.FormulaEntryList)
                {
                    AddFormulaEntryByImport(fm, fepm, par);
                }
                sbIdbms.Clear();
                // Runs last in the batch so SUM(MaterialWeight) sees every inserted entry; the
                // name is written again here from fm.
                sbIdbms.AppendLine(" update [t_MFG_Formula] set");
                sbIdbms.AppendLine(string.Format(" FormulaName='{0}'", SqlText(fm.FormulaName)));
                sbIdbms.AppendLine(string.Format(" ,MaterialTotalWeight=wt from (select SUM(MaterialWeight) wt from t_MFG_FormulaEntry where MFormulaGUID='{0}') t", fm.GUID));
                sbIdbms.AppendLine(string.Format(" where [GUID]='{0}'", fm.GUID));
                par.Add(sbIdbms.ToString());
                // Returns ExecuteSqlTran_1's result, the only write here that reports success as a
                // bool.
                return _db.ExecuteSqlTran_1(par);
            }
            catch { throw; }
        }

        /// <summary>
        /// 导入添加
        /// </summary>
        /// <param name="fm"></param>
        /// <param name="fepm"></param>
        /// <param name="arr"></param>
        public void AddFormulaEntryByImport(FormulaModel fm, FormulaEntryModel fepm, ArrayList arr)
        {
            try
            {
                StringBuilder sbIdbms = new StringBuilder();
                // The scale number is not taken from the import; it is derived from the machine's
                // channel setup, and 0 means a manually added entry.
                int iScaleNo = 0;
                sbIdbms.Clear();
                // Takes the first channel type found for the material on this machine; a null or
                // blank result leaves iScaleNo at 0.
                sbIdbms.AppendLine(" select top(1) ChannelType from t_BAS_Buckets t1");
                sbIdbms.AppendLine(" left join t_BAS_MachineChannels t2 on t1.id=t2.BucketID");
                sbIdbms.AppendFormat("  where t1.MaterialNo='{0}' and t2.MachineID={1}", SqlText(fepm.MaterialNo), Common.Mtd.MachineID);
                if (Common.Mtd.IntegratedDbMode) sbIdbms.AppendLine($" and Corp='{Common.Mtd.BU_Code}'");
                object obj = _db.ExecuteScalar(sbIdbms.ToString());
                if (obj != null && !string.IsNullOrWhiteSpace(obj.ToString())) iScaleNo = Convert.ToInt32(obj.ToString());
                string strSeq = string.Empty;
                // Same channel lookup as AddFormulaEntry, so the parameter key below gets a
                // "-channel" suffix only for scale entries with an enabled channel.
                if (iScaleNo > 0)
                {
                    sbIdbms.Clear();
                    sbIdbms.AppendLine(" select t2.ChannelNo from t_BAS_Buckets t1 left join t_BAS_MachineChannels t2 on t1.id=t2.BucketID and t2.IsEnabled=1 ");
                    sbIdbms.AppendFormat(" where t2.MachineID={0} and t2.ChannelType={1} and t1.MaterialNo='{2}'",
                        Common.Mtd.MachineID, iScaleNo, SqlText(fepm.MaterialNo));
                    if (Common.Mtd.IntegratedDbMode) sbIdbms.AppendLine($" and t2.Corp='{Common.Mtd.BU_Code}'");
                    obj = _db.ExecuteScalar(sbIdbms.ToString());
                    if (obj != null) strSeq = obj.ToString();
                }
                sbIdbms.Clear();
                // fepm.MaterialWeight and fepm.StepNo are formatted straight into the SQL, so they
                // must hold values; this insert is only added to arr, not run.
                sbIdbms.AppendFormat("insert into t_MFG_FormulaEntry(MFormulaGUID,ScaleNo,MaterialNo,MaterialWeight,StepNo) values('{0}',{1},'{2}',{3},{4})",
                    fm.GUID, iScaleNo, SqlText(fepm.MaterialNo), fepm.MaterialWeight, fepm.StepNo);
                arr.Add(sbIdbms.ToString());
                if (!Common.Mtd.IntegratedDbMode)
                {
                    sbIdbms.Clear();
                    // Fills machine parameters using the same key rule as AddFormulaEntry, for
                    // example '2-5' for scale 2 on channel 5.
                    sbIdbms.AppendLine(" update t_MFG_FormulaEntry set Speed1=t1.Speed1,Speed2=t1.Speed2,DropDiff=t1.DropDiff,Tolerance=t1.Tolerance,Inch=t1.Inch");
                    sbIdbms.AppendLine(string.Format(" from t_BAS_MachineParameter t1 where t1.ScaleNo=CAST(t_MFG_FormulaEntry.ScaleNo as varchar)+'{1}' and MFormulaGUID='{0}' and t_MFG_FormulaEntry.Speed1 is null",
                        fm.GUID, string.IsNullOrEmpty(strSeq) ? strSeq : string.Format("-{0}", strSeq)));
                    arr.Add(sbIdbms.ToString());
                }
                else
                {
                    sbIdbms.Clear();
                    sbIdbms.AppendLine(" update t_MFG_FormulaEntry set Speed1=t1.Speed1,Speed2=t1.Speed2,DropDiff=t1.DropDiff,Tolerance=t1.Tolerance,Inch=t1.Inch");
                    sbIdbms.AppendLine(string.Format(" from t_BAS_MachineParameter t1 where  t1.ScaleNo=CAST(t_MFG_FormulaEntry.ScaleNo as varchar)+'{1}' and MFormulaGUID='{0}' and t_MFG_FormulaEntry.Speed1 is null",
                        fm.GUID, string.IsNullOrEmpty(strSeq) ? strSeq : string.Format("-{0}", strSeq)));
                    sbIdbms.AppendLine($" and t1.Corp='{Common.Mtd.BU_Code}' and t1.MachineID={Common.Mtd.MachineID} ");
                    arr.Add(sbIdbms.ToString());
                }
                sbIdbms.Clear();
                // Each imported entry queues its own routing rebuild, so the procedure runs once
                // per entry within the batch.
                sbIdbms.AppendFormat(Common.Mtd.UseHighMixerControl ? "exec p_CreateHighFormulaBlowdownRouting '{0}'" : "exec p_CreateFormulaBlowdownRouting '{0}'", fm.GUID);
                arr.Add(sbIdbms.ToString());
            }
            catch { throw; }
        }

        /// <summary>
        /// 导入更新配方配料
        /// </summary>
        /// <param name="fepm"></param>
        /// <param name="arr"></param>
        public void UptFormulaEntryByImport(FormulaEntryModel fepm, ArrayList arr)
        {
            try
            {
                StringBuilder sbIdbms = new StringBuilder();
                // Only the weight and UpdateTime change; material and step were already matched by
                // GetUptFormulaEntry.
                sbIdbms.AppendLine(" update t_MFG_FormulaEntry");
                sbIdbms.AppendLine(string.Format(" set MaterialWeight={0}", fepm.MaterialWeight));
                // UpdateTime is the client's local clock, formatted as yyyy-MM-dd HH:mm:ss, unlike
                // the getdate() stamps used elsewhere.
                sbIdbms.AppendLine(string.Format(" , UpdateTime='{0}'", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
                sbIdbms.AppendLine(string.Format(" where id={0}", fepm.id));
                arr.Add(sbIdbms.ToString());
            }
            catch { throw; }
        }

        /// <summary>
        /// 导入更新
        /// </summary>
        /// <param name="fm"></param>
        public bool UpdateFormulaByImport(FormulaModel fm)
        {
            try
            {
                StringBuilder sbIdbms = new StringBuilder();
                // Stored entries are read by recipe code, while the statements below use fm.GUID,
                // so the caller must supply both for the same recipe.
                DataTable dt = GetFormulaEntryParam(fm.FormulaCode);
                ArrayList arr = new ArrayList();
                List<FormulaEntryModel> li;
                //新增行
                li = GetAddFormulaEntry(fm, dt);
                if (li.Count > 0)
                {
                    foreach (FormulaEntryModel fepm in li)
                    {
                        AddFormulaEntryByImport(fm, fepm, arr);
                    }
                }
                //变动行
                li = GetUptFormulaEntry(fm, dt);
                if (li.Count > 0)
                {
                    foreach (FormulaEntryModel fepm in li)
                    {
                        UptFormulaEntryByImport(fepm, arr);
                    }
                }
                //执行sql语句
                _db.ExecuteSqlTran_1(arr);
                arr.Clear();
                //删除行
                li = GetDelFormulaEntry(fm, dt);
                if (li.Count > 0)
                {
                    foreach (FormulaEntryModel fepm in li)
                    {
                        DelFormulaEntry(fepm);
                    }
                }
                sbIdbms.Clear();
                // The final statement recomputes MaterialTotalWeight from all remaining entries,
                // replacing the incremental changes made by DelFormulaEntry, and its result is the
                // method's return value.
                sbIdbms.AppendLine(" update [t_MFG_Formula] set");
                sbIdbms.AppendLine(string.Format(" [UpdateTime]=getdate(),FormulaName='{0}' ", SqlText(fm.FormulaName)));
                sbIdbms.AppendLine(string.Format(" ,MaterialTotalWeight=wt from (select SUM(MaterialWeight) wt from t_MFG_FormulaEntry where MFormulaGUID='{0}') t", fm.GUID));
                sbIdbms.AppendLine(string.Format(" where [GUID]='{0}'", fm.GUID));
                arr.Add(sbIdbms.ToString());
                return _db.ExecuteSqlTran_1(arr);
            }
            catch { throw; }
        }

        /// <summary>
        /// 导入对比，删除行清单
        /// </summary>
        /// <param name="fm"></param>
        /// <param name="dtFormulaEntry"></param>
        public List<FormulaEntryModel> GetDelFormulaEntry(FormulaModel fm, DataTable dtFormulaEntry)
        {
            try
            {
                FormulaEntryModel fepm = new FormulaEntryModel();
                List<FormulaEntryModel> li = new List<FormulaEntryModel>();
                // Left outer join keeping only stored rows with no import entry of the same
                // material and step, i.e. rows the import no longer contains. StepNo.Value throws
                // if an imported entry has no step.
                var result =
                                from L in dtFormulaEntry.AsEnumerable()
                                join R in fm.FormulaEntryList
                                on new { mn = L.Field<string>("MaterialNo"), st = L.Field<string>("StepNo") }
                                equals new { mn = R.MaterialNo, st = R.StepNo.Value.ToString() }
                                into g
                                from res in g.DefaultIfEmpty()
                                where (res == null)
                                select L;
                if (result != null && result.ToList().Count() > 0)
                {
                    foreach (var row in result.ToList())
                    {
                        fepm = new FormulaEntryModel();
                        fepm.id = int.Parse(row["id"].ToString());
                        fepm.MFormulaGUID = row["MFormulaGUID"].ToString();
                        fepm.MaterialNo = row["MaterialNo"].ToString();
                        // A DBNull weight becomes 0, so DelFormulaEntry subtracts nothing for it.
                        fepm.MaterialWeight = row["MaterialWeight"] == DBNull.Value ? 0 : decimal.Parse(row["MaterialWeight"].ToString());
                        fepm.StepNo = Convert.ToInt32(row["StepNo"].ToString());
                        li.Add(fepm);
                    }
                }
                return li;
            }
            catch { throw; }
        }

        /// <summary>
        /// 导入对比，新增行清单
        /// </summary>
        /// <param name="fm"></param>
        /// <param name="dtFormulaEntry"></param>
        public List<FormulaEntryModel> GetAddFormulaEntry(FormulaModel fm, DataTable dtFormulaEntry)
        {
            try
            {
                FormulaEntryModel fepm = new FormulaEntryModel();
                List<FormulaEntryModel> li = new List<FormulaEntryModel>();
                // The reverse of GetDelFormulaEntry: import entries with no stored row of the same
                // material and step. Only material, weight and step are copied, and scale is
                // resolved later by AddFormulaEntryByImport.
                var result =
                                from L in fm.FormulaEntryList
                                join R in dtFormulaEntry.AsEnumerable()
                                on new { mn = L.MaterialNo, st = L.StepNo.Value.ToString() }
                                equals new { mn = R.Field<string>("MaterialNo"), st = R.Field<string>("StepNo").ToString() }
                                into g
                                from res in g.DefaultIfEmpty()
                                where (res == null)
                                select L;
                if (result != null && result.ToList().Count() > 0)
                {
                    foreach (var row in result.ToList())
                    {
                        fepm = new FormulaEntryModel();
                        fepm.MaterialNo = row.MaterialNo;
                        fepm.MaterialWeight = row.MaterialWeight;
                        fepm.StepNo = row.StepNo;
                        li.Add(fepm);
                    }
                }
                return li;
            }
            catch { throw; }
        }

        /// <summary>
        /// 导入对比，变动行清单
        /// </summary>
        /// <param name="fm"></param>
        /// <param name="dtFormulaEntry"></param>
        public List<FormulaEntryModel> GetUptFormulaEntry(FormulaModel fm, DataTable dtFormulaEntry)
        {
            try
            {
                FormulaEntryModel fepm = new FormulaEntryModel();
                List<FormulaEntryModel> li = new List<FormulaEntryModel>();
                // First pass keeps stored rows whose material, weight text and step do not all
                // match an import entry; unchanged rows drop out here.
                var result =
                                from L in dtFormulaEntry.AsEnumerable()
                                join R in fm.FormulaEntryList
                                on new
                                {
                                    mn = L.Field<string>("MaterialNo"),
                                    mw = L.Field<string>("MaterialWeight"),
                                    st = L.Field<string>("StepNo")
                                }
                                equals new
                                {
                                    mn = R.MaterialNo,
                                    mw = R.MaterialWeight.Value.ToString(),
                                    st = R.StepNo.Value.ToString()
                                }
                                into g
                                from res in g.DefaultIfEmpty()
                                where (res == null)
                                select L;

                if (result != null && result.ToList().Count() > 0)
                {
                    // Second pass keeps only those rows whose material and step do match an import
                    // entry, leaving rows that differ only in weight. Example: stored (M1, "10",
                    // "1") and imported (M1, 12, 1) fail the first join and pass this one, giving
                    // an update to 12.
                    var result2 =
                                from L in result.ToList()
                                join R in fm.FormulaEntryList
                                on new
                                {
                                    mn = L.Field<string>("MaterialNo"),
                                    st = L.Field<string>("StepNo")
                                }
                                equals new
                                {
                                    mn = R.MaterialNo,
                                    st = R.StepNo.Value.ToString()
                                }
                                into g
                                from res in g.DefaultIfEmpty()
                                where (res != null)
                                select new
                                {
                                    // The id is read as int while the other columns are text,
                                    // matching the casts in GetFormulaEntryParam(string); the new
                                    // weight is taken from the import entry.
                                    ID = L.Field<int>("id"),
                                    MFormulaGUID = L.Field<string>("MFormulaGUID"),
                                    MaterialNo = L.Field<string>("MaterialNo"),
                                    StepNo = L.Field<string>("StepNo"),
                                    MaterialWeight = res.MaterialWeight
                                };

                    if (result2 != null && result2.ToList().Count() > 0)
                    {
                        foreach (var row in result2.ToList())
                        {
                            fepm = new FormulaEntryModel();
                            fepm.id = row.ID;
                            fepm.MFormulaGUID = row.MFormulaGUID;
                            fepm.MaterialNo = row.MaterialNo;
                            fepm.MaterialWeight = row.MaterialWeight;
                            fepm.StepNo = Convert.ToInt32(row.StepNo);
                            li.Add(fepm);
                        }
                    }
                }
                return li;
            }
            catch { throw; }
        }
        #endregion

        #region 配料过程接口

        /// <summary>
        /// 配料过程描述清单
        /// </summary>
        /// <returns></returns>
        public DataTable GetProcessConfig()
        {
            try
            {
                StringBuilder sbIdbms = new StringBuilder();
                // Four query shapes are chosen here, depending on whether the language check on
                // t_MFG_ProcessConfig returns a value and whether Common.Mtd.LanguageDB is set.
                // Every shape starts with a placeholder row (id 0, name '-') for a blank choice.
                object obj = _wb.CheckLanguageIsExist(string.Empty, "t_MFG_ProcessConfig", "LanguageWordCode");
                string strLanCode = Common.Mtd.Language;
                if (obj != null)//有语言文字项
                {
                    if (Common.Mtd.LanguageDB != null && !string.IsNullOrWhiteSpace(Common.Mtd.LanguageDB))//多语言数据库+语言代码文字项
                    {
                        string strMulDB = Common.Mtd.LanguageDB;
                        // A second check on the LanguageCode column decides whether the word table
                        // stores one row per language or one column per language.
                        obj = _wb.CheckLanguageIsExist(strMulDB, "t_SYS_MultiLanguageWords", "LanguageCode");
                        if (obj != null)//多语言数据库是LIMS版
                        {
                            sbIdbms.Clear();
                            sbIdbms.Append("select 0 id,'R' ConfigGroup,'-' ConfigName,0 ConfigSN,'-' ConfigCode ");
                            sbIdbms.Append(" union all ");
                            sbIdbms.Append(" select A.id,ConfigGroup,LanguageText ConfigName,ConfigSN,ConfigCode  ");
                            sbIdbms.Append(" from t_MFG_ProcessConfig A");
                            sbIdbms.AppendFormat(" Left Join [{0}].dbo.t_SYS_MultiLanguageWords B",strMulDB);
                            // In the row-per-language layout the left join picks the word row for
                            // the current language code; steps with no word row get a NULL
                            // ConfigName.
                            sbIdbms.AppendFormat(" On A.LanguageWordCode = B.WordCode  and B.LanguageCode ='{0}'",strLanCode);
                            sbIdbms.Append(" order by ConfigSN");
                        }
                        else//多语言数据库是IDBMS版
                        {
                            // In the column-per-language layout GetLanguageCode supplies the
                            // column name, which is bracketed and used as ConfigName.
                            strLanCode = _wb.GetLanguageCode(strMulDB, "t_SYS_MultiLanguageWords", Common.Mtd.Language);
                            sbIdbms.Clear();
                            sbIdbms.Append("select 0 id,'R' ConfigGroup,'-' ConfigName,0 ConfigSN,'-' ConfigCode ");
                            sbIdbms.Append(" union all ");
                            sbIdbms.AppendFormat(" select A.id,ConfigGroup,B.[{0}] ConfigName,ConfigSN,ConfigCode  ",strLanCode);
                            sbIdbms.Append(" from t_MFG_ProcessConfig A");
                            sbIdbms.AppendFormat(" Left Join [{0}].dbo.t_SYS_MultiLanguageWords B", strMulDB);
                            sbIdbms.Append(" On A.LanguageWordCode = B.WordCode");
                            sbIdbms.Append(" order by ConfigSN");
                        }
                    }
                    else//自己的数据库+语言代码文字项
                    {
                        // Without a language database the translated name is a column of
                        // t_MFG_ProcessConfig itself, chosen by GetLanguageCode.
                        strLanCode = _wb.GetLanguageCode(string.Empty, "t_MFG_ProcessConfig", Common.Mtd.Language);
                        sbIdbms.Clear();
                        sbIdbms.Append("select 0 id,'R' ConfigGroup,'-' ConfigName,0 ConfigSN,'-' ConfigCode ");
                        // ORDER BY applies to the whole UNION, so the placeholder with ConfigSN 0
                        // sorts among the real steps by ConfigSN.
                        sbIdbms.AppendFormat(" union all select id,ConfigGroup,[{0}] ConfigName,ConfigSN,ConfigCode from t_MFG_ProcessConfig order by ConfigSN", strLanCode);
                    }
                }
                else
                {
                    strLanCode = _wb.GetLanguageCode(string.Empty, "t_MFG_ProcessConfig", Common.Mtd.Language);
                    sbIdbms.Clear();
                    sbIdbms.Append("select 0 id,'R' ConfigGroup,'-' ConfigName,0 ConfigSN,'-' ConfigCode ");
                    sbIdbms.AppendFormat(" union all select id,ConfigGroup,[{0}] ConfigName,ConfigSN,ConfigCode from t_MFG_ProcessConfig order by ConfigSN", strLanCode);
                }
                return _db.ExecuteDataTable(sbIdbms.ToString());
            }
            catch { throw; }
        }

        /// <summary>
        /// 配料过程清单
        /// </summary>
        /// <returns></returns>
        public DataTable GetProcessEntry(string strGUID,string isHighLowProcess="")
        {
            try
            {
                StringBuilder sbIdbms = new StringBuilder();
                // Returns a recipe's process steps ordered by SN; "HM" keeps high-mixer rows, "LM"
                // keeps low-mixer rows, and any other non-empty value adds no filter.
                sbIdbms.AppendLine(" select id,MFormulaGUID,SN,StepNo,ConfigCode,ActionID,MixingTime,MixingTemp");
                sbIdbms.AppendLine(" ,RotateSpeed,Pressure,PlatformID,ClosingConditionID,TurningTimes,RisingTime,FallingTime");
                sbIdbms.AppendLine(" ,HighLowSpeedID");
                sbIdbms.AppendLine(string.Format(" from t_MFG_FormulaProcess where MFormulaGUID='{0}' ",strGUID));
                if (!string.IsNullOrWhiteSpace(isHighLowProcess))
                {
                    switch (isHighLowProcess)
                    {
                        case "HM":
                            sbIdbms.AppendLine(" and IsLowMixer=0");
                            break;
                        case "LM":
                            sbIdbms.AppendLine(" and IsLowMixer=1");
                            break;
                    }
                }
                sbIdbms.AppendLine(" order by SN");
                return _db.ExecuteDataTable(sbIdbms.ToString());
            }
            catch { throw; }
        }

        /// <summary>
        /// 通过施工单获取配料过程清单
        /// </summary>
        /// <returns></returns>
        public DataTable GetProcessEntryByFormula(string strWorkOrder, string isHighLowProcess = "")
        {
            try
            {
                string strLanCode = Common.Mtd.Language;
                StringBuilder sbIdbms = new StringBuilder();
                sbIdbms.AppendLine("with ProcessConfig as  ");
                // The CTE exposes LanguageWordCode under the name LanguageText, so every label
                // column below carries the word code, not translated text.
                sbIdbms.AppendLine(" (SELECT l.[id] ,l.[ConfigSN] ,l.[ConfigGroup] ,l.[ConfigCode] ,l.LanguageWordCode LanguageText   ");
                sbIdbms.AppendLine("FROM  [dbo].[t_MFG_ProcessConfig] l    ) ");
                sbIdbms.AppendLine("SELECT l.[WorkOrderNo]   ,l.[SN]   ,l.[StepNo]   ,l.[ConfigCode]   ");
                // Type and ConditionID are the ConfigSN values of the action and the closing
                // condition, with 0 when the reference is missing.
                sbIdbms.AppendLine(",ISNULL(r.ConfigSN,0) as [Type]   ");
                sbIdbms.AppendLine(",ISNULL(l.[MixingTime],0) as [MixingTime]   ");
                sbIdbms.AppendLine(",ISNULL(l.MixingTemp,0) as MixingTemp   ");
                sbIdbms.AppendLine(",ISNULL(l.RotateSpeed,0) as RotateSpeed   ");
                sbIdbms.AppendLine(",ISNULL(l.Pressure,0) as Pressure   ");
                sbIdbms.AppendLine(",ISNULL(r1.ConfigSN,0) as ConditionID  ");
                sbIdbms.AppendLine(",r3.LanguageText as ClosingConditionID  ");
                sbIdbms.AppendLine(",ISNULL(l.[TurningTimes],0) as TurningTimes   ");
                sbIdbms.AppendLine(",ISNULL(l.[FallingTime],0) as FallingTime   ");
                sbIdbms.AppendLine(",ISNULL(l.[RisingTime],0) as RisingTime   ");
                // The action label is the action's word code, followed by "_" and the platform's
                // code when a platform is linked.
                sbIdbms.AppendLine(",r.LanguageText+(case when r2.LanguageText is null then '' else '_'+r2.LanguageText end ) as ActionID   ");
                sbIdbms.AppendLine(",r4.LanguageText as HighLowSpeedID  ");
                sbIdbms.AppendLine("FROM [dbo].[t_MFG_WorkOrderProcess] l    ");
                sbIdbms.AppendLine("left join ProcessConfig r   ");
                sbIdbms.AppendLine("on l.ActionID=r.id    ");
                sbIdbms.AppendLine("left join ProcessConfig r1    ");
                sbIdbms.AppendLine("on l.ClosingConditionID=r1.id   ");
                sbIdbms.AppendLine("left join ProcessConfig r2   ");
                sbIdbms.AppendLine("on l.PlatformID=r2.id  ");
                sbIdbms.AppendLine("left join ProcessConfig r3    ");
                // The closing-condition label is found by matching ConfigSN against the group-B
                // config rows.
                sbIdbms.AppendLine("on (r1.ConfigSN=r3.ConfigSN and r3.ConfigGroup='B')  ");
                sbIdbms.AppendLine("left join ProcessConfig r4    ");
                sbIdbms.AppendLine("on l.HighLowSpeedID=r4.id   ");
                // The work order number is placed inside a single quoted IN list, so one work
                // order is read per call, from the work-order copy of the steps.
                sbIdbms.AppendFormat("where WorkOrderNo in ('{0}')   ", strWorkOrder);
                if (!string.IsNullOrWhiteSpace(isHighLowProcess))
                {
                    switch (isHighLowProcess)
                    {
                        case "HM":
                            sbIdbms.AppendLine(" and IsLowMixer=0");
                            break;
                        case "LM":
                            sbIdbms.AppendLine(" and IsLowMixer=1");
                            break;
                    }
                }
                sbIdbms.AppendLine("order by SN    ");
                string strSql = sbIdbms.ToString();
                DataTable dt = _db.ExecuteDataTable(sbIdbms.ToString());
                return dt;
            }
            catch { throw; }
        }

        /// <summary>
        /// 添加过程配料
        /// </summary>
        /// <param name="strGUID"></param>
        /// <param name="ActionID"></param>
        /// <param name="sn"></param>
        public void AddFormulaProcess(string strGUID, string ActionID, string sn)
        {
            try
            {
                // Both branches build one SQL batch with variables and run it in a single
                // ExecuteNonQuery call.
                if (!Common.Mtd.UseHighMixerControl)
                {
                    StringBuilder sbIdbms = new StringBuilder();
                    sbIdbms.AppendLine("DECLARE @sn int;");
                    sbIdbms.AppendLine("DECLARE @id int;");
                    sbIdbms.AppendLine("DECLARE @sn2 int;");
                    // An empty sn appends the step at MAX(SN)+1; otherwise the step goes after sn.
                    // Example: steps 1 to 4 and sn "2" give @sn 3, old steps 3 and 4 become 4 and
                    // 5, and the new step takes 3. int.Parse throws when sn is not numeric.
                    if (string.IsNullOrEmpty(sn))
                    {
                        sbIdbms.AppendLine(string.Format("select @sn=ISNULL(MAX(SN),0)+1 from t_MFG_FormulaProcess where MFormulaGUID='{0}';", strGUID));
                    }
                    else
                    {
                        sbIdbms.AppendLine(string.Format("set @sn={0};", int.Parse(sn) + 1));
                        sbIdbms.AppendLine(string.Format("update t_MFG_FormulaProcess set SN=SN+1 where MFormulaGUID='{0}' and SN>=@sn;", strGUID));
                    }
                    // The closing condition is the group-B config row with ConfigSN 4 when
                    // ActionID is "24", and ConfigSN 1 otherwise.
                    sbIdbms.AppendLine("select @id=id from t_MFG_ProcessConfig where ConfigGroup='B' and ConfigSN=" + (ActionID == "24" ? "4" : "1"));
                    // The action's own ConfigSN decides which columns start at 1: value 13 also
                    // sets MixingTemp, value 6 also sets TurningTimes, RisingTime and FallingTime,
                    // and all others set only MixingTime.
                    sbIdbms.AppendLine(string.Format("select @sn2=ConfigSN from t_MFG_ProcessConfig where id={0};", ActionID));
                    sbIdbms.AppendLine("if @sn2=13");//加油
                    sbIdbms.AppendLine(string.Format("insert into t_MFG_FormulaProcess(MFormulaGUID,SN,ActionID,ClosingConditionID,MixingTime,MixingTemp) values('{0}',@sn,{1},@id,1,1)", strGUID, ActionID));
                    sbIdbms.AppendLine("else if @sn2<>6");
                    sbIdbms.AppendLine(string.Format("insert into t_MFG_FormulaProcess(MFormulaGUID,SN,ActionID,ClosingConditionID,MixingTime) values('{0}',@sn,{1},@id,1)", strGUID, ActionID));
                    sbIdbms.AppendLine("else");
                    sbIdbms.AppendLine(string.Format("insert into t_MFG_FormulaProcess(MFormulaGUID,SN,ActionID,ClosingConditionID,MixingTime,TurningTimes,RisingTime,FallingTime) values('{0}',@sn,{1},@id,1,1,1,1)", strGUID, ActionID));
                    _db.ExecuteNonQuery(sbIdbms.ToString());
               }
                else
                {
                    StringBuilder sbIdbms = new StringBuilder();
                    sbIdbms.AppendLine("DECLARE @sn int;");
                    sbIdbms.AppendLine("DECLARE @id int;");
                    sbIdbms.AppendLine("DECLARE @sn2 int;");
                    // In high-mixer mode only high-mixer rows (IsLowMixer = 0) are counted and
                    // shifted, so low-mixer steps keep their own SN sequence.
                    if (string.IsNullOrEmpty(sn))
                    {
                        sbIdbms.AppendLine(string.Format("select @sn=ISNULL(MAX(SN),0)+1 from t_MFG_FormulaProcess where MFormulaGUID='{0}' and IsLowMixer=0;", strGUID));
                    }
                    else
                    {
                        sbIdbms.AppendLine(string.Format("set @sn={0};", int.Parse(sn) + 1));
                        sbIdbms.AppendLine(string.Format("update t_MFG_FormulaProcess set SN=SN+1 where MFormulaGUID='{0}' and SN>=@sn and IsLowMixer=0;", strGUID));
                    }
                    // Every high-mixer step starts with the group-B ConfigSN 1 closing condition
                    // and MixingTime 1.
                    sbIdbms.AppendLine("select @id=id from t_MFG_ProcessConfig where ConfigGroup='B' and ConfigSN=1");
                    sbIdbms.AppendLine(string.Format("insert into t_MFG_FormulaProcess(MFormulaGUID,SN,ActionID,ClosingConditionID,MixingTime) values('{0}',@sn,{1},@id,1)", strGUID, ActionID));
                    _db.ExecuteNonQuery(sbIdbms.ToString());
                }
            }
            catch { throw; }
        }

        /// <summary>
        /// 删除配料过程
        /// </summary>
        /// <param name="sid"></param>
        /// <param name="sn"></param>
        /// <param name="sGuid"></param>
        public void DeleteFormulaProcess(string sid, string sn, string sGuid)
        {
            try
            {
                StringBuilder sbIdbms = new StringBuilder();
                List<string> li = new List<string>();
                // Only the later steps of the deleted step's own mixer (high or low speed) move
                // up, so its kind is read before the step is deleted.
                sbIdbms.AppendFormat("update t_MFG_FormulaProcess set SN=SN-1 where SN>{0} and MFormulaGUID='{1}' and ISNULL(IsLowMixer,0)=(select ISNULL(IsLowMixer,0) from t_MFG_FormulaProcess where id={2})", sn, sGuid, sid);
                li.Add(sbIdbms.ToString());
                sbIdbms.Clear();
                sbIdbms.AppendFormat("delete from t_MFG_FormulaProcess where id={0}", sid);
                li.Add(sbIdbms.ToString());
                sbIdbms.Clear();
                _db.ExecuteSqlTran(li);
            }
            catch { throw; }
        }

        /// <summary>
        /// 保存修改过程配料
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="dgv"></param>
        public void SaveFormulaProcess(DataTable dt, DataGridView dgv)
        {
            try
            {
                StringBuilder sbIdbms = new StringBuilder();
                // Empty schema query listing the step columns SaveDgvChg may write back from the
                // grid.
                sbIdbms.AppendLine(" select id,MFormulaGUID,SN,StepNo,ConfigCode,ActionID,MixingTime,MixingTemp,RotateSpeed,Pressure");
                sbIdbms.AppendLine(" ,PlatformID,ClosingConditionID,TurningTimes,RisingTime,FallingTime,HighLowSpeedID");
                sbIdbms.AppendLine(" from t_MFG_FormulaProcess where 1=0");
                _db.SaveDgvChg(sbIdbms.ToString(), dt, dgv);
            }
            catch { throw; }
        }

        /// <summary>
        /// 排序
        /// </summary>
        /// <param name="id1"></param>
        /// <param name="sn1"></param>
        /// <param name="id2"></param>
        /// <param name="sn2"></param>
        public void SortingFormulaProcess(int id1, int sn1, int id2, int sn2)
        {
            try
            {
                List<string> li = new List<string>();
                StringBuilder sbIdbms = new StringBuilder();
                // Swaps the SN values of two steps: example id1 at SN 3 and id2 at SN 4 end with
                // id1 at 4 and id2 at 3. Both updates go in one list to ExecuteSqlTran.
                sbIdbms.AppendFormat("update t_MFG_FormulaProcess set sn={0} where id={1}", sn2, id1);
                li.Add(sbIdbms.ToString());
                sbIdbms.Clear();
                sbIdbms.AppendFormat("update t_MFG_FormulaProcess set sn={0} where id={1}", sn1, id2);
                li.Add(sbIdbms.ToString());
                sbIdbms.Clear();
                _db.ExecuteSqlTran(li);
            }
            catch { throw; }
        }

        #endregion

        #region 配料公共方法

        /// <summary>
        /// 判断配方配料是否连号
        /// </summary>
        /// <param name="fem"></param>
        /// <returns></returns>
        public bool IsSerialStepNo(FormulaEntryModel fem)
        {
            try
            {
                StringBuilder sbIdbms = new StringBuilder();
                // True when the previous step (StepNo - 1) already has an entry in the same
                // sequence, manual or scale; for StepNo 1 this checks step 0.
                if (fem.ScaleNo == 0)
                {
                    sbIdbms.AppendFormat("select COUNT(id) from t_MFG_FormulaEntry where MFormulaGUID='{0}' and ScaleNo=0 and StepNo={1}",
                    fem.MFormulaGUID, fem.StepNo - 1);
                }
                else
                {
                    sbIdbms.AppendFormat("select COUNT(id) from t_MFG_FormulaEntry where MFormulaGUID='{0}' and ScaleNo>0 and StepNo={1}",
                    fem.MFormulaGUID, fem.StepNo - 1);
                }
                return Int32.Parse(_db.ExecuteScalar(sbIdbms.ToString()).ToString()) > 0;
            }
            catch { throw; }
        }

        /// <summary>
        /// 根据ID找SN
        /// </summary>
        /// <param name="ConfigID"></param>
        /// <returns></returns>
        public int GetProcessConfigSnByID(string ConfigID)
        {
            // Unlike the other methods this has no try block; Int32 parsing throws when ConfigSN
            // is not an integer.
            return int.Parse(_db.ExecuteScalar(String.Format("select ConfigSN from t_MFG_ProcessConfig where id={0}", ConfigID)).ToString());
        }

        #endregion

        #region 恒温恒速参数

        /// <summary>
        /// 获取公共配方的恒温恒速参数
        /// </summary>
        /// <returns></returns>
        public DataTable GetFormulaConstantTemperatureParam(string FormulaGUID)
        {
            try
            {
                StringBuilder sbIdbms = new StringBuilder();
                // ISNULL defaults a missing code to an empty string and missing P, I, D and speed
                // limits to 0.
                sbIdbms.AppendFormat("select [GUID],isnull([FormulaCode],'') [FormulaCode],isnull([P],0) [P],isnull([I],0) [I],isnull([D],0) [D],isnull([MinRotatingSpeed],0) [MinRotatingSpeed],isnull([MaxRotatingSpeed],0) [MaxRotatingSpeed] from t_MFG_Formula where GUID='{0}'", FormulaGUID);
                return _db.ExecuteDataTable(sbIdbms.ToString());
            }
            catch { throw; }
        }

        /// <summary>
        /// 更新公共配方的恒温恒速参数
        /// </summary>
        /// <returns></returns>
        public DataTable UpdateFormulaConstantTemperatureParam(ConstantTemperatureParamModel ctpModel)
        {
            try
            {
                StringBuilder sbIdbms = new StringBuilder();
                // The five values are formatted into the SQL as they are, and the statement runs
                // through ExecuteDataTable.
                sbIdbms.AppendFormat("update t_MFG_Formula set [P]={0},[I]={1},[D]={2},[MinRotatingSpeed]={3},[MaxRotatingSpeed]={4} where GUID='{5}'",
                    ctpModel.P, ctpModel.I, ctpModel.D, ctpModel.MinRotatingSpeed, ctpModel.MaxRotatingSpeed, ctpModel.FormulaGUID);
                return _db.ExecuteDataTable(sbIdbms.ToString());
            }
            catch { throw; }
        }

        /// <summary>
        /// 根据公共配方号获取恒温恒速参数
        /// </summary>
        /// <param name="FormulaNo"></param>
        /// <returns></returns>
        public DataTable GetFormulaConstantTempMixingParams(string FormulaNo)
        {
            try
            {
                StringBuilder sbIdbms = new StringBuilder();
                // Reads from t_MFG_Formula in the AMMWS database by recipe code, with no Corp or
                // machine filter, so every recipe carrying that code matches.
                sbIdbms.AppendFormat("SELECT [FormulaCode],isnull([P],0) [P],isnull([I],0) [I],isnull([D],0) [D],isnull([MinRotatingSpeed],0) [MinRotatingSpeed],isnull([MaxRotatingSpeed],0) [MaxRotatingSpeed] FROM [AMMWS].[dbo].[t_MFG_Formula] where [FormulaCode]='{0}'", SqlText(FormulaNo));
                return _db.ExecuteDataTable(sbIdbms.ToString());
            }
            catch { throw; }
        }

        #endregion

        #region 高低速恒温恒速
        
        /// <summary>
        /// 更新所有高速为低速
        /// </summary>
        public void UpdateHighLowMixerProcess(FormulaEntryModel fem)
        {
            try
            {
                StringBuilder sbIdbms = new StringBuilder();
                List<string> li = new List<string>();
                // Fills HighLowSpeedID with the id of the group-S config row whose code is 'L',
                // only for the recipe's high-mixer steps that have none; steps already set keep
                // their value.
                sbIdbms.AppendLine(" update t_MFG_FormulaProcess set HighLowSpeedID=t1.id from t_MFG_ProcessConfig t1 ");
                sbIdbms.AppendLine(" where t1.ConfigGroup='S' and t1.ConfigCode='L'");
                sbIdbms.AppendFormat(" and MFormulaGUID='{0}' and (HighLowSpeedID is null) and IsLowMixer =0 ", fem.MFormulaGUID);
                li.Add(sbIdbms.ToString());
                _db.ExecuteSqlTran(li);
            }
            catch { throw; }
        }

        /// <summary>
        /// 自动添加吃料工艺
        /// </summary>
        public void AddLowMixerProcess(FormulaEntryModel fem)
        {
            try
            {
                StringBuilder sbIdbms = new StringBuilder();
                List<string> li = new List<string>();
                sbIdbms.Clear();
                // Seeds the low-mixer steps only once: if the recipe already has any low-mixer
                // row, nothing is inserted.
                sbIdbms.AppendLine(string.Format(" select count(*) ct from t_MFG_FormulaProcess where MFormulaGUID='{0}' and IsLowMixer = 1", fem.MFormulaGUID));
                if (!(Convert.ToInt32(_db.ExecuteScalar(sbIdbms.ToString())) > 0))
                {
                    sbIdbms.Clear();
                    // Inserts low-mixer steps L0 at SN 1 and L1 at SN 2, both with MixingTime 1
                    // and the group-B ConfigSN 1 closing condition.
                    sbIdbms.AppendLine("DECLARE @id int;");
                    sbIdbms.AppendLine("select @id=id from t_MFG_ProcessConfig where ConfigGroup='B' and ConfigSN=1");
                    sbIdbms.AppendLine(" insert into t_MFG_FormulaProcess(MFormulaGUID,SN,ConfigCode,MixingTime,ClosingConditionID,IsLowMixer)");
                    sbIdbms.AppendLine(string.Format(" values('{0}',1,'L0',1,@id,1)", fem.MFormulaGUID));
                    // ActionID is then set from the group-H config row with the same ConfigCode;
                    // the second identical update covers the L1 row inserted after the first one
                    // ran.
                    sbIdbms.AppendLine(" update t_MFG_FormulaProcess set ActionID=t1.id from t_MFG_ProcessConfig t1");
                    sbIdbms.AppendLine(" where t1.ConfigGroup='H' and t_MFG_FormulaProcess.IsLowMixer = 1 ");
                    sbIdbms.AppendLine(string.Format(" and MFormulaGUID='{0}' and t_MFG_FormulaProcess.ConfigCode=t1.ConfigCode", fem.MFormulaGUID));
                    sbIdbms.AppendLine(" insert into t_MFG_FormulaProcess(MFormulaGUID,SN,ConfigCode,MixingTime,ClosingConditionID,IsLowMixer)");
                    sbIdbms.AppendLine(string.Format(" values('{0}',2,'L1',1,@id,1)", fem.MFormulaGUID));
                    sbIdbms.AppendLine(" update t_MFG_FormulaProcess set ActionID=t1.id from t_MFG_ProcessConfig t1");
                    sbIdbms.AppendLine(" where t1.ConfigGroup='H' and t_MFG_FormulaProcess.IsLowMixer = 1 ");
                    sbIdbms.AppendLine(string.Format(" and MFormulaGUID='{0}' and t_MFG_FormulaProcess.ConfigCode=t1.ConfigCode", fem.MFormulaGUID));
                    _db.ExecuteNonQuery(sbIdbms.ToString());
                }
            }
            catch { throw; }
        }
        #endregion

        #region 配方分组控制

        /// <summary>
        /// 获取分组号
        /// </summary>
        /// <returns></returns>
        public DataTable GetFormulaGroup(bool HasNull = false)
        {
            try
            {
                StringBuilder sbIdbms = new StringBuilder();
                // HasNull prepends a blank row with id 0 so a list can offer "no group".
                if (HasNull) sbIdbms.Append(" SELECT 0 id,'' GroupNo,''CreateTime, ''UpdateTime  union all ");
                sbIdbms.AppendLine(" SELECT [id],[GroupNo],Convert(nvarchar(30),[CreateTime],20) [CreateTime],Convert(nvarchar(30),UpdateTime,20) UpdateTime  ");
                sbIdbms.AppendLine(" FROM [t_SYS_FormulaGroup]");
                // In integrated mode only the current Corp and machine's groups are listed.
                if (Common.Mtd.IntegratedDbMode) sbIdbms.AppendLine($" where Corp='{Common.Mtd.BU_Code}' and MachineID={Common.Mtd.MachineID}");
                return _db.ExecuteDataTable(sbIdbms.ToString());
            }
            catch { throw; }
        }

        /// <summary>
        /// 检查配方分组是否可以删除
        /// </summary>
        /// <param name="GroupNo"></param>
        /// <returns></returns>
        public bool CanDeleteFormulaGroup(string GroupNo)
        {
            try
            {
                // Returns true when at least one recipe (within the current Corp and machine in
                // integrated mode) has this group number.
                StringBuilder sbIdbms = new StringBuilder();
                sbIdbms.AppendLine(" select COUNT(FormulaGroupNo) from t_MFG_Formula");
                sbIdbms.AppendLine(" where FormulaGroupNo='" + SqlText(GroupNo) + "'");
                if (Common.Mtd.IntegratedDbMode)
                    sbIdbms.AppendLine($" and Corp='{Common.Mtd.BU_Code}' and MachineCode={Common.Mtd.MachineID}");
                return Int32.Parse(_db.ExecuteScalar(sbIdbms.ToString()).ToString()) > 0;
            }
            catch { throw; }
        }

        /// <summary>
        /// 删除配方分组
        /// </summary>
        /// <param name="GroupNo"></param>
        public void DeleteFormulaGroup(string GroupNo)
        {
            try
            {
                StringBuilder sbIdbms = new StringBuilder();
                // Deletes the group row only; recipes keep their FormulaGroupNo value, and no
                // usage check is made here.
                sbIdbms.AppendFormat(" delete from t_SYS_FormulaGroup where [GroupNo]= '{0}'", SqlText(GroupNo));
                if (Common.Mtd.IntegratedDbMode)
                    sbIdbms.AppendLine($" and Corp='{Common.Mtd.BU_Code}' and MachineID={Common.Mtd.MachineID}");
                _db.ExecuteNonQuery(sbIdbms.ToString());
            }
            catch { throw; }
        }

        /// <summary>
        /// 判断配方分组代码是否已存在
        /// </summary>
        /// <param name="GroupNo"></param>
        /// <returns></returns>
        public bool isFormulaGroupExisting(string GroupNo)
        {
            try
            {
                // True when the group number already exists, within the current Corp and machine
                // in integrated mode.
                StringBuilder sbIdbms = new StringBuilder();
                sbIdbms.AppendLine(" select COUNT(id) from t_SYS_FormulaGroup ");
                sbIdbms.AppendLine($" where GroupNo='{SqlText(GroupNo)}'");
                if (Common.Mtd.IntegratedDbMode) 
                    sbIdbms.AppendLine($" and Corp='{Common.Mtd.BU_Code}' and MachineID={Common.Mtd.MachineID}");
                return Int32.Parse(_db.ExecuteScalar(sbIdbms.ToString()).ToString()) > 0;
            }
            catch { throw; }
        }

        /// <summary>
        /// 更新配方的分组号
        /// </summary>
        /// <param name="fm"></param>
        public void UpdataFormulaGroup(FormulaModel fm)
        {
            try
            {
                StringBuilder sbIdbms = new StringBuilder();
                // Recipes are matched by code, so every row with that code in scope gets the new
                // group; outside integrated mode that is the whole table.
                sbIdbms.AppendLine(" update t_MFG_Formula ");
                sbIdbms.AppendLine($" set FormulaGroupNo='{SqlText(fm.FormulaGroupNo)}'");
                sbIdbms.AppendLine($" where FormulaCode='{SqlText(fm.FormulaCode)}'");
                if (Common.Mtd.IntegratedDbMode) 
                    sbIdbms.AppendLine($" and Corp='{Common.Mtd.BU_Code}' and MachineCode={Common.Mtd.MachineID}");
                _db.ExecuteNonQuery(sbIdbms.ToString());
            }
            catch { throw; }
        }

        /// <summary>
        /// 添加配方分组代码表记录
        /// </summary>
        /// <param name="GroupNo"></param>
        public void AddFormulaGroup(string GroupNo)
        {
            try
            {
                StringBuilder sbIdbms = new StringBuilder();
                // In integrated mode the group is stored with Corp and MachineID, which the
                // filters in GetFormulaGroup and isFormulaGroupExisting rely on.
                if (!Common.Mtd.IntegratedDbMode)
                    sbIdbms.AppendFormat("insert into t_SYS_FormulaGroup ([GroupNo]) values ('{0}') ", SqlText(GroupNo));
                else
                    sbIdbms.AppendFormat("insert into t_SYS_FormulaGroup ([GroupNo],[Corp],[MachineID]) values ('{0}','{1}',{2}) ", SqlText(GroupNo), Common.Mtd.BU_Code, Common.Mtd.MachineID);
                _db.ExecuteNonQuery(sbIdbms.ToString());
            }
            catch { throw; }
        }
        #endregion
    }
}
