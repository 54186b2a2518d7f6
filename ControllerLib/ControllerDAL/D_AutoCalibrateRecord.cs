/*
 * Writes one calibration result per call into t_MFG_AutoCalibrateRecord with a parameterized
 * insert. The connection is opened and closed within the call.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace ControllerDAL
{
    /// <summary>The records of the scale checks with standard weights (t_MFG_AutoCalibrateRecord).</summary>
    public class D_AutoCalibrateRecord
    {
        private readonly string connStr;

        public D_AutoCalibrateRecord(string connStr)
        {
            this.connStr = connStr;
        }

        /// <summary>
        /// CalibrateStartTime comes from the caller, while CheckTime is set by getdate() on the
        /// database server, so the two times can come from different clocks. A connection or insert
        /// failure propagates to the caller, and no row is written.
        /// </summary>
        public void AddRecord(int machineId, int scaleNo, short calibrateType, decimal setCheckValue, decimal actualValue, decimal tolerance, bool isPass, DateTime startTime)
        {
            using (SqlConnection conn = new SqlConnection(connStr))
            using (SqlCommand cmd = new SqlCommand("INSERT INTO t_MFG_AutoCalibrateRecord (MachineID, ScaleNo, CalibrateType, SetCheckValue, ActualValue, Tolerance, IsPass, CalibrateStartTime, CheckTime) "
                + "VALUES (@MachineID, @ScaleNo, @CalibrateType, @SetCheckValue, @ActualValue, @Tolerance, @IsPass, @CalibrateStartTime, getdate())", conn))
            {
                cmd.Parameters.Add("@MachineID", SqlDbType.Int).Value = machineId;
                cmd.Parameters.Add("@ScaleNo", SqlDbType.Int).Value = scaleNo;
                cmd.Parameters.Add("@CalibrateType", SqlDbType.SmallInt).Value = calibrateType;
                cmd.Parameters.Add("@SetCheckValue", SqlDbType.Decimal).Value = setCheckValue;
                cmd.Parameters.Add("@ActualValue", SqlDbType.Decimal).Value = actualValue;
                cmd.Parameters.Add("@Tolerance", SqlDbType.Decimal).Value = tolerance;
                cmd.Parameters.Add("@IsPass", SqlDbType.Bit).Value = isPass;
                cmd.Parameters.Add("@CalibrateStartTime", SqlDbType.DateTime).Value = startTime;
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }
    }
}
