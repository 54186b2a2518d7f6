/*
 * Reads and adjusts bucket stock in the LineInventory database, choosing between two SQL forms by
 * Common.Mtd.IntegratedDbMode. Without that mode the tables are reached through the linked server
 * Tanks; with it they are read directly and limited to MachineID 0. GetBucketStock sums valid
 * stock movements per bucket, and SaveBucketStockAdjustment writes adjustment rows keyed by the
 * same area and bucket.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;

using dbHelper;
using AutoScale.Model;
using System.Collections.Generic;

namespace AutoScale.DAL.AWS
{
    public class D_BucketStockAdjust
    {
        private DB _db;
        public D_BucketStockAdjust()
        {
            _db = new DB();
        }

        public D_BucketStockAdjust(string connStr, string dbIp)
        {
            _db = new DB(connStr, dbIp);
        }

        private static string SqlEsc(object value)
        {
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// 取得料槽库存信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetBucketStock()
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                if (!Common.Mtd.IntegratedDbMode)
                {
                    // Only buckets with a material assigned are listed; buckets with no stock rows
                    // get Qty 0 through ISNULL, and the sum is returned twice, as Qty and Qty2.
                    sbSql.AppendLine("select t1.AreaNo,t1.BucketNo,t1.MaterialNo,t3.PartName,ISNULL(t2.Qty,0) as Qty,ISNULL(t2.Qty,0) Qty2 from t_BAS_Buckets t1 ");
                    sbSql.AppendLine(" left join (select AreaNo,BucketNo,SUM(SignedQty) Qty from Tanks.LineInventory.dbo.t_BAS_BucketStock where Validflag=1 group by AreaNo,BucketNo) t2 ");
                    sbSql.AppendLine(" on t1.AreaNo=t2.AreaNo and t1.BucketNo=t2.BucketNo left join t_BAS_Parts t3 on t1.MaterialNo=t3.PartNo where t1.MaterialNo is not null and t1.MaterialNo<>'' order by AreaNo,BucketNo");
                }
                else
                {
                    // In this mode Qty and Qty2 are not wrapped in ISNULL, so a bucket with no
                    // matching stock rows returns NULL rather than 0.
                    sbSql.AppendLine("select t1.AreaNo,t1.BucketNo,t1.MaterialNo,t3.PartName,t2.Qty,t2.Qty Qty2 from [LineInventory].[dbo].t_BAS_Buckets t1 ");
                    sbSql.AppendLine(" left join (select AreaNo,BucketNo,SUM(SignedQty) Qty from LineInventory.dbo.t_BAS_BucketStock where MachineID=0 and Validflag=1 group by AreaNo,BucketNo) t2 ");
                    sbSql.AppendLine(" on t1.AreaNo=t2.AreaNo and t1.BucketNo=t2.BucketNo left join t_BAS_Parts t3 on t1.MaterialNo=t3.PartNo where t1.MaterialNo is not null and t1.MaterialNo<>'' order by AreaNo,BucketNo");
                }

                return _db.ExecuteDataTable(sbSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 保存料槽库存调整数据
        /// </summary>
        /// <param name="lt"></param>
        public void SaveBucketStockAdjustment(List<BucketStockAdjustmentModel> lt)
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                foreach (var item in lt)
                {
                    // The mode is read for each item, and the integrated form writes MachineID 0,
                    // the same machine GetBucketStock filters on.
                    if (!Common.Mtd.IntegratedDbMode)
                    {
                        // Qty, AdjustFlag and AreaNo are written as bare values without quotes, so
                        // their text must already be a valid SQL literal; only MaterialNo and
                        // BucketNo are quoted.
                        sbSql.AppendFormat("Insert into Tanks.LineInventory.dbo.t_BAS_BucketStockAdjustment(MaterialNo,BucketNo,Qty,AdjustFlag,AreaNo) VALUES('{0}','{1}',{2},{3},{4})", SqlEsc(item.MaterialNo), SqlEsc(item.BucketNo), item.Qty, item.AdjustFlag, item.AreaNo);
                    }
                    else
                    {
                        sbSql.AppendFormat("Insert into LineInventory.dbo.t_BAS_BucketStockAdjustment(MachineID,MaterialNo,BucketNo,Qty,AdjustFlag,AreaNo) VALUES(0,'{0}','{1}',{2},{3},{4})", SqlEsc(item.MaterialNo), SqlEsc(item.BucketNo), item.Qty, item.AdjustFlag, item.AreaNo);
                    }
                    // Each item runs as its own statement, so a failure partway leaves the earlier
                    // items' rows inserted; Clear keeps the builder to one statement per call.
                    _db.ExecuteNonQuery(sbSql.ToString());
                    sbSql.Clear();
                }

            }
            catch
            {
                throw;
            }
        }
    }
}
