/*
 * Manages bins (t_BAS_Buckets), the machine's weighing channels (t_BAS_MachineChannels) and which
 * bin each channel draws from. Each method picks its tables from Mtd.IntegratedDbMode: either the
 * current database's tables or those of the LineInventory database, where channel reads also
 * filter by Mtd.BU_Code. GetChannels creates a machine's channel rows from
 * t_BAS_MachineChannelsTemp the first time it finds none. SaveChannels writes grid edits back and
 * then recomputes IsEnabled, which GetMachineChannels returns with each channel's bin details.
 * Free-text values pass through SqlText before going into the SQL strings.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using AutoScale.Common;
using AutoScale.Model;
using AutoScale.Model.AWS;
using dbHelper;

namespace AutoScale.DAL.AWS
{
    public class D_TanksConfig
    {
        //构造函数
        private DB _db;
        /// <summary>
        /// Both constructors create the DB helper that every method here uses; the second passes
        /// connStr and dbIp on to DB.
        /// </summary>
        public D_TanksConfig()
        {
            _db = new DB();
        }

        public D_TanksConfig(string connStr, string dbIp)
        {
            _db = new DB(connStr, dbIp);
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlText(object value)
        {
            // Each ' becomes '' so a value stays inside its quoted literal, and null becomes empty
            // text.
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// 获取料仓
        /// </summary>
        /// <returns></returns>
        public DataTable GetTanks()
        {
            // The catch only rethrows, so callers see the original exception; most methods here
            // share this shape.
            try
            {
                // Bins are not filtered by company or machine in either mode; the list is ordered
                // by area, then by bin number.
                if(!Mtd.IntegratedDbMode)
                    return _db.ExecuteDataTable("select id,AreaNo,BucketGroup,BucketNo,PlcBucketNo,EditTime from t_BAS_Buckets order by AreaNo,BucketNo");
                else
                    return _db.ExecuteDataTable("select id,AreaNo,BucketGroup,BucketNo,PlcBucketNo,EditTime from LineInventory.dbo.t_BAS_Buckets order by AreaNo,BucketNo");
            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// Returns true when another bin (id differs from s_id) in the same BucketGroup carries a
        /// part label different from s_PartNo. For example, if bin 5 in group G holds M1-Flour,
        /// checking bin 7 with M2-Sugar returns true, while M1-Flour returns false. A bin with no
        /// matching part gets a null label, which the != test does not count.
        /// </summary>
        public bool IsBucketGroupExist(string s_id, string sBucketGroup, string s_PartNo)
        {
            try
            {
                string s_sql = "";
                if(!Mtd.IntegratedDbMode)
                {
                    // The label is MaterialNo + '-' + PartName, built by joining the part table on
                    // MaterialNo.
                    s_sql = string.Format("select COUNT(id) from (select t1.id,AreaNo,t1.BucketGroup,BucketNo,t1.MaterialNo+'-'+t2.PartName AS PartNo " +
                                          " from t_BAS_Buckets t1 " +
                                          " left join t_BAS_Parts t2 on t1.MaterialNo=t2.PartNo) tt " +
                                          "where tt.id != '{0}' and BucketGroup='{1}' and PartNo != '{2}'", SqlText(s_id), SqlText(sBucketGroup), SqlText(s_PartNo));
                    return int.Parse(_db.ExecuteScalar(s_sql).ToString()) > 0;
                }
                else
                {
                    // The integrated branch runs the same query against the LineInventory tables.
                    StringBuilder sql = new StringBuilder();
                    sql.AppendLine(" select COUNT(id) from ");
                    sql.AppendLine(" (select t1.id,AreaNo,t1.BucketGroup,BucketNo,t1.MaterialNo+'-'+t2.PartName AS PartNo");
                    sql.AppendLine(" from LineInventory.dbo.t_BAS_Buckets t1");
                    sql.AppendLine(" left join LineInventory.dbo.t_BAS_Parts t2  on t1.MaterialNo=t2.PartNo) tt");
                    sql.AppendLine(string.Format(" where tt.id != '{0}' and BucketGroup='{1}' and PartNo != '{2}'", SqlText(s_id), SqlText(sBucketGroup), SqlText(s_PartNo)));

                    return int.Parse(_db.ExecuteScalar(sql.ToString()).ToString()) > 0;
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 存在相同料仓
        /// </summary>
        /// <param name="bm"></param>
        /// <returns></returns>
        public bool IsBucketNoExist(BucketsModel bm)
        {
            try
            {
                if(!Mtd.IntegratedDbMode)
                {
                    // A bin number must be unique within its area; the same BucketNo in a
                    // different AreaNo does not count. AreaNo goes in unquoted, as a number.
                    return int.Parse(_db.ExecuteScalar("select COUNT(id) from t_BAS_Buckets where AreaNo=" + bm.AreaNo + " and BucketNo='" + SqlText(bm.BucketNo) + "'").ToString()) > 0;
                }
                else
                {
                    return int.Parse(_db.ExecuteScalar("select COUNT(id) from LineInventory.dbo.t_BAS_Buckets where AreaNo=" + bm.AreaNo + " and BucketNo='" + SqlText(bm.BucketNo) + "'").ToString()) > 0;
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 添加料仓号
        /// </summary>
        public void AddBucketNo(BucketsModel bm)
        {
            try
            {
                StringBuilder sql = new StringBuilder();
                if(!Mtd.IntegratedDbMode)
                {
                    // AreaNo and PlcBucketNo go in as bare numbers, group and bin number as quoted
                    // text; MaterialNo is not set by this insert.
                    sql.AppendFormat("insert into t_BAS_Buckets(AreaNo,BucketGroup,BucketNo,PlcBucketNo) values({0},'{1}','{2}',{3})",
                   bm.AreaNo, SqlText(bm.BucketGroup), SqlText(bm.BucketNo), bm.PlcBucketNo);
                }
                else
                {
                    sql.AppendFormat("insert into LineInventory.dbo.t_BAS_Buckets(AreaNo,BucketGroup,BucketNo,PlcBucketNo) values({0},'{1}','{2}',{3})",
                   bm.AreaNo, SqlText(bm.BucketGroup), SqlText(bm.BucketNo), bm.PlcBucketNo);
                }
               
                _db.ExecuteNonQuery(sql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 料仓是否可以删除
        /// </summary>
        /// <param name="sid"></param>
        /// <returns></returns>
        public bool BucketNoCanBeDelete(string sid)
        {
            try
            {
                if(!Mtd.IntegratedDbMode)
                {
                    // A bin can be deleted only when no channel row, for any machine, points at it
                    // through BucketID.
                    return int.Parse(_db.ExecuteScalar("select COUNT(id) from t_BAS_MachineChannels where BucketID='" + SqlText(sid) + "'").ToString()) <= 0;
                }
                else
                {
                    return int.Parse(_db.ExecuteScalar("select COUNT(id) from LineInventory.dbo.t_BAS_MachineChannels where BucketID='" + SqlText(sid) + "'").ToString()) <= 0;
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 删除料仓
        /// </summary>
        /// <param name="sid"></param>
        public void DeleteBucketNo(string sid)
        {
            try
            {
                if(!Mtd.IntegratedDbMode)
                {
                    // Deletes by id without checking references; the reference check is the
                    // separate BucketNoCanBeDelete call.
                    _db.ExecuteNonQuery("DELETE FROM t_BAS_Buckets WHERE id='" + SqlText(sid) + "'");
                }
                else
                {
                    _db.ExecuteNonQuery("DELETE FROM LineInventory.dbo.t_BAS_Buckets WHERE id='" + SqlText(sid) + "'");
                }              
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// 获取料仓通道
        /// </summary>
        /// <returns></returns>
        public DataTable GetChannels()
        {
            try
            {
                StringBuilder sql = new StringBuilder();
                if(!Mtd.IntegratedDbMode)
                {
                    // Channels are ordered by type, then by ChannelNo cast to int, so 2 comes
                    // before 10.
                    sql.AppendFormat("select id,ChannelType,ChannelNo,BucketID,EditTime,SmallFlag from t_BAS_MachineChannels where MachineID='{0}' order by ChannelType,CAST(ChannelNo AS int)", Mtd.MachineID);
                    DataTable dt = _db.ExecuteDataTable(sql.ToString());
                    if(dt.Rows.Count > 0)
                    {
                        return dt;
                    }
                    else
                    {
                        // When the machine has no channel rows yet, one row per template row is
                        // inserted with an empty BucketID and SmallFlag 0. The query is then run
                        // again so the caller gets the new rows; if the template table is empty,
                        // the result stays empty.
                        _db.ExecuteNonQuery("insert into t_BAS_MachineChannels(MachineID,ChannelType,ChannelNo,BucketID,SmallFlag) select '" + Mtd.MachineID + "',ChannelType,ChannelNo,'',0 from t_BAS_MachineChannelsTemp");
                    }
                    return _db.ExecuteDataTable(sql.ToString());

                }
                else
                {
                    sql.AppendLine(" select id,ChannelType,ChannelNo,BucketID,EditTime,SmallFlag from LineInventory.dbo.t_BAS_MachineChannels");
                    sql.AppendFormat(" where Corp='{0}' and MachineID='{1}' order by ChannelType,CAST(ChannelNo AS int)", Mtd.BU_Code, Mtd.MachineID);
                    DataTable dt = _db.ExecuteDataTable(sql.ToString());
                    if(dt.Rows.Count > 0)
                    {
                        return dt;
                    }
                    else
                    {
                        StringBuilder snq = new StringBuilder();

                        snq.AppendLine(" insert into LineInventory.dbo.t_BAS_MachineChannels(Corp,MachineID,ChannelType,ChannelNo,BucketID,SmallFlag)");
                        // In integrated mode the seeded rows also carry Corp, so the filtered
                        // query above finds them on the re-read.
                        snq.AppendLine(" select '" + Mtd.BU_Code + "','" + Mtd.MachineID + "',ChannelType,ChannelNo,'',0 from LineInventory.dbo.t_BAS_MachineChannelsTemp");
                        _db.ExecuteNonQuery(snq.ToString());
                    }
                    return _db.ExecuteDataTable(sql.ToString());
                }
                
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取某台秤的通道接线（包括秤类型，秤编号，通道号，对应料仓，PLC Tank No）
        /// </summary>
        /// <param name="MachineID"></param>
        /// <returns></returns>
        public DataSet GetMachineChannels(int MachineID)
        {
            try
            {
                StringBuilder sql = new StringBuilder();
                if (!Mtd.IntegratedDbMode)
                {
                    sql.AppendLine(" SELECT    ");
                    sql.AppendLine("        l.[MachineID] ");
                    sql.AppendLine("       ,l.[ChannelType] ");
                    sql.AppendLine("       ,l.[ChannelNo]  ");
                    sql.AppendLine("       ,l.[IsEnabled] ");
                    // AreaNo is returned one lower than stored, so area 1 becomes 0. A channel
                    // with no bin gets 0 for area and PLC number, and empty text for bin and
                    // material.
                    sql.AppendLine("       ,ISNULL((r.AreaNo-1),0) AreaNo");
                    sql.AppendLine(" 	  ,ISNULL(r.PlcBucketNo,0) PlcBucketNo ");
                    sql.AppendLine(" 	  ,ISNULL(r.BucketNo,'') BucketNo ");
                    sql.AppendLine(" 	  ,ISNULL(r.MaterialNo,'') MaterialNo ");
                    sql.AppendLine("   FROM [t_BAS_MachineChannels] l ");
                    sql.AppendLine("   left join [t_BAS_Buckets] r ");
                    sql.AppendLine("   on l.BucketID=r.id ");
                    sql.AppendLine(string.Format("   where l.MachineID={0} ", MachineID));
                }
                else
                {
                    sql.AppendLine(" SELECT    ");
                    sql.AppendLine("        l.[MachineID] ");
                    sql.AppendLine("       ,l.[ChannelType] ");
                    sql.AppendLine("       ,l.[ChannelNo]  ");
                    sql.AppendLine("       ,l.[IsEnabled] ");
                    sql.AppendLine("       ,ISNULL((r.AreaNo-1),0) AreaNo");
                    sql.AppendLine(" 	  ,ISNULL(r.PlcBucketNo,0) PlcBucketNo ");
                    sql.AppendLine(" 	  ,ISNULL(r.BucketNo,'') BucketNo ");
                    sql.AppendLine(" 	  ,ISNULL(r.MaterialNo,'') MaterialNo ");
                    sql.AppendLine("   FROM [LineInventory].[dbo].[t_BAS_MachineChannels] l ");
                    sql.AppendLine("   left join [LineInventory].[dbo].[t_BAS_Buckets] r ");
                    sql.AppendLine("   on l.BucketID=r.id ");
                    sql.AppendLine(string.Format("   where l.MachineID={0} ", MachineID));
                    // Only the integrated query also filters by Corp.
                    sql.AppendLine(string.Format("   and l.[Corp]='{0}' ", Mtd.BU_Code));
                }


                return _db.Query(sql.ToString());
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 保存通道
        /// </summary>
        public void SaveChannels(DataTable dt, DataGridView dgv)
        {
            try
            {
                // tableName prefixes the tables, so the channels are saved where GetChannels read
                // them: the shared inventory database in integrated mode, this database otherwise.
                string tableName = Mtd.IntegratedDbMode ? "LineInventory.dbo." : string.Empty;

                // The grid save runs first, before IsEnabled is recomputed from the bins linked to
                // each channel.
                _db.SaveDgvChg(string.Format("select id,ChannelType,ChannelNo,BucketID,EditTime,SmallFlag from {0}t_BAS_MachineChannels", tableName), dt, dgv);

                //IsEnabled默认取消选择
                StringBuilder sql = new StringBuilder();
                // Every channel of this machine is cleared first, so a channel no longer chosen by
                // the next update does not stay enabled.
                sql.AppendFormat("update {0}t_BAS_MachineChannels set IsEnabled=0 where MachineID={1}", tableName, Mtd.MachineID);
                if(Mtd.IntegratedDbMode)
                    sql.AppendLine(string.Format(" and Corp='{0}'", Mtd.BU_Code));//集成模式下，区分公司
                _db.ExecuteNonQuery(sql.ToString());

                //自动设置，没有选中时可以手动选择
                sql.Clear();
                // Then, for each channel type and material, the lowest ChannelNo among channels
                // whose bin holds a material is enabled. For example, if type 1 channels 3 and 5
                // both sit on bins holding M, only channel 3 gets IsEnabled=1; a channel whose bin
                // has no material stays 0.
                sql.AppendFormat("update {0}t_BAS_MachineChannels set IsEnabled=1 from ", tableName);
                sql.AppendLine(string.Format("(select ChannelType ct,MIN(ChannelNo) cn from {0}t_BAS_MachineChannels t1 left join {0}t_BAS_Buckets t2 on t1.BucketID=t2.id ", tableName));
                sql.AppendFormat("where MachineID={0} and ISNULL(MaterialNo,'')<>'' ", Mtd.MachineID);
                if(Mtd.IntegratedDbMode)
                    sql.AppendLine(string.Format(" and t1.Corp='{0}'", Mtd.BU_Code));//集成模式下，区分公司
                sql.AppendLine(" group by ChannelType,MaterialNo) t ");
                // The grouped rows are matched back to this machine's channels by type and channel
                // number.
                sql.AppendLine(string.Format(" where MachineID={0} and ChannelType=ct and ChannelNo=cn", Mtd.MachineID));
                if(Mtd.IntegratedDbMode)
                    sql.AppendLine(string.Format(" and Corp='{0}'", Mtd.BU_Code));//集成模式下，区分公司
                _db.ExecuteNonQuery(sql.ToString());

            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// 通道匹配料仓编号（下拉菜单）
        /// </summary>
        /// <returns></returns>
        public DataTable GetTanksForChannels()
        {
            try
            {
                if(!Mtd.IntegratedDbMode)
                {
                    // The first row, id 0 with empty text, gives the drop-down a blank choice.
                    // union all keeps it, and order by BucketNo sorts that empty label to the top.
                    // Other labels read AreaNo-BucketNo, e.g. 2-A1.
                    return _db.ExecuteDataTable("select 0 id,'' BucketNo union all select id,CAST(AreaNo AS varchar)+'-'+BucketNo from t_BAS_Buckets order by BucketNo");
                }
                else
                {
                    return _db.ExecuteDataTable("select 0 id,'' BucketNo union all select id,CAST(AreaNo AS varchar)+'-'+BucketNo from LineInventory.dbo.t_BAS_Buckets order by BucketNo");
                }
                
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 通道对应料仓、物料
        /// </summary>
        /// <returns></returns>
        public DataTable GetChannelsTanks()
        {
            try
            {
                StringBuilder sql = new StringBuilder();
                if(!Mtd.IntegratedDbMode)
                {
                    // Only channels whose bin holds a material are returned; MaterialName comes
                    // from the part table and is empty when no part matches.
                    sql.AppendLine(" select[MachineID],[ChannelType],[ChannelNo],[AreaNo],[BucketGroup],[BucketNo],[PlcBucketNo],isnull([MaterialNo],'') MaterialNo,isnull(PartName,'') MaterialName ");
                    sql.AppendLine(" FROM [t_BAS_MachineChannels] t1 left join [t_BAS_Buckets] t2 on t1.BucketID=t2.id ");
                    sql.AppendLine(" left join [t_BAS_Parts] t3 on t2.MaterialNo=t3.PartNo ");
                    // Outside integrated mode, channels are filtered by machine only.
                    sql.AppendLine(string.Format(" where [MachineID]={0} and ISNULL(t2.MaterialNo,'')<>'' ", Mtd.MachineID));
                }
                else
                {
                    sql.AppendLine(" select[MachineID],[ChannelType],[ChannelNo],[AreaNo],[BucketGroup],[BucketNo],[PlcBucketNo],isnull([MaterialNo],'') MaterialNo,isnull(PartName,'') MaterialName ");
                    sql.AppendLine(" FROM [LineInventory].[dbo].[t_BAS_MachineChannels] t1 left join [LineInventory].[dbo].[t_BAS_Buckets] t2 on t1.BucketID=t2.id ");
                    sql.AppendLine(" left join [LineInventory].[dbo].[t_BAS_Parts] t3 on t2.MaterialNo=t3.PartNo ");
                    sql.AppendLine(string.Format(" where [MachineID]={0} and ISNULL(t2.MaterialNo,'')<>'' ", Mtd.MachineID));
                    if(Mtd.IntegratedDbMode)
                        sql.AppendLine(string.Format(" and t1.Corp='{0}'", Mtd.BU_Code));//集成模式下，区分公司
                }
                

                


                return _db.ExecuteDataTable(sql.ToString());
            }
            catch
            {
                throw;
            }
        }

        //获取通道，料仓，数量
        public DataTable GetTanksAndQty()
        {
            try
            {
                StringBuilder sql = new StringBuilder();
                // AreaNoBucketNo joins area and bin number, e.g. 2-A1.
                sql.AppendLine(" select  ChannelType,ChannelNo,BucketID ,t2.BucketNo,(Cast(t2.AreaNo as nvarchar) + '-' + t2.BucketNo) AreaNoBucketNo,t2.PlcBucketNo ");
                sql.AppendLine(" ,t2.MaterialNo, ISNULL(t3.Qty,0) Qty ");
                // In integrated mode the channels and bins are the shared inventory database's,
                // filtered by company, as GetChannelsTanks reads them.
                string tableName = Mtd.IntegratedDbMode ? "LineInventory.dbo." : string.Empty;
                sql.AppendLine(string.Format(" from {0}t_BAS_MachineChannels  t1 ", tableName));
                sql.AppendLine(string.Format(" left join {0}t_BAS_Buckets t2 on t2.id = t1.BucketID ", tableName));
                // Stock is the sum of SignedQty over valid rows for each area and bin. It is read
                // in both modes through the four-part name Tanks.LineInventory.dbo, which SQL
                // Server resolves on the server named Tanks. Bins with no such rows get a Qty of 0
                // through ISNULL.
                sql.AppendLine(" left join (select AreaNo,BucketNo,SUM(SignedQty) Qty from Tanks.LineInventory.dbo.t_BAS_BucketStock where Validflag=1 group by AreaNo,BucketNo) t3 ");
                sql.AppendLine(" on t3.AreaNo=t2.AreaNo and t3.BucketNo=t2.BucketNo");
                // Channel types above Mtd.ScaleType.Length are left out, so with a length of 2
                // only types up to 2 are returned. Channels whose bin has no material are left out
                // too.
                sql.AppendLine(string.Format(" where MachineID='{0}' and (t2.MaterialNo is not null and t2.MaterialNo<>'') and t1.ChannelType <={1} ", Mtd.MachineID, Mtd.ScaleType.Length));
                if (Mtd.IntegratedDbMode)
                    sql.AppendLine(string.Format(" and t1.Corp='{0}'", Mtd.BU_Code));//集成模式下，区分公司
                sql.AppendLine(" order by ChannelType,CAST(ChannelNo AS int) ");

                return _db.ExecuteDataTable(sql.ToString());
            }
            catch
            {
                throw;
            }
        }




    }
}
