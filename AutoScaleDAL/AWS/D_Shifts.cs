/*
 * Reads and writes shift definitions: header rows in t_BAS_Shifts, the timed slots of each shift
 * in t_BAS_ShiftsEntry (linked by ShiftGuid), and snapshot copies of both in the history tables.
 * Every method builds its SQL as a string, passing free-text values through SqlText. When
 * Mtd.IntegratedDbMode is on, most shift-header statements are narrowed to the current Mtd.BU_Code
 * and Mtd.MachineID. Activating a shift through SetShiftEffect gives it a fresh Guid, moves its
 * slots to that Guid and snapshots both into history in one batch. CanBeDeleteShifts counts those
 * snapshots and GetShiftNameByCurTime reads slot times from them, so slot edits made after
 * activation reach GetShiftNameByCurTime only when the shift is activated again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Windows.Forms;
using AutoScale.Common;
using AutoScale.Model;
using AutoScale.Model.AWS;
using dbHelper;

namespace AutoScale.DAL.AWS
{
    public class D_Shifts
    {

        //构造函数
        private DB _db;
        /// <summary>
        /// Both constructors build the one DB helper that every method here sends its SQL through;
        /// the second passes connStr and dbIp on to DB.
        /// </summary>
        public D_Shifts()
        {
            _db = new DB();
        }

        public D_Shifts(string connStr, string dbIp)
        {
            _db = new DB(connStr, dbIp);
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlText(object value)
        {
            // Doubling each single quote keeps the value inside its quoted SQL literal, so it's
            // becomes it''s. Null gives an empty string, and non-string values go through ToString
            // first, so a bool becomes True or False.
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// 获取班次
        /// </summary>
        public DataTable GetShifts()
        {
            // The catch only rethrows, so callers get the original exception with its stack; every
            // method in this class has the same shape.
            try
            {
                StringBuilder sql = new StringBuilder();

                sql.AppendLine(" select id,[Guid],ShiftNo,IsDefault,Notes,IsEffect ");
                // Style 120 turns both timestamps into text of the form yyyy-mm-dd hh:mi:ss, so
                // callers receive strings rather than DateTime values.
                sql.AppendLine(" ,Convert(nvarchar(50),CreateTime,120) CreateTime ,Convert(nvarchar(50),UpdateTime,120) UpdateTime");
                sql.AppendLine(" from t_BAS_Shifts");
                // Without integrated mode no filter is added and every row in the table is
                // returned.
                if (Mtd.IntegratedDbMode)
                    sql.AppendLine(string.Format(" where Corp='{0}' and MachineID={1}", Mtd.BU_Code, Mtd.MachineID));//集成模式下，区分公司，区分机台
                sql.AppendLine(" order by id ");

                return _db.ExecuteDataTable(sql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取班次-班别数据
        /// </summary>
        public DataTable GetShiftEntry(string ShiftGuid)
        {
            try
            {
                StringBuilder sql = new StringBuilder();

                sql.AppendLine(" select [id],[ShiftGuid],[ShiftName]");
                // ISNULL turns missing minute values into 0, so these two columns are never null
                // for callers.
                sql.AppendLine(" ,StartTime,EndTime,ISNULL(StartTimeMinutes,0) StartTimeMinutes, ISNULL(EndTimeMinutes,0) EndTimeMinutes");
                sql.AppendLine(" ,IsMorrow,[GroupNo]");
                sql.AppendLine(" from [t_BAS_ShiftsEntry]");
                // Slots are found by their shift's Guid alone; the company and machine filter
                // applies only to header rows.
                sql.AppendLine(string.Format(" where ShiftGuid='{0}'", SqlText(ShiftGuid)));
                sql.AppendLine(" order by id ");

                return _db.ExecuteDataTable(sql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 检查班次是否已存在
        /// </summary>
        /// <param name="ShiftNo"></param>
        /// <returns></returns>
        public bool isShiftExisting(string ShiftNo)
        {
            try
            {
                StringBuilder sql = new StringBuilder();

                // COUNT always yields one row, so ExecuteScalar returns a number that int.Parse
                // can read; any count above zero means the ShiftNo is taken.
                sql.AppendLine(" select COUNT(id) from t_BAS_Shifts ");
                sql.AppendLine(string.Format(" where ShiftNo='{0}'", SqlText(ShiftNo)));
                // In integrated mode only this company and machine pair is checked, so the same
                // ShiftNo may still exist for other machines.
                if (Mtd.IntegratedDbMode)
                    sql.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", Mtd.BU_Code, Mtd.MachineID));//集成模式下，区分公司，区分机台

                return int.Parse(_db.ExecuteScalar(sql.ToString()).ToString()) > 0;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 添加班次
        /// </summary>
        /// <param name="sm"></param>
        public void AddShifts(ShiftsModel sm)
        {
            try
            {
                // Format N gives 32 hex digits without hyphens; this value becomes the row's Guid,
                // which is also the key the shift's slots are linked by.
                string ShiftGuid = Guid.NewGuid().ToString("N");//生成guid去掉横杠

                StringBuilder sql = new StringBuilder();

                // Only the Guid, ShiftNo and Notes (plus Corp and MachineID in integrated mode)
                // are written; no other column is set by this insert.
                if (!Mtd.IntegratedDbMode)//非整合模式
                    sql.AppendFormat("insert into t_BAS_Shifts ([Guid],[ShiftNo],Notes) values ('{0}','{1}','{2}') ",
                        ShiftGuid, SqlText(sm.ShiftNo), SqlText(sm.Notes));
                else//集成模式
                    sql.AppendFormat("insert into t_BAS_Shifts ([Guid],[ShiftNo],Notes,[Corp],[MachineID]) values ('{0}','{1}','{2}','{3}',{4}) ",
                        ShiftGuid, SqlText(sm.ShiftNo), SqlText(sm.Notes), Mtd.BU_Code, Mtd.MachineID);

                _db.ExecuteNonQuery(sql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 是否可以删除班次
        /// </summary>
        /// <param name="ShiftNo"></param>
        /// <returns></returns>
        public bool CanBeDeleteShifts(string ShiftNo)
        {
            try
            {
                StringBuilder sql = new StringBuilder();
                // Returns true only when no history snapshot carries this ShiftNo. Snapshots are
                // written when SetShiftEffect activates a shift, so a shift activated at least
                // once cannot be deleted; a count of 0 passes the <= 0 test.
                sql.AppendLine("select COUNT(id) from t_BAS_ShiftsHistory where ShiftNo='" + SqlText(ShiftNo) + "'");
                if (Mtd.IntegratedDbMode)
                    sql.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", Mtd.BU_Code, Mtd.MachineID));//集成模式下，区分公司，区分机台
                return int.Parse(_db.ExecuteScalar(sql.ToString()).ToString()) <= 0;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 删除班次
        /// </summary>
        public void DeleteShifts(string ShiftGuid)
        {
            try
            {
                StringBuilder sql = new StringBuilder();

                // The Guid alone picks the row, with no company or machine filter; the ShiftNo
                // check in CanBeDeleteShifts is a separate call and is not made here.
                sql.AppendFormat(" delete from t_BAS_Shifts where [GUID]= '{0}'",
                     SqlText(ShiftGuid));

                _db.ExecuteNonQuery(sql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 设置班次为缺省
        /// </summary>
        public void SetShiftDefault(string ShiftGuid, bool isDefault)
        {
            try
            {
                ArrayList list = new ArrayList();

                StringBuilder sql = new StringBuilder();


                // isDefault is the shift's current state: true clears only its own flag, while
                // false makes it the single default. For example, with A as the default, calling
                // with B and false sets B to 1 and A to 0.
                if (isDefault)//选中的需要取消
                {
                    sql.AppendLine(" update t_BAS_Shifts  ");
                    sql.AppendLine(" set IsDefault=0");
                    sql.AppendLine(string.Format(" where [GUID]= '{0}'", SqlText(ShiftGuid)));

                    _db.ExecuteNonQuery(sql.ToString());
                }
                else//选中的需要设置
                {
                    sql.Clear();
                    sql.AppendLine(" update t_BAS_Shifts  ");
                    sql.AppendLine(" set IsDefault=1");
                    sql.AppendLine(string.Format(" where [GUID] = '{0}'", SqlText(ShiftGuid)));

                    // The set statement and the clear-the-rest statement go into one list. Because
                    // the second uses !=, their order does not matter.
                    list.Add(sql.ToString());

                    sql.Clear();
                    sql.AppendLine(" update t_BAS_Shifts  ");
                    sql.AppendLine(" set IsDefault= 0 ");
                    // This clears every other row of the list, which in integrated mode is this
                    // company's and machine's shifts only.
                    sql.AppendLine(string.Format(" where [GUID] != '{0}'", SqlText(ShiftGuid)));
                    if (Mtd.IntegratedDbMode)
                        sql.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", SqlText(Mtd.BU_Code), Mtd.MachineID));//集成模式下，区分公司，区分机台

                    list.Add(sql.ToString());

                    // Both updates are handed to ExecuteSqlTran_1 together as one batch.
                    _db.ExecuteSqlTran_1(list);
                }


            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 设置班次为生效/失效
        /// </summary>
        public void SetShiftEffect(string ShiftGuid, bool isEffect)
        {
            try
            {
                StringBuilder sql = new StringBuilder();

                // isEffect is the current state: true deactivates the shift and stamps UpdateTime;
                // false activates it through the four-statement batch below.
                if (isEffect)//失效
                {
                    sql.AppendLine(" update t_BAS_Shifts  ");
                    sql.AppendLine(" set IsEffect=0");
                    sql.AppendLine(" ,UpdateTime=getdate()");
                    sql.AppendLine(string.Format(" where [GUID]= '{0}'", SqlText(ShiftGuid)));

                    _db.ExecuteNonQuery(sql.ToString());
                }
                else//生效
                {
                    ArrayList list = new ArrayList();

                    // The new Guid sets this activation apart from earlier ones. History rows
                    // already written keep the old Guid, and the fresh snapshot is found by the
                    // new one.
                    string ShiftGuid1 = Guid.NewGuid().ToString("N");//生成guid去掉横杠

                    //t_BAS_Shifts Guid改一个新的
                    sql.Clear();
                    sql.AppendLine(" update t_BAS_Shifts  ");
                    sql.AppendLine(string.Format(" set [Guid]='{0}'", ShiftGuid1));
                    sql.AppendLine(" ,IsEffect=1");
                    sql.AppendLine(" ,UpdateTime=getdate()");
                    sql.AppendLine(string.Format(" where [GUID]= '{0}'", SqlText(ShiftGuid)));

                    list.Add(sql.ToString());

                    //t_BAS_ShiftsEntry 表对应的是ShiftGuid，Guid改一个新的
                    sql.Clear();
                    // Slots point at their shift through ShiftGuid, so they must move to the new
                    // Guid as well, or they would no longer belong to the shift.
                    sql.AppendLine(" update t_BAS_ShiftsEntry  ");
                    sql.AppendLine(string.Format(" set [ShiftGuid]='{0}'", ShiftGuid1));
                    sql.AppendLine(string.Format(" where [ShiftGuid]= '{0}'", SqlText(ShiftGuid)));

                    list.Add(sql.ToString());

                    //插入班次日志
                    sql.Clear();
                    // This snapshot selects the header by the new Guid, so it must run after the
                    // header update above. It copies Corp and MachineID in both modes and records
                    // IsEffect as 1.
                    sql.AppendLine(" insert t_BAS_ShiftsHistory(Corp,MachineID,[Guid],ShiftNo,IsDefault,Notes,IsEffect,CreateTime)");
                    sql.AppendLine(" select Corp,MachineID,[Guid],ShiftNo,IsDefault,Notes,1,getdate() from t_BAS_Shifts");
                    sql.AppendLine(string.Format(" where [GUID]= '{0}'", ShiftGuid1));

                    list.Add(sql.ToString());

                    //插入班别日志
                    sql.Clear();
                    // Copies every slot of the shift as it stands now; GetShiftNameByCurTime later
                    // reads these copies, not t_BAS_ShiftsEntry.
                    sql.AppendLine(" insert t_BAS_ShiftsEntryHistory(ShiftGuid,ShiftName,StartTime,EndTime,StartTimeMinutes,EndTimeMinutes,IsMorrow,GroupNo)");
                    sql.AppendLine(" select ShiftGuid,ShiftName,StartTime,EndTime,StartTimeMinutes,EndTimeMinutes,IsMorrow,GroupNo from t_BAS_ShiftsEntry");
                    sql.AppendLine(string.Format(" where [ShiftGuid]= '{0}'", ShiftGuid1));

                    list.Add(sql.ToString());

                    // The four statements go to ExecuteSqlTran_1 in list order, which is the order
                    // the Guid dependency above requires.
                    _db.ExecuteSqlTran_1(list);
                }


            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 检查班次班别是否已存在
        /// </summary>
        /// <param name="ShiftGuid"></param>
        /// <param name="ShiftName"></param>
        /// <returns></returns>
        public bool isShiftNameExisting(string ShiftGuid, string ShiftName)
        {
            try
            {
                StringBuilder sql = new StringBuilder();

                sql.AppendLine(" select COUNT(id) from t_BAS_ShiftsEntry ");
                // Names are checked within one shift only; the same ShiftName under another
                // ShiftGuid is not counted.
                sql.AppendLine(string.Format(" where ShiftGuid='{0}' and ShiftName='{1}'", SqlText(ShiftGuid), SqlText(ShiftName)));

                return int.Parse(_db.ExecuteScalar(sql.ToString()).ToString()) > 0;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 添加班次班别
        /// </summary>
        /// <param name="sem"></param>
        public void AddShiftEntry(ShiftsEntryModel sem)
        {
            try
            {
                StringBuilder sql = new StringBuilder();

                sql.AppendLine(" insert into t_BAS_ShiftsEntry");
                sql.AppendLine(" ([ShiftGuid],[ShiftName],StartTime,EndTime,StartTimeMinutes,EndTimeMinutes,IsMorrow,GroupNo)");
                // Times, names and GroupNo are quoted text, the minute counts are written as bare
                // numbers, and IsMorrow becomes 1 or 0.
                sql.AppendFormat(" values ('{0}','{1}','{2}','{3}',{4},{5},{6},'{7}') ",
                    SqlText(sem.ShiftGuid), SqlText(sem.ShiftName), SqlText(sem.StartTime), SqlText(sem.EndTime), sem.StartTimeMinutes, sem.EndTimeMinutes, sem.IsMorrow ? 1 : 0, SqlText(sem.GroupNo));

                _db.ExecuteNonQuery(sql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 删除班次班别
        /// </summary>
        public void DeleteShiftEntry(string ShiftEntryID)
        {
            try
            {
                StringBuilder sql = new StringBuilder();

                sql.AppendFormat(" delete from t_BAS_ShiftsEntry where [id]= '{0}'", SqlText(ShiftEntryID));

                _db.ExecuteNonQuery(sql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 保存班次班别
        /// </summary>
        public void SaveShiftEntry(List<AutoScale.Model.ShiftsEntryModel> ShiftEntryList)
        {
            try
            {
                StringBuilder sql = new StringBuilder();
                ArrayList sqlList = new ArrayList();

                // Builds one UPDATE per model, keyed by its ID, and sends them all together
                // through ExecuteSqlTran. An empty list leaves sqlList empty.
                foreach (AutoScale.Model.ShiftsEntryModel sem in ShiftEntryList)
                {
                    sql.Clear();

                    sql.AppendLine(" UPDATE t_BAS_ShiftsEntry");
                    sql.AppendLine(string.Format(" SET ShiftName='{0}' ", SqlText(sem.ShiftName)));
                    sql.AppendLine(string.Format(" , StartTime='{0}' ", SqlText(sem.StartTime)));
                    sql.AppendLine(string.Format(" , EndTime='{0}' ", SqlText(sem.EndTime)));
                    // Unlike AddShiftEntry, the minute counts and IsMorrow are written as quoted
                    // text here. The bool goes through ToString, so IsMorrow is sent as 'True' or
                    // 'False' and left to the server to convert.
                    sql.AppendLine(string.Format(" , StartTimeMinutes='{0}' ", SqlText(sem.StartTimeMinutes)));
                    sql.AppendLine(string.Format(" , EndTimeMinutes='{0}' ", SqlText(sem.EndTimeMinutes)));
                    sql.AppendLine(string.Format(" , IsMorrow='{0}' ", SqlText(sem.IsMorrow)));
                    sql.AppendLine(string.Format(" , GroupNo='{0}' ", SqlText(sem.GroupNo)));

                    // The row is chosen by sem.ID; the slot's ShiftGuid is not changed.
                    sql.AppendLine(string.Format(" WHERE id={0}", sem.ID));

                    sqlList.Add(sql.ToString());
                }

                _db.ExecuteSqlTran(sqlList);

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 通过日期获取班次班别
        /// </summary>
        /// <returns></returns>
        public DataTable GetShiftEntryByDate()
        {
            try
            {
                StringBuilder sql = new StringBuilder();

                sql.AppendLine(" select * from ");
                sql.AppendLine(" (");
                // The first SELECT adds one blank row with ShiftID and id of 0, which the outer
                // order by puts ahead of shifts with higher ids. UNION also drops duplicate rows.
                sql.AppendLine("	 select '' ShiftGuid,0 ShiftID,'' ShiftNo, 0 id,'' ShiftName,'' StartTime,'' EndTime,0 StartTimeMinutes,0 EndTimeMinutes");
                sql.AppendLine("	 union");
                // ShiftName is shown as ShiftNo-ShiftName, so shift D with slot Night gives
                // D-Night. The left join keeps active shifts that have no slots.
                sql.AppendLine("	 select t2.ShiftGuid,t1.id ShiftID,t1.ShiftNo,t2.id, (t1.ShiftNo + '-' + t2.ShiftName) ShiftName,t2.StartTime,t2.EndTime,t2.StartTimeMinutes,t2.EndTimeMinutes ");
                sql.AppendLine("	 from t_BAS_Shifts t1");
                sql.AppendLine("	 left join t_BAS_ShiftsEntry t2");
                sql.AppendLine("	 on t2.ShiftGuid=t1.[Guid]");
                sql.AppendLine("	 where t1.IsEffect=1");
                if (Mtd.IntegratedDbMode)
                    sql.AppendLine(string.Format(" and t1.Corp='{0}' and t1.MachineID={1}", Mtd.BU_Code, Mtd.MachineID));//集成模式下，区分公司，区分机台
                sql.AppendLine(" ) a");
                sql.AppendLine(" order by ShiftID, id");

                return _db.ExecuteDataTable(sql.ToString());
            }
            catch
            {
                throw;
            }
        }

        //提供当前时间的班次名称
        public string GetShiftNameByCurTime()
        {
            try
            {
                StringBuilder sql = new StringBuilder();

                // ISNULL takes the same-day match first and falls back to the next-day match.
                sql.AppendLine(" select ISNULL(t2.ShiftName,t3.ShiftName)  ShiftName ");
                sql.AppendLine(" from");
                sql.AppendLine(" (");
                sql.AppendLine("	  select [Guid] ,IsEffect");
                // ShiftTime is minutes since midnight on the server clock. Style 24 gives
                // hh:mi:ss, e.g. 07:30:15. The first part reads the characters before the first
                // colon (07), and the second reads the two before the colon in the last five
                // characters (30), so 7*60+30 = 450.
                sql.AppendLine("	  ,(cast(substring(convert(varchar(20),getdate(),24),0,charindex(':',left(convert(varchar(20),getdate(),24),3))) as int)*60");
                sql.AppendLine("	  +cast(substring(right(convert(varchar(20),getdate(),24),5),0,charindex(':',right(convert(varchar(20),getdate(),24),5))) as int) ) ShiftTime ");
                // Only active shifts count, in integrated mode this company's and machine's.
                sql.AppendLine("	  from [t_BAS_Shifts] t1 where IsEffect=1");
                if (Mtd.IntegratedDbMode)
                    sql.AppendLine(string.Format("	  and Corp='{0}' and MachineID={1}", SqlText(Mtd.BU_Code), Mtd.MachineID));//集成模式下，区分公司，区分机台
                sql.AppendLine("	) t1");
                // Slot times come from the history copies, so only what was snapshotted at the
                // last activation counts.
                sql.AppendLine("	left join [t_BAS_ShiftsEntryHistory] t2");
                // A slot holds its start minute but not its end minute, so the minute a shift
                // begins belongs to it and not to the one before.
                sql.AppendLine("	on t2.ShiftGuid =t1.[Guid] and    t2.StartTimeMinutes <= t1.ShiftTime and t1.ShiftTime < t2.EndTimeMinutes");
                sql.AppendLine(" left join [t_BAS_ShiftsEntryHistory] t3");
                // The second join adds a day so that slots running past midnight still match. A
                // slot stored as 1320 to 1860 (22:00 to 07:00) does not hold 120 at 02:00, but it
                // holds 120+1440 = 1560.
                sql.AppendLine(" on t3.ShiftGuid =t1.[Guid] and t3.StartTimeMinutes <= t1.ShiftTime+1440 and t1.ShiftTime+1440 < t3.EndTimeMinutes");
                // Shifts with no slot at this time are left out, so the first row is a match.
                sql.AppendLine(" where ISNULL(t2.ShiftName,t3.ShiftName) is not null");

                // Only the first row's name is returned; with none (no shift at this time, or an
                // empty table) the name is empty.
                return Convert.ToString(_db.ExecuteScalar(sql.ToString()));
            }
            catch
            {
                throw;
            }
        }

    }
}
