/*
 * Reads, checks, inserts and deletes rows of t_BAS_Groups by building SQL text and passing it to
 * one dbHelper.DB instance. Every caller-supplied string goes through SqlText first. When
 * Common.Mtd.IntegratedDbMode is on, reads, inserts and deletes also use Corp and MachineID, taken
 * from Common.Mtd.BU_Code and MachineID. DeleteGroups does not call CanBeDeleteGroups itself.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using AutoScale.Model;
namespace AutoScale.DAL.AWS
{
    public class D_Groups
    {
        /// <summary>
        /// Every method shares this one helper, built by whichever constructor was used.
        /// </summary>
        private dbHelper.DB _db;

        public D_Groups()
        {
            _db = new dbHelper.DB();
        }

        /// <summary>
        /// Builds the helper from the given connection string and database IP rather than with the
        /// parameterless DB constructor.
        /// </summary>
        public D_Groups(string connStr, string dbIp)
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
            // Doubles each single quote, so a'b becomes a''b and stays inside its quoted SQL
            // literal; null is returned unchanged.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        ///获取 t_BAS_Groups数据
        /// </summary>
        /// <returns></returns>
        public DataTable GetGroups()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(" select id,GroupNo,Notes");
                sb.AppendLine(" from t_BAS_Groups");
                // The filter is appended before the order by line so the where clause sits in a
                // valid position.
                if (Common.Mtd.IntegratedDbMode) sb.AppendLine(string.Format(" where Corp='{0}' and MachineID={1}", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                sb.AppendLine(" order by id ");
                return this._db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                // The bare throw rethrows with the original stack trace, so callers see the
                // helper's exceptions unchanged.
                throw;
            }
        }

        /// <summary>
        /// 判断班次是否已存在
        /// </summary>
        /// <param name="GroupNo"></param>
        /// <returns></returns>
        public bool isGroupExisting(string GroupNo)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(" select COUNT(id) from t_BAS_Groups ");
                sb.AppendLine(string.Format(" where GroupNo='{0}'", SqlText(GroupNo)));
                if (Common.Mtd.IntegratedDbMode)sb.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}",Common.Mtd.BU_Code,Common.Mtd.MachineID));
                // The COUNT comes back as an object, is turned into text and parsed; any count
                // above zero gives true, so two duplicate rows also give true.
                return int.Parse(_db.ExecuteScalar(sb.ToString()).ToString()) > 0;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 增加 t_BAS_Groups数据
        /// </summary>
        /// <param name="gm"></param>
        public void AddGroups(GroupsModel gm)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Plain mode writes only GroupNo and Notes; integrated mode also stores Corp and
                // an unquoted numeric MachineID, so later filtered reads and deletes match the
                // row.
                if(!Common.Mtd.IntegratedDbMode)
                    sb.AppendFormat("insert into t_BAS_Groups ([GroupNo],Notes) values ('{0}','{1}') ", SqlText(gm.GroupNo), SqlText(gm.Notes));
                else
                    sb.AppendFormat("insert into t_BAS_Groups ([GroupNo],Notes,[Corp],[MachineID]) values ('{0}','{1}','{2}',{3}) ", 
                        SqlText(gm.GroupNo), SqlText(gm.Notes),Common.Mtd.BU_Code,Common.Mtd.MachineID);

                _db.ExecuteNonQuery(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 判断班次是否有出现过，出现过则不能删除
        /// </summary>
        /// <param name="GroupNo"></param>
        /// <returns></returns>
        public bool CanBeDeleteGroups(string GroupNo)
        {
            try
            {
                // Both tables must have zero rows with this GroupNo; a count of 1 in either one
                // makes the result false.
                bool b1 = int.Parse(_db.ExecuteScalar("select COUNT(id) from t_BAS_ShiftsEntry where GroupNo='" + SqlText(GroupNo) + "'").ToString()) <= 0;
                bool b2 = int.Parse(_db.ExecuteScalar("select COUNT(id) from t_BAS_ShiftsEntryHistory where GroupNo='" + SqlText(GroupNo) + "'").ToString()) <= 0;
                return b1&&b2;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 删除 t_BAS_Groups数据
        /// </summary>
        /// <param name="GroupNo"></param>
        public void DeleteGroups(string GroupNo)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // AppendFormat adds no line break, so the appended " and ..." text extends the
                // same where condition.
                sb.AppendFormat(" delete from t_BAS_Groups where [GroupNo]= '{0}'", SqlText(GroupNo));
                if (Common.Mtd.IntegratedDbMode) sb.AppendLine(string.Format(" and Corp='{0}' and MachineID={1}", Common.Mtd.BU_Code, Common.Mtd.MachineID));
                _db.ExecuteNonQuery(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

    }
}
