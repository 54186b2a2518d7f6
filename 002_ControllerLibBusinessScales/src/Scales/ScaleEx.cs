using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ControllerDAL;
using ControllerLib.Business.Model;
using Opc.Ua.Reference.Client;
using Opc.Ua.Reference.Client.Device;
using Opc.Ua.Reference.Client.Event;
using Opc.Ua.Reference.Client.Handshake;

namespace ControllerLib.Business.Scales
{
    /// <summary>
    /// A scale driven through its PLC: it downloads a formula section (group "Formula"), runs the
    /// channel and waits for the PLC's upload request (group "DataUpload": 1 Start, 2 Request),
    /// reads the weighed values (group "ConduitWeighing") and keeps the records. The kinds of
    /// scale override the steps.
    /// </summary>
    public class ScaleEx : IDisposable
    {
        public ScaleAttribute ScaleProperty { get; protected set; }
        public WorkOrderModel CurrentWorkOrder { get; set; }
        /// <summary>The section being weighed; each new section is filled into it.</summary>
        public MeasuringSectionModel MeasuringSection { get; } = new MeasuringSectionModel();

        /// <summary>The values weighed so far, newest last.</summary>
        public List<WeighingRecordModel> WeighingRealTimeValues { get; } = new List<WeighingRecordModel>();

        /// <summary>Raised when the section's weighing is done.</summary>
        public event EventHandler SectionComplete;

        protected Dictionary<string, string> SystemConfig;
        protected IOpcuaConfig OPCConfig;
        protected Server OpcServer { get; set; }
        protected IOpcuaSession OpcuaSession { get; set; }
        protected IOpcuaGroup OpcuaGroupFormula { get; set; }
        protected IOpcuaGroup OpcuaGroupDataUpload { get; set; }
        protected IOpcuaGroup OpcuaGroupConduitWeighing { get; set; }
        protected IOpcuaSubscription OpcuaDataUploadSubscription { get; set; }
        protected IPLCRequestHandshake PLCRequestHandshakeDataUpload { get; set; }
        protected Dountdown DountdownWeighing;
        protected bool isWeighingRead = true;
        protected ArrayList arrLog = new ArrayList();

        private bool connected;
        private bool formulaPending;
        private readonly HashSet<WeighingRecordModel> savedRecords = new HashSet<WeighingRecordModel>();

        public ScaleEx(WorkOrderModel CurrentWorkOrder, Dictionary<string, string> systemConfig, ScaleAttribute ScaleProperty, IOpcuaConfig OPCConfig, Server OpcServer)
        {
            this.CurrentWorkOrder = CurrentWorkOrder;
            this.SystemConfig = systemConfig ?? new Dictionary<string, string>();
            this.ScaleProperty = ScaleProperty;
            this.OPCConfig = OPCConfig;
            this.OpcServer = OpcServer;
            // The base stops the countdown before the kind of scale handles the timeout.
            DountdownWeighing = new Dountdown(5);
            DountdownWeighing.TimeElapsedComplete += args =>
            {
                DountdownWeighing.Stop();
                DountdownWeighing_TimeElapsedComplete(args);
            };
            if (OpcServer != null)
            {
                OpcuaSession = OpcServer.CommType == 0 || OpcServer.CommType >= 10
                    ? (IOpcuaSession)new ZJSession(OPCConfig, OpcServer)
                    : new OpcuaSession(OPCConfig, OpcServer, ScaleProperty.ScaleType.ToString());
                OpcuaSession.ConnectComplete += OpcuaSession_ConnectComplete;
                OpcuaSession.Create();
            }
        }

        private Group ServerGroup(string name)
        {
            return OpcServer.Groups.FirstOrDefault(g => g.Name == name);
        }

        private void OpcuaSession_ConnectComplete(bool Status)
        {
            try
            {
                OpcuaGroupFormula = OpcuaSession.CreateGroup(ServerGroup("Formula"));
                OpcuaGroupFormula.AsyncWriteComplete += (items, handle) => ONFormulaWriteComplete();

                Group upload = ServerGroup("DataUpload");
                OpcuaGroupDataUpload = OpcuaSession.CreateGroup(upload);
                PLCRequestHandshakeDataUpload = new PLCRequestHandshake(OpcuaSession, upload);
                if (upload != null && upload.Items != null)
                {
                    OpcuaDataUploadSubscription = OpcServer.CommType == 0 || OpcServer.CommType >= 10
                        ? (IOpcuaSubscription)new ZJSubscription(OpcuaSession, upload.Items, ScaleProperty.ScaleType + "DataUpload", DataUploadChange)
                        : new OpcuaSubscription(OpcuaSession, upload.Items, ScaleProperty.ScaleType + "DataUpload", DataUploadChange);
                }

                OpcuaGroupConduitWeighing = OpcuaSession.CreateGroup(ServerGroup("ConduitWeighing"));
                OpcuaGroupConduitWeighing.AsyncReadComplete += (items, handle) => OpcuaGroupConduitWeighing_AsyncReadComplete(items, handle);

                InitLoadSequence();
                lock (this)
                {
                    connected = true;
                    if (!formulaPending) return;
                    formulaPending = false;
                }
                DownloadFormula();
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Terminal);
            }
        }

