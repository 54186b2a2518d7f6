using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ControllerDAL;
using ControllerLib.Business.Enum;
using ControllerLib.Business.Model;
using Opc.Ua.Reference.Client;
using Opc.Ua.Reference.Client.Device;
using Opc.Ua.Reference.Client.Event;
using Opc.Ua.Reference.Client.Handshake;

namespace ControllerLib.Business.Scales
{
    /// <summary>
    /// A scale driven through its PLC: it downloads a formula section (group "Formula": set value
    /// and working parameters per sequence), then weighs the lines one by one in sequence: it
    /// writes the line's sequence (group "SequenceFlag"), runs the channel and waits for the PLC's
    /// upload request (group "DataUpload": 1 Start, 2 Request), reads the weighed values (group
    /// "ConduitWeighing"), and with every line weighed keeps the records and closes the section.
    /// The kinds of scale override the steps.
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

        private IOpcuaGroup sequenceGroup;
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
                OpcuaSession = OpcServer.CommType == CommTypeEnum.WcfClient || OpcServer.CommType > CommTypeEnum.OpcuaClient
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
                    OpcuaDataUploadSubscription = Subscribe(upload.Items, ScaleProperty.ScaleType + "DataUpload", DataUploadChange);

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

        /// <summary>Subscribes to the items over the scale's session (its transport's kind of subscription).</summary>
        protected IOpcuaSubscription Subscribe(List<Item> items, string name, ReceiveEvent.DataChangeEventHandler handler)
        {
            return OpcServer.CommType == CommTypeEnum.WcfClient || OpcServer.CommType > CommTypeEnum.OpcuaClient
                ? (IOpcuaSubscription)new ZJSubscription(OpcuaSession, items, name, handler)
                : new OpcuaSubscription(OpcuaSession, items, name, handler);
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
            foreach (FormulaDetailModel line in section.FormulaDetailModels)
            {
                line.MeteringEnum = MeteringEnum.WaitMetering;
                line.ActualValue = 0;
                line.AskTime = 0;
            }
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
                foreach (Item item in OpcuaGroupFormula.Items.Where(i => i.ServerHandle == line.Sequence && Parameter(line, i.Name) != null))
                {
                    int raw = (int)Math.Round(Parameter(line, item.Name).Value * (decimal)Math.Pow(10, item.DecimalDigit));
                    item.Value = item.Byte == 2 ? (object)raw : (short)raw;
                    items.Add(item);
                }
            }
            if (items.Count > 0)
                OpcuaGroupFormula.AsyncWrite(items.ToArray(), MeasuringSection.Section);
            else
                ONFormulaWriteComplete();
        }

        /// <summary>The line's value that the Formula item <paramref name="name"/> carries, or null.</summary>
        private static decimal? Parameter(FormulaDetailModel line, string name)
        {
            switch (name)
            {
                case "SetValue": return line.SetValue;
                case "Speed1": return line.Speed1;
                case "DropDiff": return line.DropDiff;
                case "Tolerance": return line.Tolerance;
                case "Inch": return line.Inch;
                default: return null;
            }
        }

        /// <summary>Runs the channel: the PLC starts weighing the sequence written last (DataUpload Start).</summary>
        protected void ChannelRun()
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
        /// Saves the records not saved yet to t_MFG_WeighingRecord, in the background, each marked
        /// IsError when its weight is outside its line's tolerance; without the connstring and
        /// DBIP settings they are only logged.
        /// </summary>
        protected void AddWeighingRecord(List<WeighingRecordModel> records)
        {
            List<WeighingRecordModel> fresh;
            lock (savedRecords) fresh = records.Where(r => savedRecords.Add(r)).ToList();
            if (fresh.Count == 0) return;
            foreach (WeighingRecordModel record in fresh)
            {
                FormulaDetailModel line = MeasuringSection.FormulaDetailModels.FirstOrDefault(l => l.MaterialNo == record.MaterialNo);
                record.IsError = line != null && Math.Abs((decimal)record.WeighingValue - line.SetValue) > line.Tolerance;
            }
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

        /// <summary>Prepares the scale's own groups once the PLC is connected: the sequence it weighs.</summary>
        protected virtual void InitLoadSequence()
        {
            sequenceGroup = OpcuaSession.CreateGroup(ServerGroup("SequenceFlag"));
            sequenceGroup.AsyncWriteComplete += (items, handle) =>
            {
                if (items.All(i => i.ResultID)) ChannelRun();
                else WriteSequence(Convert.ToInt32(handle));
            };
        }

        /// <summary>The section is in the PLC; the scale starts weighing it.</summary>
        protected virtual void ONFormulaWriteComplete()
        {
            WeighNextLine();
        }

        /// <summary>
        /// Starts the waiting line of the lowest sequence; with none left, keeps the records of the
        /// section's weighed values and closes the section.
        /// </summary>
        private void WeighNextLine()
        {
            FormulaDetailModel line = MeasuringSection.FormulaDetailModels.Where(l => l.MeteringEnum == MeteringEnum.WaitMetering).OrderBy(l => l.Sequence).FirstOrDefault();
            if (line == null)
            {
                List<WeighingRecordModel> records;
                lock (WeighingRealTimeValues)
                    records = WeighingRealTimeValues.Where(r => r.WorkOrderNo == MeasuringSection.WorkOrderNo && r.Batch == MeasuringSection.CurrentBatch && r.StepNo == MeasuringSection.Section && r.WeighingValue > 0).ToList();
                AddWeighingRecord(records);
                OnReceiveUpLoadData();
                return;
            }
            line.MeteringEnum = MeteringEnum.Metering;
            line.StartTime = DateTime.Now;
            ScaleProperty.TankNo = line.BucketNo;
            ScaleProperty.MaterialNo = line.MaterialNo;
            ScaleProperty.MaterialName = line.MaterialName;
            ScaleProperty.SetValue = (double)line.SetValue;
            WriteSequence(line.Sequence);
        }

        private void WriteSequence(int sequence)
        {
            foreach (Item item in sequenceGroup.Items) item.Value = item.Byte == 1 ? (object)(short)sequence : sequence;
            sequenceGroup.AsyncWrite(sequenceGroup.Items.ToArray(), sequence);
        }

        /// <summary>The record of a weighed line (its area counted from 1).</summary>
        private WeighingRecordModel Record(FormulaDetailModel line)
        {
            return new WeighingRecordModel
            {
                WorkOrderNo = MeasuringSection.WorkOrderNo, Batch = MeasuringSection.CurrentBatch, StepNo = MeasuringSection.Section,
                ScaleNo = ((int)ScaleProperty.ScaleType).ToString(), ChannelNo = line.ChannelNo, AreaNo = line.AreaNo + 1, BucketNo = line.BarrelNo,
                BucketGroupNo = line.BucketGroupNo, MaterialNo = line.MaterialNo, WeighingValue = (double)line.ActualValue,
                StartTime = line.StartTime.ToString("yyyy-MM-dd HH:mm:ss.fff"), HighSpeedTime = line.HighSpeedTime, LowSpeedTime = line.LowSpeedTime,
                OperatorID = Component.MachineAttribute.UserName ?? ""
            };
        }

        /// <summary>The PLC has weighed: read what it weighed for the line being weighed.</summary>
        protected virtual void GetDataUpload()
        {
            FormulaDetailModel line = MeasuringSection.FormulaDetailModels.FirstOrDefault(l => l.MeteringEnum == MeteringEnum.Metering);
            if (line != null) GetConduitWeighing(line.Sequence);
        }

        /// <summary>Reads the weighed values of pipeline sequence <paramref name="ConduitNo"/>.</summary>
        protected virtual void GetConduitWeighing(long ConduitNo)
        {
            if (!isWeighingRead) return;
            isWeighingRead = false;
            DountdownWeighing.Start();
            OpcuaGroupConduitWeighing.AsyncRead(OpcuaGroupConduitWeighing.Items.Where(i => i.ServerHandle == ConduitNo).ToArray(), ConduitNo);
        }

        /// <summary>Takes the weighed values into the line, answers the PLC and goes on with the next line.</summary>
        protected virtual void OpcuaGroupConduitWeighing_AsyncReadComplete(Item[] ItemValues, object requestHandle)
        {
            isWeighingRead = true;
            DountdownWeighing.Stop();
            if (ItemValues == null || ItemValues.Any(i => !i.ResultID))
            {
                GetDataUpload();
                return;
            }
            int sequence = Convert.ToInt32(requestHandle);
            FormulaDetailModel line = MeasuringSection.FormulaDetailModels.FirstOrDefault(l => l.Sequence == sequence && l.MeteringEnum == MeteringEnum.Metering);
            if (line == null) return;
            foreach (Item item in ItemValues)
            {
                decimal value = Convert.ToDecimal(item.Value) / (decimal)Math.Pow(10, item.DecimalDigit);
                if (item.Name == "Weight") line.ActualValue = value;
                else if (item.Name == "HighSpeed") line.HighSpeedTime = (int)value;
                else if (item.Name == "LowSpeed") line.LowSpeedTime = (int)value;
            }
            line.MeteringEnum = MeteringEnum.MeteringComplete;
            AddWeighingRealTimeValue(Record(line));
            PLCRequestHandshakeDataUpload.GetRequestOFF();
            WeighNextLine();
        }

        /// <summary>The weighed values did not come in time: read them again.</summary>
        protected virtual void DountdownWeighing_TimeElapsedComplete(object[] ActionEventArgs)
        {
            isWeighingRead = true;
            GetDataUpload();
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
