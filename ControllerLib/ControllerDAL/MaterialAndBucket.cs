using System.Data;
using System.Data.SqlClient;

namespace ControllerDAL
{
    /// <summary>The bins behind a machine's scale channels.</summary>
    public class MaterialAndBucket
    {
        private readonly string connStr;
        private readonly dbHelper.DB db;

        public MaterialAndBucket()
        {
            db = new dbHelper.DB();
        }

        public MaterialAndBucket(string connStr)
        {
            this.connStr = connStr;
            db = new dbHelper.DB(connStr, null);
        }

        /// <summary>
        /// The bin on channel <paramref name="channelNo"/> of scale type <paramref name="scaleType"/>:
        /// AreaNo (counted from 0), PlcBucketNo, SharedPipeline and BucketChannel (its shared pipeline).
        /// </summary>
        public DataTable GetBucketNoForManualMode(string machineId, int scaleType, int channelNo)
        {
            return db.ExecuteDataTable(
                "select ISNULL(t2.AreaNo,0)-1 AreaNo, ISNULL(t2.PlcBucketNo,0) PlcBucketNo, CAST(ISNULL(t2.SharedPipeline,0) AS bit) SharedPipeline, ISNULL(t2.BucketChannel,'') BucketChannel "
                + "from t_BAS_MachineChannels t1 left join t_BAS_Buckets t2 on t1.BucketID=t2.id "
                + "where t1.MachineID=@MachineID and t1.ChannelType=@ChannelType and t1.ChannelNo=@ChannelNo",
                new SqlParameter("@MachineID", int.Parse(machineId)),
                new SqlParameter("@ChannelType", scaleType),
                new SqlParameter("@ChannelNo", channelNo));
        }

        /// <summary>Every channel of the machine with its bin (the data access's D_TanksConfig.GetMachineChannels).</summary>
        public DataSet GetMachineChannels(int machineId)
        {
            return (connStr == null ? new AutoScale.DAL.AWS.D_TanksConfig() : new AutoScale.DAL.AWS.D_TanksConfig(connStr, null)).GetMachineChannels(machineId);
        }
    }
}
