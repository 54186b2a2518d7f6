using System.Data;
using System.Data.SqlClient;

namespace ControllerDAL
{
    /// <summary>
    /// A work order's progress on t_MFG_WorkOrder: its target and finished batches, its start and
    /// its state (1 waiting, 2 in production, 3 finished).
    /// </summary>
    public class D_WorkOrder
    {
        private readonly dbHelper.DB db;

        public D_WorkOrder(string connStr, string dbIp)
        {
            db = new dbHelper.DB(connStr, dbIp);
        }

        /// <summary>The order's TargetBatchNum, FinishBatchNum and FormulaGUID.</summary>
        public DataTable GetWorkOrder(string workOrderNo)
        {
            return db.ExecuteDataTable("select TargetBatchNum, FinishBatchNum, FormulaGUID from t_MFG_WorkOrder where WorkOrderNo=@WorkOrderNo",
                new SqlParameter("@WorkOrderNo", workOrderNo));
        }

        /// <summary>The order goes into production, started now unless it had started before.</summary>
        public void StartWorkOrder(string workOrderNo)
        {
            db.ExecuteNonQuery("update t_MFG_WorkOrder set OrderState=2, StartTime=ISNULL(StartTime, getdate()), UpdateTime=getdate() where WorkOrderNo=@WorkOrderNo",
                new SqlParameter("@WorkOrderNo", workOrderNo));
        }

        /// <summary>
        /// Records <paramref name="finishBatchNum"/> batches done: the order is finished once they
        /// reach its target; ended before it (an order put behind another), it waits again.
        /// </summary>
        public void FinishBatch(string workOrderNo, int finishBatchNum, bool ended)
        {
            db.ExecuteNonQuery("update t_MFG_WorkOrder set FinishBatchNum=@FinishBatchNum, "
                + "OrderState=case when @FinishBatchNum>=TargetBatchNum then 3 when @Ended=1 then 1 else 2 end, UpdateTime=getdate() where WorkOrderNo=@WorkOrderNo",
                new SqlParameter("@FinishBatchNum", finishBatchNum), new SqlParameter("@Ended", ended), new SqlParameter("@WorkOrderNo", workOrderNo));
        }
    }
}
