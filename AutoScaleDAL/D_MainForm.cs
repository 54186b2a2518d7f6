/*
 * Data access for the scale's main screen. It checks a scanned material barcode against a remote
 * inventory and this machine's bucket and channel setup, books barcodes into bucket stock, writes
 * alarm rows, replaces table contents from a DataTable, and reads database file sizes. Machine
 * settings such as MachineID, ScaleType and the checking flags are read from Mtd at each call, so
 * the SQL built depends on their current values. Text values from callers pass through SqlText
 * before being placed in quoted literals.
 */
using AutoScale.Common;
using AutoScale.Model;
using dbHelper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Transactions;
namespace AutoScale.DAL
{
    public class D_MainForm
    {
        private DB _db = null;
        public D_MainForm()
        {
            _db = new DB();
        }
        public D_MainForm(string connStr, string dbIp)
        {
            _db = new DB(connStr, dbIp);
        }
        /// <summary>
        /// Escapes a value for use inside a quoted SQL string literal
        /// </summary>
        private static string SqlText(object value)
        {
            // Doubling each single quote keeps the value inside one literal: a'b becomes a''b,
            // which SQL Server reads back as a'b. Convert.ToString turns null into an empty
            // string, which gives ''.
            return Convert.ToString(value).Replace("'", "''");
        }
        /// <summary>
        /// Save data definitions to DB
        /// </summary>
        /// <param name="TableName"></param>
        /// <param name="dt"></param>
        /// <param name="sql"></param>
        /// <param name="DeleteByMachineID"></param>
        public void SaveDataTableToDB(string TableName, DataTable dt,string sql, bool DeleteByMachineID = false)
        {
            try
            {
                // The emptying and the save share one transaction, so a failed save leaves the
                // old rows in place.
                using (TransactionScope scope = new TransactionScope())
                {
                    //Clear data first, then save
                    StringBuilder sb = new StringBuilder();
                    // With false the whole table is truncated; with true only the rows for this
                    // machine's MachineID and Corp are deleted, and other machines' rows are kept.
                    if (!DeleteByMachineID)
                    {
                        // TRUNCATE removes every row and resets the identity seed.
                        sb.AppendFormat("truncate table {0}", TableName);
                        _db.ExecuteNonQuery(sb.ToString());
                    }
                    else
                    {
                        sb.AppendFormat("delete from {0} where MachineID={1} and Corp='{2}'", TableName, Mtd.MachineID, Mtd.BU_Code);
                        _db.ExecuteNonQuery(sb.ToString());
                    }
                    if (string.IsNullOrEmpty(sql))
                    {
                        // When no query is given, a select that can match no rows (where 1=0)
                        // yields the table's columns and no data.
                        _db.SaveDataTableToDB(string.Format("select * from {0} where 1=0", TableName), dt);
                    }
                    else
                    {
                        _db.SaveDataTableToDB(sql, dt);
                    }
                    // Without Complete the scope rolls back when it is disposed, which undoes both
                    // the delete and the save.
                    scope.Complete();
                }
            }
            catch
            {
                throw;
            }
        }
        public void TestDBConn()
        {
            try
            {
                _db.TestDBConn();
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Verification barcode validity
        /// </summary>
        /// <param name="BarcodeNO"></param>
        /// <returns>Errorno 91:Barcode does not exist,Errorno 92:Material not replaced storage bin,Errorno 93:Material has been scanned,Errorno 94:Material has been expired</returns>
        public List<BarcodeScanningModel> IsValidBarcode(string BarcodeNO,ref int ErrorNo)
        {
            // ErrorNo is reset first, and it stays 0 exactly when a non-empty list is returned.
            ErrorNo = 0;
            List<BarcodeScanningModel> lstModel = new List<BarcodeScanningModel>();
            BarcodeScanningModel model = new BarcodeScanningModel();
            try
            {
                StringBuilder sb = new StringBuilder();
                // The channel filter sits in the join's ON clause and not in WHERE, so bins
                // without a matching channel on this machine still come back, with ChannelType 0
                // through ISNULL. ChannelType is capped at the length of ScaleType so that it can
                // index into that string below.
                sb.AppendLine(" select t1.BeUsed,t1.ExpirationDate,ISNULL( t2.[PlcBucketNo] ,0) BucketNo,ISNULL(t3.ChannelType,0) ChannelType ");
                sb.AppendLine(" from Tanks.LineInventory.dbo.t_BAS_MaterialBarcode t1");
                sb.AppendLine(" left join t_BAS_Buckets t2 on t1.MaterialNo=t2.MaterialNo");
                sb.AppendLine(" left join t_BAS_MachineChannels t3 on t3.BucketID = t2.id ");
                sb.AppendLine(string.Format(" and t3.MachineID ={0} and t3.ChannelType <= {1}",Mtd.MachineID,Mtd.ScaleType.Length));
                sb.AppendFormat(" where t1.Barcode='{0}'",SqlText(BarcodeNO));
                DataTable dt = _db.ExecuteDataTable(sb.ToString());
                // The checks run in this order, and BeUsed and ExpirationDate are read from the
                // first row only. A used barcode is still accepted when BarcodeCheckingType is
                // "2", and an expired one when MaterialNeedExpDate is false; otherwise they give
                // 93 and 94 with an empty list.
                if(dt.Rows.Count <= 0)
                {
                    //条码不存在
                    ErrorNo = 91;
                }
                else if(!dt.Rows.Cast<DataRow>().Any(HasChannel))
                {
                    //原料未换仓
                    ErrorNo = 92;
                }
                else if(dt.Rows[0]["BeUsed"].ToString().ToUpper()=="TRUE")
                {
                    if(Mtd.BarcodeCheckingType == "2")
                    {
                        foreach (DataRow item in dt.Rows)
                        {
                            if (!HasChannel(item)) continue;
                            model = new BarcodeScanningModel();
                            //根据机台配置名称中首位自动变换
                            int txtChannelType = int.Parse(item["ChannelType"].ToString());
                            // ChannelType is a 1-based position in ScaleType. With ScaleType "PL",
                            // type 1 reads "P" and becomes 1, and type 2 reads "L" and becomes 3.
                            // Rows with type 0 were skipped by HasChannel, so Substring stays in
                            // range.
                            txtChannelType = Mtd.ScaleType.Substring(txtChannelType - 1, 1) == "P" ? 1 : 3;
                            model.ChannelType = txtChannelType;
                            model.BucketNo = int.Parse(item["BucketNo"].ToString());
                            lstModel.Add(model);
                        }
                    }
                    else
                        ErrorNo = 93;
                }
                else if(DateTime.Parse(dt.Rows[0]["ExpirationDate"].ToString())<DateTime.Now)
                {
                    if (!Mtd.MaterialNeedExpDate)
                    {
                        foreach (DataRow item in dt.Rows)
                        {
                            if (!HasChannel(item)) continue;
                            model = new BarcodeScanningModel();
                            //根据机台配置名称中首位自动变换
                            int txtChannelType = int.Parse(item["ChannelType"].ToString());
                            txtChannelType = Mtd.ScaleType.Substring(txtChannelType - 1, 1) == "P" ? 1 : 3;
                            model.ChannelType = txtChannelType;
                            model.BucketNo = int.Parse(item["BucketNo"].ToString());
                            lstModel.Add(model);
                        }
                    }
                    else
                        ErrorNo = 94;
                }
                else
                {
                    // Builds one model for each row that has both a bin and a channel, so a
                    // material stored in two bins yields two entries.
                    foreach (DataRow item in dt.Rows)
                    {
                        if (!HasChannel(item)) continue;
                        model = new BarcodeScanningModel();
                        //根据机台配置名称中首位自动变换
                        int txtChannelType = int.Parse(item["ChannelType"].ToString());
                        txtChannelType = Mtd.ScaleType.Substring(txtChannelType - 1, 1) == "P" ? 1 : 3;
                        model.ChannelType = txtChannelType;
                        model.BucketNo = int.Parse(item["BucketNo"].ToString());
                        lstModel.Add(model);
                    }
                }
            }
            catch
            {
                throw;
            }
            return lstModel;
        }
        /// <summary>
        /// A joined row names a bin of the material and a channel of this machine for it; the
        /// material's other bins come back with 0 for the one or the other.
        /// </summary>
        private static bool HasChannel(DataRow row)
        {
            return int.Parse(row["BucketNo"].ToString()) != 0 && int.Parse(row["ChannelType"].ToString()) != 0;
        }
        /// <summary>
        /// 添加报警记录
        /// </summary>
        /// <param name="am"></param>
        public void AddAlarmLog(AlarmModel am)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // AlarmTime comes from the database server's clock through getdate() and not from
                // this machine; all four text fields are escaped.
                sb.AppendFormat("insert into t_SYS_AlarmLog(AlarmGroup,AlarmTime,AlarmCode,AlarmMsg,Notes) values('{0}',getdate(),'{1}','{2}','{3}')",SqlText(am.AlarmGroup), SqlText(am.AlarmCode), SqlText(am.AlarmMsg), SqlText(am.AlarmNote));
                _db.ExecuteNonQuery(sb.ToString());
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Execute AddBarcodeToBucket
        /// </summary>
        /// <param name="mbm"></param>
        public void AddBarcodeToBucket(MaterialBarcodeModel mbm)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // The count decides between creating a new stock row and adding to the existing
                // row for this barcode.
                sb.AppendLine(string.Format("select COUNT(Barcode) from Tanks.LineInventory.dbo.t_BAS_BucketStock where Barcode='{0}'",SqlText(mbm.Barcode)));
                int RowCount = int.Parse(_db.ExecuteScalar(sb.ToString()).ToString());
                List<string> l = new List<string>();
                if (RowCount==0)
                {
                    sb.Clear();
                    sb.AppendLine("insert into Tanks.LineInventory.dbo.t_BAS_BucketStock(MaterialNo,BucketNo,Qty,SignedQty,Barcode,op1) select t1.MaterialNo,t2.BucketNo,UnitBarcodeWeight,UnitBarcodeWeight,Barcode,");
                    // Index {1} (MachineID) is not used in the text. The insert needs BeUsed=0 and
                    // a matching BucketNo; if either fails no row is added, and the barcode is then
                    // not marked used, so it can be scanned again.
                    sb.AppendLine(string.Format("'{0}' from Tanks.LineInventory.dbo.t_BAS_MaterialBarcode t1 left join t_BAS_Buckets t2 on t1.MaterialNo=t2.MaterialNo  where Barcode='{2}' and BeUsed=0 and BucketNo='{3}'",SqlText(mbm.op1),Mtd.MachineID,SqlText(mbm.Barcode),SqlText(mbm.BucketNo)));
                    int added = _db.ExecuteNonQuery(sb.ToString());
                    sb.Clear();
                    sb.AppendFormat("update Tanks.LineInventory.dbo.t_BAS_MaterialBarcode set BeUsed=1 where Barcode='{0}'",SqlText(mbm.Barcode));
                    l.Add(sb.ToString());
                    if (added > 0) _db.ExecuteNonQuery(sb.ToString());
                }
                else
                {
                    sb.Clear();
                    // A barcode already in stock adds one more unit weight. Qty 25 with
                    // UnitBarcodeWeight 25 becomes 50, and a null Qty counts as 0, which gives 25.
                    // Validflag is set back to 1, and BeUsed is neither read nor changed here.
                    sb.AppendFormat("update Tanks.LineInventory.dbo.t_BAS_BucketStock set Qty=ISNULL(Qty,0)+t1.UnitBarcodeWeight,SignedQty=ISNULL(SignedQty,0)+t1.UnitBarcodeWeight,Validflag=1 from Tanks.LineInventory.dbo.t_BAS_MaterialBarcode t1 where t_BAS_BucketStock.Barcode=t1.Barcode and t1.Barcode='{0}'",SqlText(mbm.Barcode));
                    l.Add(sb.ToString());
                    _db.ExecuteNonQuery(sb.ToString());
                }
            }
            catch
            {
                throw;
            }
        }
        public DataTable getAMMWSSize()
        {
            try
            {
                DataTable dt;
                StringBuilder sb = new StringBuilder();
                // sysfiles gives size in 8 KB pages, with one row per data or log file.
                // Multiplying by 8192/1024 gives KB, and the final /1024 gives MB, so 640 pages is
                // 5 MB.
                sb.AppendLine("select name, convert(float,size) * (8192.0/1024.0)/1024. size  from AMMWS.dbo.sysfiles");
                dt = _db.ExecuteDataTable(sb.ToString());
                return dt;
            }
            catch
            {
                throw;
            }
        }
    }
}
