/*
 * Runs the upload-tasks stored procedure and works out how other SQL should prefix the Tanks
 * linked server, by checking whether that server points at 127.0.0.1.
 */
using System;
using System.Text;

namespace AutoScale.DAL.CommonClass
{
    public class D_Mtd
    {
        private dbHelper.DB _db;

        /// <summary>
        /// Static and reassigned by every constructor, so ExecuteUploadTasks uses the connection of
        /// the most recently created D_Mtd and needs one to exist first.
        /// </summary>
        private static dbHelper.DB db;

        public D_Mtd()
        {
            _db = new dbHelper.DB();
            db = new dbHelper.DB();
        }

        public D_Mtd(string connStr, string dbIp)
        {
            _db = new dbHelper.DB(connStr, dbIp);
            db = new dbHelper.DB(connStr, dbIp);
        }

        private static object lockf = new object();

        /// <summary>
        /// 执行上传配方任务
        /// </summary>
        public static void ExecuteUploadTasks()
        {
            try
            {
                // The lock lets only one thread in this process run the procedure at a time.
                lock (lockf)
                {
                    db.ExecuteNonQuery("EXEC p_ExecuteUploadTasks");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 跨库Tanks前缀
        /// </summary>
        /// <returns></returns>
        public string GetTanks()
        {
            string Tanks = String.Empty;
            // Each call queries sys.servers; a local Tanks gives a single space, otherwise "
            // Tanks." is returned to prefix a table name.
            if (TanksIsLocal()) { Tanks = " "; }
            else { Tanks = " Tanks."; }
            return Tanks;
        }

        /// <summary>
        /// 判断Tanks库是否为本机
        /// </summary>
        /// <returns></returns>
        public bool TanksIsLocal()
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("select data_source from sys.servers where name='Tanks'");

                object obj = _db.ExecuteScalar(strSql.ToString());
                // A missing Tanks server yields null and therefore false.
                if (obj != null && obj.ToString().Contains("127.0.0.1")) 
                { 
                    return true; 
                }
                return false;
            }
            catch
            {
                throw;
            }
        }
    }
}
