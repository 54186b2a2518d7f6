/*
 * Saves a batch of weighing records as one unit. All rows go through one connection and one
 * transaction, and each row is inserted by its own parameterized command that is bound to that
 * transaction.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using ControllerLib.Business.Model;

namespace ControllerDAL
{
    /// <summary>Writes the weighing records (t_MFG_WeighingRecord).</summary>
    public class D_WeighingRecord
    {
        private readonly string connStr;

        public D_WeighingRecord(string connStr)
        {
            this.connStr = connStr;
        }

        /// <summary>Inserts the records in one transaction.</summary>
        public void AddWeighingRecords(List<WeighingRecordModel> records)
        {
            // WeighTime is filled by getdate() on the database server, while StartTime is sent as
            // text.
            const string sql = "INSERT INTO t_MFG_WeighingRecord (WorkOrderNo, Batch, ScaleNo, StepNo, ChannelNo, AreaNo, BucketNo, BucketGroupNo, MaterialNo, WeighingValue, StartTime, HighSpeedTime, LowSpeedTime, OperatorID, IsError, WeighTime) "
                + "VALUES (@WorkOrderNo, @Batch, @ScaleNo, @StepNo, @ChannelNo, @AreaNo, @BucketNo, @BucketGroupNo, @MaterialNo, @WeighingValue, @StartTime, @HighSpeedTime, @LowSpeedTime, @OperatorID, @IsError, getdate())";
            using (SqlConnection conn = new SqlConnection(connStr))
            {
                conn.Open();
                // If any insert throws, Commit is never reached and disposing the transaction
                // rolls it back, so either every record is written or none is.
                using (SqlTransaction tran = conn.BeginTransaction())
                {
                    // An empty list still opens the connection and commits an empty transaction.
                    foreach (WeighingRecordModel r in records)
                    {
                        using (SqlCommand cmd = new SqlCommand(sql, conn, tran))
                        {
                            // Null strings are sent as DBNull rather than as an empty text.
                            cmd.Parameters.Add("@WorkOrderNo", SqlDbType.NVarChar, 50).Value = (object)r.WorkOrderNo ?? System.DBNull.Value;
                            cmd.Parameters.Add("@Batch", SqlDbType.Int).Value = r.Batch;
                            cmd.Parameters.Add("@ScaleNo", SqlDbType.NVarChar, 10).Value = (object)r.ScaleNo ?? System.DBNull.Value;
                            cmd.Parameters.Add("@StepNo", SqlDbType.Int).Value = r.StepNo;
                            cmd.Parameters.Add("@ChannelNo", SqlDbType.Int).Value = r.ChannelNo;
                            cmd.Parameters.Add("@AreaNo", SqlDbType.Int).Value = r.AreaNo;
                            cmd.Parameters.Add("@BucketNo", SqlDbType.Int).Value = r.BucketNo;
                            cmd.Parameters.Add("@BucketGroupNo", SqlDbType.NVarChar, 50).Value = (object)r.BucketGroupNo ?? System.DBNull.Value;
                            cmd.Parameters.Add("@MaterialNo", SqlDbType.NVarChar, 50).Value = (object)r.MaterialNo ?? System.DBNull.Value;
                            // Cast to decimal to match the decimal parameter type.
                            cmd.Parameters.Add("@WeighingValue", SqlDbType.Decimal).Value = (decimal)r.WeighingValue;
                            cmd.Parameters.Add("@StartTime", SqlDbType.NVarChar, 30).Value = (object)r.StartTime ?? System.DBNull.Value;
                            cmd.Parameters.Add("@HighSpeedTime", SqlDbType.Int).Value = r.HighSpeedTime;
                            cmd.Parameters.Add("@LowSpeedTime", SqlDbType.Int).Value = r.LowSpeedTime;
                            cmd.Parameters.Add("@OperatorID", SqlDbType.NVarChar, 50).Value = (object)r.OperatorID ?? System.DBNull.Value;
                            // IsError is stored as an int, 1 or 0.
                            cmd.Parameters.Add("@IsError", SqlDbType.Int).Value = r.IsError ? 1 : 0;
                            cmd.ExecuteNonQuery();
                        }
                    }
                    tran.Commit();
                }
            }
        }
    }
}
