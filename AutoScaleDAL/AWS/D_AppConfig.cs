/*
 * Reads and writes system tables for the AWS screens: configuration rows, operation log rows, and
 * the distinct logged forms shown in the current language. Each statement is built as SQL text,
 * and every string value is passed through SqlEsc and placed inside single quotes.
 * getOperationType combines a database query with the multi-language word bank held in Mtd, and
 * loads it from XML through D_WordBank_XML when it is not yet loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using AutoScale.Model;
using Common;

namespace AutoScale.DAL.AWS
{
    /// <summary>
    /// 读取AWS系统配置表
    /// </summary>
    public class D_AppConfig
    {
        private dbHelper.DB _db;

        private D_WordBank_XML d_WordBank_XML;

        public D_AppConfig()
        {
            _db = new dbHelper.DB();
            d_WordBank_XML = new D_WordBank_XML();
        }

        public D_AppConfig(string connStr, string dbIp)
        {
            _db = new dbHelper.DB(connStr, dbIp);
            d_WordBank_XML = new D_WordBank_XML(connStr, dbIp);
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. O'Neil
        /// becomes O''Neil; null becomes an empty string, so a null field is written as ''.
        /// </summary>
        private static string SqlEsc(object value)
        {
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }

        public DataTable GetAppConfig(string GroupCode)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.AppendLine(" select id,GroupCode,ConfigItem,ConfigValue,ConfigTitle,[SerialNumber],[LanguageWordCode] ");
                strSql.AppendLine(" from t_SYS_AppConfig");
                // A null, empty or blank GroupCode adds no filter and returns the rows of every
                // group.
                if (!string.IsNullOrWhiteSpace(GroupCode))
                    strSql.AppendLine(string.Format(" where GroupCode='{0}'", SqlEsc(GroupCode)));
               
                DataTable dt = _db.ExecuteDataTable(strSql.ToString());

                return dt;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 写入操作日志
        /// </summary>
        /// <param name="operationlog"></param>
        public void AddOperationLog(OperationLog operationlog)
        {

            try
            {
                StringBuilder strSql = new StringBuilder();

                strSql.AppendLine("INSERT INTO [dbo].[t_SYS_OperationLog]([OperatingForm],[OperatingType] ,[Operator] ,[OperatingObject],[Field] ,[OldValve] ,[NewValue],[OperatingTime]) VALUES(");
                // Values go in by position: OperatingContent fills the OperatingObject column, and
                // OperatingTime is written as its ToString text, so that text's format decides
                // what the database parses.
                strSql.AppendLine(string.Format(" '{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}')",
                   SqlEsc(operationlog.OperatingForm),
                   SqlEsc(operationlog.OperatingType), SqlEsc(operationlog.Operator), SqlEsc(operationlog.OperatingContent), SqlEsc(operationlog.Field), SqlEsc(operationlog.OldValve), SqlEsc(operationlog.NewValue), SqlEsc(operationlog.OperatingTime)));
                _db.ExecuteNonQuery(strSql.ToString());

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Writes one log row per item of listOper. Form, type, operator, content and time come
        /// from operationlog, while Field, OldValve and NewValue come from the item, so one action
        /// that changes several fields yields one row per field.
        /// </summary>
        public void AddOperationLogs(List<OperationLog> listOper, OperationLog operationlog)
        {

            try
            {
                StringBuilder strSql = new StringBuilder();
                List<string> strsqlLists = new List<string>();

                foreach (OperationLog item in listOper)
                {
                    strSql.Clear();
                    strSql.AppendLine("INSERT INTO [dbo].[t_SYS_OperationLog]([OperatingForm],[OperatingType] ,[Operator] ,[OperatingObject],[Field] ,[OldValve] ,[NewValue],[OperatingTime]) VALUES(");
                    strSql.AppendLine(string.Format(" '{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}')",
                       SqlEsc(operationlog.OperatingForm),
                       SqlEsc(operationlog.OperatingType), SqlEsc(operationlog.Operator), SqlEsc(operationlog.OperatingContent), SqlEsc(item.Field), SqlEsc(item.OldValve), SqlEsc(item.NewValue), SqlEsc(operationlog.OperatingTime)));
                    strsqlLists.Add(strSql.ToString());
                }

                // All statements are handed to ExecuteSqlTran in a single call; an empty listOper
                // passes an empty list.
                _db.ExecuteSqlTran(strsqlLists);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public DataTable getOperationType()
        {
            try
            {
                // When Mtd holds no word bank, it is read from Mtd.filePathWordBank into this
                // local through the ref argument.
                DataTable dtMultiLanguageWordBank = Mtd.dtMultiLanguageWordBank;
                if (dtMultiLanguageWordBank == null)
                    d_WordBank_XML._ReadXmlToDtMultiWordBank(Mtd.filePathWordBank, ref dtMultiLanguageWordBank);

                StringBuilder sbsql = new StringBuilder();
                sbsql.AppendLine("select OperatingForm from t_SYS_OperationLog group by OperatingForm ");

                //在根据虚拟表和查询前表Form关联，查询目标数据
                DataTable dtTemp = _db.ExecuteDataTable(sbsql.ToString());

                // Inner join on trimmed codes, filtered to Mtd.Language, so a logged form with no
                // word bank entry in the current language is left out; e.g. form F01 with a
                // current-language entry whose text is Stock yields the row (Stock, F01).
                var r = from O in dtTemp.AsEnumerable()
                        join L in dtMultiLanguageWordBank.AsEnumerable()
                           on O.Field<string>("OperatingForm").Trim() equals L.Field<string>("WordCode").Trim()
                        where L.Field<string>("LanguageCode").Trim() == Mtd.Language.Trim()
                        select new
                        {
                            // A null LanguageText falls back to the untrimmed form code, while
                            // OperatingFormcode is always trimmed.
                            OperatingForm = L.Field<string>("LanguageText") == null ? O.Field<string>("OperatingForm") : L.Field<string>("LanguageText"),
                            OperatingFormcode = O.Field<string>("OperatingForm").Trim()
                        };


                DataTable dtRetval = new DataTable();
                dtRetval.Columns.Add("OperatingForm");
                dtRetval.Columns.Add("OperatingFormcode");

                r.ToList().ForEach(q =>
                {
                    dtRetval.Rows.Add(q.OperatingForm, q.OperatingFormcode);
                });

                return dtRetval;
            }
            catch
            {
                throw;
            }
        }
    }
}