        /// <summary>The PLC raised its upload request (Request, client handle 2): the weighed data is ready.</summary>
        private void DataUploadChange(Item[] values, object requestHandle)
        {
            if (values.Any(v => v.ResultID && v.ClientHandle == 2 && Equals(v.Value, true)))
                GetDataUpload();
        }

        /// <summary>
        /// Weighs <paramref name="section"/>: its lines are written to the PLC (set value per
        /// sequence) and ONFormulaWriteComplete follows; before the PLC is connected the download
        /// waits for the connection.
        /// </summary>
        public void WriteFormula(MeasuringSectionModel section)
        {
            MeasuringSection.Fill(section);
            lock (this)
            {
                if (!connected)
                {
                    formulaPending = true;
                    return;
                }
            }
            DownloadFormula();
        }

        private void DownloadFormula()
        {
            List<Item> items = new List<Item>();
            foreach (FormulaDetailModel line in MeasuringSection.FormulaDetailModels)
            {
                foreach (Item item in OpcuaGroupFormula.Items.Where(i => i.ServerHandle == line.Sequence && i.Name == "SetValue"))
                {
                    int raw = (int)Math.Round(line.SetValue * (decimal)Math.Pow(10, item.DecimalDigit));
                    item.Value = item.Byte == 2 ? (object)raw : (short)raw;
                    items.Add(item);
                }
            }
            if (items.Count > 0)
                OpcuaGroupFormula.AsyncWrite(items.ToArray(), MeasuringSection.Section);
            else
                ONFormulaWriteComplete();
        }

        /// <summary>Runs the channel: the PLC starts weighing the sequence written last (DataUpload Start).</summary>
        protected void ChanneRun()
        {
            Item start = OpcuaGroupDataUpload.Items.FirstOrDefault(i => i.ClientHandle == 1);
            if (start != null)
                OpcuaGroupDataUpload.AsyncWrite(new[] { new Item { NodeId = start.NodeId, ClientHandle = 1, Value = true } }, 1);
        }

        /// <summary>Keeps a weighed value for the screens.</summary>
        protected void AddWeighingRealTimeValue(WeighingRecordModel record)
        {
            lock (WeighingRealTimeValues) WeighingRealTimeValues.Add(record);
        }

        /// <summary>
        /// Saves the records not saved yet to t_MFG_WeighingRecord, in the background; without the
        /// connstring and DBIP settings they are only logged.
        /// </summary>
        protected void AddWeighingRecord(List<WeighingRecordModel> records)
        {
            List<WeighingRecordModel> fresh;
            lock (savedRecords) fresh = records.Where(r => savedRecords.Add(r)).ToList();
            if (fresh.Count == 0) return;
            if (!SystemConfig.ContainsKey("connstring") || !SystemConfig.ContainsKey("DBIP"))
            {
                Common.Log.GetIns().WriteReadmeLog(new ArrayList(fresh.Select(r => string.Format("{0} {1} {2} {3}", r.WorkOrderNo, r.Batch, r.MaterialNo, r.WeighingValue)).ToList()),
                    Common.Log.LogType.DB, "WeighingRecord");
                return;
            }
            string connStr = string.Format(SystemConfig["connstring"], SystemConfig["DBIP"], 15);
            Task.Run(() =>
            {
                try
                {
                    new D_WeighingRecord(connStr).AddWeighingRecords(fresh);
                }
                catch (Exception ex)
                {
                    Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.DB);
                }
            });
        }

        /// <summary>Prepares the scale's own groups once the PLC is connected.</summary>
        protected virtual void InitLoadSequence()
        {
        }

        /// <summary>The section is in the PLC; the scale starts weighing it.</summary>
        protected virtual void ONFormulaWriteComplete()
        {
        }

        /// <summary>The PLC has weighed: read what it weighed.</summary>
        protected virtual void GetDataUpload()
        {
        }

        /// <summary>Reads the weighed values of pipeline sequence <paramref name="ConduitNo"/>.</summary>
        protected virtual void GetConduitWeighing(long ConduitNo)
        {
        }

        protected virtual void OpcuaGroupConduitWeighing_AsyncReadComplete(Item[] ItemValues, object requestHandle)
        {
        }

        protected virtual void DountdownWeighing_TimeElapsedComplete(object[] ActionEventArgs)
        {
        }

        /// <summary>The section is weighed: the scale shows no material any more and the machine is told.</summary>
        protected virtual void OnReceiveUpLoadData()
        {
            ScaleProperty.TankNo = "";
            ScaleProperty.MaterialNo = "";
            ScaleProperty.MaterialName = "";
            ScaleProperty.SetValue = 0;
            ScaleProperty.BucketAsking = false;
            SectionComplete?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            DountdownWeighing.Stop();
            OpcuaSession?.Dispose();
        }
    }
}
