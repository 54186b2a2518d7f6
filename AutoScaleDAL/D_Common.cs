/*
 * Keeps a local copy of shared master data in step with a remote database reached through
 * four-part linked-server names, and sets up a per-name process-data database. A marker table
 * holds one GUID on each side. UpdateBasicDataChange stamps a new GUID into the connected
 * database's table, and IsBasicDataChange compares the local and remote GUIDs.
 * UpdateLocalBasicInformation copies parts, buckets and channel links across, and
 * UpdateLocalBasicDataChange then copies the remote GUID, so once the GUIDs match
 * IsBasicDataChange reports no change. Each instance holds its own DB helper, and any database
 * error reaches the caller instead of becoming a false result.
 */
using dbHelper;
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Text;
namespace AutoScale.DAL
{
    public class D_Common
    {
        /// <summary>
        /// The helper every query in this class runs through; it is set once by a constructor and
        /// never replaced.
        /// </summary>
        private DB _db = null;
        public D_Common()
        {
            _db = new DB();
        }
        public D_Common(string connStr, string dbIp)
        {
            _db = new DB(connStr, dbIp);
        }
        /// <summary>
        /// ExecuteScalar takes the first column of the first row: the local id of the row whose
        /// GUID equals the remote one, or 0 through ISNULL when no local row has that GUID. A value
        /// of 0 or below means the data differ and gives true, and a positive id means the two
        /// sides are in step. A null result, seen when the remote table has no row, is also treated
        /// as changed.
        /// </summary>
        public bool IsBasicDataChange()
        {
            bool isChange = false;
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(" select ISNULL(t2.id,0) id ");
                sb.AppendLine(" from Tanks2.AMMWS.dbo.t_BAS_BasicDataChange t1");
                sb.AppendLine(" left join t_BAS_BasicDataChange t2");
                sb.AppendLine(" on t1.DataChangeGUID = t2.DataChangeGUID");
                object ExistsQueryResults = _db.ExecuteScalar(sb.ToString());
                if (ExistsQueryResults != null)
                {
                    int ExistsQueryResultsValue = Convert.ToInt32(ExistsQueryResults);
                    if (ExistsQueryResultsValue <= 0)
                    {
                        isChange = true;
                    }
                    else
                    {
                        isChange = false;
                    }
                }
                else
                {
                    isChange = true;
                }
            }
            catch
            {
                throw;
            }
            return isChange;
        }
        /// <summary>
        /// First makes sure the marker table has a row, inserting one with an empty GUID when the
        /// count is 0. The update has no where clause, so every row gets the new GUID in "N"
        /// format: 32 hex digits with no hyphens. Returns true when at least one row was updated.
        /// </summary>
        public bool UpdateBasicDataChange()
        {
            bool isSuccess = false;
            try
            {
                if (int.Parse(_db.ExecuteScalar("select COUNT(*) from t_BAS_BasicDataChange").ToString()) <= 0)
                {
                    _db.ExecuteNonQuery("insert into t_BAS_BasicDataChange(DataChangeGUID) values('')");
                }
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(" update t_BAS_BasicDataChange ");
                sb.AppendLine(string.Format(" set DataChangeGUID = '{0}' ", Guid.NewGuid().ToString("N")));
                int ret = _db.ExecuteNonQuery(sb.ToString());
                if (ret > 0)
                {
                    isSuccess = true;
                }
            }
            catch
            {
                throw;
            }
            return isSuccess;
        }
        /// <summary>
        /// Same first step as UpdateBasicDataChange, then sets the local GUID to the remote one so
        /// a later IsBasicDataChange finds a match. The from list joins the two tables with no
        /// condition, so with one row on each side the local row simply takes the remote value.
        /// Returns true when a row changed.
        /// </summary>
        public bool UpdateLocalBasicDataChange()
        {
            bool isSuccess = false;
            try
            {
                if (int.Parse(_db.ExecuteScalar("select COUNT(*) from t_BAS_BasicDataChange").ToString()) <= 0)
                {
                    _db.ExecuteNonQuery("insert into t_BAS_BasicDataChange(DataChangeGUID) values('')");
                }
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(" update t_BAS_BasicDataChange ");
                sb.AppendLine(" set t_BAS_BasicDataChange.DataChangeGUID = t2.DataChangeGUID ");
                sb.AppendLine(" from t_BAS_BasicDataChange t1,Tanks2.AMMWS.dbo.t_BAS_BasicDataChange t2");
                int ret = _db.ExecuteNonQuery(sb.ToString());
                if (ret > 0)
                {
                    isSuccess = true;
                }
            }
            catch
            {
                throw;
            }
            return isSuccess;
        }
        /// <summary>
        /// Builds the sync statements in a fixed order and passes the whole list to
        /// ExecuteSqlTran_1, whose result is returned. Parts and buckets each go update, insert,
        /// delete. Channel links are reset only after the bucket delete, because the reset looks
        /// for channels whose BucketID no longer joins to any bucket row.
        /// </summary>
        public bool UpdateLocalBasicInformation()
        {
            bool isSuccess = false;
            try
            {
                ArrayList ary = new ArrayList();
                StringBuilder sb = new StringBuilder();
                //更新原料基础数据
                sb.Clear();
                // Rewrites only parts whose PartNo matches and whose EditTime differs from the
                // remote row. The remote EditTime is copied too, so the same rows are not
                // rewritten on the next run. Other columns such as Units or SafeStock keep their
                // local values.
                sb.AppendLine(" update t_BAS_Parts ");
                sb.AppendLine(" set t_BAS_Parts.PartName = t2.PartName ");
                sb.AppendLine(" ,t_BAS_Parts.UnitBarcodeWeight = t2.UnitBarcodeWeight ");
                sb.AppendLine(" ,t_BAS_Parts.UsefulLife=t2.UsefulLife ");
                sb.AppendLine(" ,t_BAS_Parts.EditTime = t2.EditTime ");
                sb.AppendLine(" from t_BAS_Parts t1,Tanks2.AMMWS.dbo.t_BAS_Parts t2 ");
                sb.AppendLine(" where t1.PartNo = t2.PartNo ");
                sb.AppendLine(" and t1.EditTime != t2.EditTime ");
                ary.Add(sb.ToString());
                //插入新增原料
                sb.Clear();
                // Adds parts present remotely but missing locally: the left join leaves t2.PartNo
                // null for exactly those PartNo values. The id column is not in the list, so local
                // ids need not equal remote ones.
                sb.AppendLine(" insert into t_BAS_Parts ");
                sb.AppendLine(" ([PartNo],[PartName],[PartClass],[Units],[UnitBagWeight] ");
                sb.AppendLine(" ,[UnitBarcodeWeight],[BarcodeFormat],[UsefulLife],[Notes],[ValidFlag] ");
                sb.AppendLine(" ,[SafeStock],[Creator],[CreateTime],[Editor],[EditTime]) ");
                sb.AppendLine(" select  ");
                sb.AppendLine("  t1.[PartNo],t1.[PartName],t1.[PartClass],t1.[Units],t1.[UnitBagWeight] ");
                sb.AppendLine(" ,t1.[UnitBarcodeWeight],t1.[BarcodeFormat],t1.[UsefulLife],t1.[Notes],t1.[ValidFlag] ");
                sb.AppendLine(" ,t1.[SafeStock],t1.[Creator],t1.[CreateTime],t1.[Editor],t1.[EditTime] ");
                sb.AppendLine(" from Tanks2.AMMWS.dbo.t_BAS_Parts t1 ");
                sb.AppendLine(" left join t_BAS_Parts t2 ");
                sb.AppendLine(" on t1.PartNo = t2.PartNo ");
                sb.AppendLine(" where t2.PartNo is null ");
                sb.AppendLine(" order by t1.id");
                ary.Add(sb.ToString());
                //删除服务器被删除原料
                sb.Clear();
                // Reverse of the insert: removes local parts whose PartNo no longer exists on the
                // remote side.
                sb.AppendLine(" delete t1  ");
                sb.AppendLine(" from t_BAS_Parts t1  ");
                sb.AppendLine(" left join Tanks2.AMMWS.dbo.t_BAS_Parts t2 ");
                sb.AppendLine(" on t1.PartNo = t2.PartNo");
                sb.AppendLine(" where t2.PartNo is null");
                ary.Add(sb.ToString());
                //更新仓位基础数据
                sb.Clear();
                // Buckets are matched on AreaNo plus BucketNo, and a row is rewritten only when
                // MaterialEditTime differs. A change to BucketGroup or PlcBucketNo alone, with the
                // same MaterialEditTime, is not copied by this statement.
                sb.AppendLine(" update t_BAS_Buckets ");
                sb.AppendLine(" set t_BAS_Buckets.BucketGroup = t2.BucketGroup ");
                sb.AppendLine(" ,t_BAS_Buckets.PlcBucketNo = t2.PlcBucketNo ");
                sb.AppendLine(" ,t_BAS_Buckets.MaterialNo=t2.MaterialNo ");
                sb.AppendLine(" ,t_BAS_Buckets.EditTime = t2.EditTime ");
                sb.AppendLine(" ,t_BAS_Buckets.MaterialEditTime = t2.MaterialEditTime ");
                sb.AppendLine(" from t_BAS_Buckets t1,Tanks2.AMMWS.dbo.t_BAS_Buckets t2 ");
                sb.AppendLine(" where t1.AreaNo = t2.AreaNo  and t1.BucketNo = t2.BucketNo ");
                sb.AppendLine(" and t1.MaterialEditTime != t2.MaterialEditTime ");
                ary.Add(sb.ToString());
                //插入新增仓位
                sb.Clear();
                // The id is not copied, so local bucket ids can differ from remote ones.
                // t_BAS_MachineChannels.BucketID refers to these local ids.
                sb.AppendLine(" insert into t_BAS_Buckets ");
                sb.AppendLine(" ([AreaNo],[BucketGroup],[BucketNo],[PlcBucketNo],[MaterialNo],[EditTime],[MaterialEditTime]) ");
                sb.AppendLine(" select  ");
                sb.AppendLine("  t1.[AreaNo],t1.[BucketGroup],t1.[BucketNo],t1.[PlcBucketNo],t1.[MaterialNo],t1.[EditTime],t1.[MaterialEditTime] ");
                sb.AppendLine(" from Tanks2.AMMWS.dbo.t_BAS_Buckets t1 ");
                sb.AppendLine(" left join t_BAS_Buckets t2 ");
                sb.AppendLine(" on t1.AreaNo = t2.AreaNo  and t1.BucketNo = t2.BucketNo ");
                sb.AppendLine(" where t2.BucketNo is null ");
                sb.AppendLine(" order by t1.id");
                ary.Add(sb.ToString());
                //删除服务器被删除的仓位
                sb.Clear();
                // Deleting a bucket can leave channels holding its old id; the next statement
                // clears those.
                sb.AppendLine(" delete t1  ");
                sb.AppendLine(" from t_BAS_Buckets t1 ");
                sb.AppendLine(" left join Tanks2.AMMWS.dbo.t_BAS_Buckets t2 ");
                sb.AppendLine(" on t1.AreaNo = t2.AreaNo  and t1.BucketNo = t2.BucketNo ");
                sb.AppendLine(" where t2.BucketNo is null ");
                ary.Add(sb.ToString());
                //更新仓位与机台关联
                sb.Clear();
                // A channel with BucketID above 0 whose bucket row is gone gets BucketID 0 and a
                // null EditTime. Example: a channel holding BucketID 12 after bucket 12 was
                // deleted above ends with BucketID 0. Channels already at 0 are not touched.
                sb.AppendLine("  update t_BAS_MachineChannels ");
                sb.AppendLine("  set t_BAS_MachineChannels.BucketID=0 ");
                sb.AppendLine("  ,EditTime=NULL");
                sb.AppendLine("  from t_BAS_MachineChannels t1 ");
                sb.AppendLine("  left join t_BAS_Buckets t2 ");
                sb.AppendLine("  on t1.BucketID = t2.id	");
                sb.AppendLine("  where t1.BucketID > 0 and BucketNo is null ");
                ary.Add(sb.ToString());
                //初始化通道的原料使用状态
                sb.Clear();
                sb.AppendFormat("update t_BAS_MachineChannels set IsEnabled=0");
                sb.AppendFormat("update t_BAS_MachineChannels set IsEnabled=1 from ");
                sb.AppendLine("(select ChannelType ct,MIN(ChannelNo) cn from t_BAS_MachineChannels t1 left join t_BAS_Buckets t2 on t1.BucketID=t2.id ");
                sb.AppendFormat(" where ISNULL(MaterialNo,'')<>'' ");
                sb.AppendLine(" group by ChannelType,MaterialNo) t ");
                sb.AppendLine(" where  ChannelType=ct and ChannelNo=cn");
                ary.Add(sb.ToString());
                isSuccess = _db.ExecuteSqlTran_1(ary);
            }
            catch
            {
                throw;
            }
            return isSuccess;
        }
        /// <summary>
        /// Runs two batches, and each reports through a scalar: '1' when the object already exists,
        /// '2' when this call created it. The first batch creates the database named DbName, with
        /// data and log files in a fixed folder, compatibility level 110 and simple recovery. The
        /// second creates the t_MFG_ProcessDataCollection table inside it. Returns true only when
        /// both steps give 1 or more, so calling it again for an existing database changes nothing
        /// and returns true.
        /// </summary>
        public bool CreateProcessDataBase(string DbName)
        {
            bool isSuccess = false;
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat(@"
                                USE [master]
                                
                                if exists(select * from sysdatabases where name='{0}')
	                                begin
		                                select '1'     
	                                end
                                else
	                                begin
	                                    CREATE DATABASE [{0}]
	                                        CONTAINMENT = NONE
	                                        ON  PRIMARY 
	                                    ( NAME = N'{0}', FILENAME = N'D:\Program Files\DB\{0}.mdf' , SIZE = 5120KB , MAXSIZE = UNLIMITED, FILEGROWTH = 1024KB )
	                                        LOG ON 
	                                    ( NAME = N'{0}_log', FILENAME = N'D:\Program Files\DB\{0}_log.ldf' , SIZE = 1024KB , MAXSIZE = 2048GB , FILEGROWTH = 10%)

	                                    ALTER DATABASE [{0}] SET COMPATIBILITY_LEVEL = 110

	                                    IF (1 = FULLTEXTSERVICEPROPERTY('IsFullTextInstalled'))
	                                    begin
	                                    EXEC [{0}].[dbo].[sp_fulltext_database] @action = 'enable'
	                                    end

	                                    ALTER DATABASE [{0}] SET ANSI_NULL_DEFAULT OFF
	                                    ALTER DATABASE [{0}] SET ANSI_NULLS OFF 
	                                    ALTER DATABASE [{0}] SET ANSI_PADDING OFF
	                                    ALTER DATABASE [{0}] SET ANSI_WARNINGS OFF 
	                                    ALTER DATABASE [{0}] SET ARITHABORT OFF 
	                                    ALTER DATABASE [{0}] SET AUTO_CLOSE OFF 
	                                    ALTER DATABASE [{0}] SET AUTO_CREATE_STATISTICS ON 
	                                    ALTER DATABASE [{0}] SET AUTO_SHRINK OFF 
	                                    ALTER DATABASE [{0}] SET AUTO_UPDATE_STATISTICS ON 
	                                    ALTER DATABASE [{0}] SET CURSOR_CLOSE_ON_COMMIT OFF 
	                                    ALTER DATABASE [{0}] SET CURSOR_DEFAULT  GLOBAL 
	                                    ALTER DATABASE [{0}] SET CONCAT_NULL_YIELDS_NULL OFF 
	                                    ALTER DATABASE [{0}] SET NUMERIC_ROUNDABORT OFF 
	                                    ALTER DATABASE [{0}] SET QUOTED_IDENTIFIER OFF 
	                                    ALTER DATABASE [{0}] SET RECURSIVE_TRIGGERS OFF 
	                                    ALTER DATABASE [{0}] SET  DISABLE_BROKER 
	                                    ALTER DATABASE [{0}] SET AUTO_UPDATE_STATISTICS_ASYNC OFF 
	                                    ALTER DATABASE [{0}] SET DATE_CORRELATION_OPTIMIZATION OFF 
	                                    ALTER DATABASE [{0}] SET TRUSTWORTHY OFF 
	                                    ALTER DATABASE [{0}] SET ALLOW_SNAPSHOT_ISOLATION OFF 
	                                    ALTER DATABASE [{0}] SET PARAMETERIZATION SIMPLE 
	                                    ALTER DATABASE [{0}] SET READ_COMMITTED_SNAPSHOT OFF 
	                                    ALTER DATABASE [{0}] SET HONOR_BROKER_PRIORITY OFF 
	                                    ALTER DATABASE [{0}] SET RECOVERY SIMPLE 
	                                    ALTER DATABASE [{0}] SET  MULTI_USER 
	                                    ALTER DATABASE [{0}] SET PAGE_VERIFY CHECKSUM  
	                                    ALTER DATABASE [{0}] SET DB_CHAINING OFF 
	                                    ALTER DATABASE [{0}] SET FILESTREAM( NON_TRANSACTED_ACCESS = OFF ) 
	                                    ALTER DATABASE [{0}] SET TARGET_RECOVERY_TIME = 0 SECONDS 
	                                    ALTER DATABASE [{0}] SET  READ_WRITE 

                                        select '2'

	                                end

                                ", DbName);
                // int.Parse turns the returned '1' or '2' text into the number tested below.
                object ExistsQueryResults = _db.ExecuteScalar(sb.ToString());
                int CreateDatabaseResults = int.Parse(ExistsQueryResults.ToString());
                // The table is then made sure of, whether the database was created in this call
                // (result 2) or already existed (result 1).
                if (CreateDatabaseResults >= 1)
                {
                    sb.Clear();
                    // Creates the table only when sysobjects has no object of that name. The table
                    // has a bigint identity key, a CreateTime that defaults to getdate() so
                    // inserts may omit it, and a nonclustered index on WorkOrderNo, Batch,
                    // ProcessType and AttributeID.
                    sb.AppendFormat(@"
                                USE [{0}]

                                if exists(select * from sysobjects where name='t_MFG_ProcessDataCollection')
                                begin
                                    select '1' 
                                end
                                else
                                begin
                                    CREATE TABLE [dbo].[t_MFG_ProcessDataCollection](
	                                [ID] [bigint] IDENTITY(1,1) NOT NULL,
	                                [WorkOrderNo] [nvarchar](50) NULL,
	                                [LineID] [int] NULL,
	                                [Batch] [int] NULL,
	                                [ProcessType] [int] NULL,
	                                [MachineType] [int] NULL,
	                                [AttributeID] [nvarchar](50) NULL,
	                                [AttributeName] [nvarchar](50) NULL,
	                                [AttributeValue] [nvarchar](50) NULL,
	                                [CreateTime] [datetime] NOT NULL,
	                                    CONSTRAINT [PK_t_MFG_ProcessDataCollection] PRIMARY KEY CLUSTERED 
	                                (
		                                [ID] ASC
	                                )WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	                                ) ON [PRIMARY]

	                                ALTER TABLE [dbo].[t_MFG_ProcessDataCollection] ADD  CONSTRAINT [DF_t_MFG_ProcessDataCollection_CreateTime]  DEFAULT (getdate()) FOR [CreateTime]

 
                                    CREATE NONCLUSTERED INDEX [IX_t_MFG_ProcessDataCollection] ON [dbo].[t_MFG_ProcessDataCollection]
                                    (
	                                    [WorkOrderNo] ASC,
	                                    [Batch] ASC,
	                                    [ProcessType] ASC,
	                                    [AttributeID] ASC
                                    )WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]

                                    select '2'

                                end", DbName);
                    ExistsQueryResults = _db.ExecuteScalar(sb.ToString());
                    CreateDatabaseResults = int.Parse(ExistsQueryResults.ToString());
                    if (CreateDatabaseResults >= 1)
                    {
                        isSuccess = true;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return isSuccess;
        }
        /// <summary>
        /// 获取启用用户
        /// </summary>
        /// <returns></returns>
        public DataTable GetUserNotSa()
        {
            StringBuilder sb = new StringBuilder();
            // Returns every column of t_SYS_User for users with IsValid '1', leaves out one fixed
            // account name, and sorts by UserName.
            sb.AppendLine("select * from [t_SYS_User] where IsValid = '1' and UserName != 'LanteBex' order by [UserName]");
            return _db.ExecuteDataTable(sb.ToString());
        }
    }
}
