using System.Collections.Generic;
using System.Linq;
using ControllerModel;

namespace ControllerDAL
{
    /// <summary>Writes the operation log through the data access (003) on t_SYS_OperationLog.</summary>
    public class D_OperationLog
    {
        private readonly AutoScale.DAL.AWS.D_AppConfig appConfig;

        public D_OperationLog()
        {
            appConfig = new AutoScale.DAL.AWS.D_AppConfig();
        }

        public D_OperationLog(string connStr)
        {
            appConfig = new AutoScale.DAL.AWS.D_AppConfig(connStr, null);
        }

        /// <summary>
        /// Logs the changed fields of one operation: form, type, operator and time from
        /// <paramref name="header"/>; each item's own content where it has one, else the header's.
        /// </summary>
        public void AddOperationLogs(List<OperationLog> items, OperationLog header)
        {
            foreach (var content in items.GroupBy(i => string.IsNullOrEmpty(i.OperatingContent) ? header.OperatingContent : i.OperatingContent))
            {
                appConfig.AddOperationLogs(content.Select(i => new AutoScale.Model.OperationLog
                {
                    Field = i.Field,
                    OldValve = i.OldValue,
                    NewValue = i.NewValue
                }).ToList(), new AutoScale.Model.OperationLog
                {
                    OperatingForm = header.OperatingForm,
                    OperatingType = header.OperatingType,
                    Operator = header.Operator,
                    OperatingContent = content.Key,
                    OperatingTime = header.OperatingTime.ToString("yyyy-MM-dd HH:mm:ss")
                });
            }
        }
    }
}
