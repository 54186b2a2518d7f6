using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ControllerLib.Business.Enum;
using ControllerLib.Business.Model;
using ControllerLib.Business.Scales;
using ControllerModel;
using Opc.Ua.Reference.Client;
using Opc.Ua.Reference.Client.Device;
using RedisService;

namespace ControllerLib.Business.Component
{
    /// <summary>
    /// The batching machine: its scales (one per ScaleType character), the parts its kind has,
    /// the work orders it produces, and the main PLC's commands (group "SystemCommand": 1 Start,
    /// 2 Pause, 3 Restart, 4 AM) and state (group "SystemState": Auto, Remote, Running).
    /// </summary>
    public abstract class CustomMachine : IDisposable
    {
        public event Action<IOpcuaConfig, ScaleChannel> ManualWinShow;
        public event Action<WorkOrderModel> RefreshWorkOrder;
        public event Action<List<KeyValuePair<int, bool>>> RefreshScaleMetering;
        public event Action<string, int> WorkOrderBatchChange;

        protected readonly Dictionary<string, string> dicConfig;
        protected readonly List<Server> opcServices;
        protected readonly Dictionary<int, Dictionary<string, string>> AlarmLanguage;
        protected readonly Dictionary<string, Hashtable> dicLanguages;
        protected readonly int CommType;
        protected readonly ScaleChannel ScaleChannel = new ScaleChannel();
        private readonly List<IOpcuaSession> sessions = new List<IOpcuaSession>();
        /// <summary>The scales still weighing the current batch.</summary>
        private readonly HashSet<ScaleEx> weighing = new HashSet<ScaleEx>();
        private IOpcuaGroup systemCommand;
        /// <summary>The screen's thread the machine was built on; what the screens bind to changes there.</summary>
        private readonly SynchronizationContext screen = SynchronizationContext.Current;

        protected CustomMachine(Dictionary<string, string> dicConfig, List<Server> opcServices, RedisServices redisServices,
            Dictionary<int, Dictionary<string, string>> alarmLanguage, Dictionary<string, Hashtable> dicLanguages)
        {
            this.dicConfig = dicConfig ?? new Dictionary<string, string>();
            this.opcServices = opcServices ?? new List<Server>();
            RedisServices = redisServices;
            AlarmLanguage = alarmLanguage ?? new Dictionary<int, Dictionary<string, string>>();
            this.dicLanguages = dicLanguages ?? new Dictionary<string, Hashtable>();
            string commType;
            int parsed;
            CommType = this.dicConfig.TryGetValue("CommType", out commType) && int.TryParse(commType, out parsed) ? parsed : 0;
            OpcuaConfig = new OpcuaConfig { ApplicationName = "AutoScale" };

            Server main = Server(100);
            if (main != null)
            {
                IOpcuaSession session = Session(main, "Machine");
                session.ConnectComplete += status => MainConnected(session, main);
                session.Create();
            }
            CreateScales();
            foreach (Server server in this.opcServices.Where(s => s.CommType == CommType || s.Num == 1000))
                WatchAlarms(server);
            UpdateWorkOrderSchedule();
            UpdateBucketStockList();
        }

        public IOpcuaConfig OpcuaConfig { get; private set; }
        public RedisServices RedisServices { get; private set; }
        public SystemStateModel SystemState { get; } = new SystemStateModel();
        public AlarmMsgModel AlarmMsg { get; } = new AlarmMsgModel();
        /// <summary>The work orders of the day's schedule, refilled in place.</summary>
        public DataTable ScheduleModels { get; } = new DataTable();
        /// <summary>The bins that hold material, with their stock, refilled in place.</summary>
        public DataTable BucketStockModels { get; } = new DataTable();
        /// <summary>The order being produced (no WorkOrderNo while there is none); each order is filled into it.</summary>
        public WorkOrderModel CurrentWorkOrder { get; } = new WorkOrderModel();
        public List<ScaleEx> HostScales { get; } = new List<ScaleEx>();
        public ManualScanScale RubberScaleScan { get; protected set; }
        public ManualScanScale ManualScale { get; protected set; }
        public RubberScale RubberScale { get; protected set; }
        public MixerMachineModel MixerMachine { get; protected set; }
        public MixerMachineModel MixerMachine1 { get; protected set; }
        public MixerMachineModel MixerMachine2 { get; protected set; }
        public BeltingModel BeltingRealTimeValue { get; } = new BeltingModel();
        public List<WorkOrderModel> listWorkOrders { get; } = new List<WorkOrderModel>();

        /// <summary>The configured PLC of number <paramref name="num"/> for this machine's transport.</summary>
        protected Server Server(int num)
        {
            return opcServices.FirstOrDefault(s => s.Name == "1" && s.CommType == CommType && s.Num == num);
        }

        private IOpcuaSession Session(Server server, string name)
        {
            IOpcuaSession session = server.CommType == CommTypeEnum.WcfClient || server.CommType > CommTypeEnum.OpcuaClient ? (IOpcuaSession)new ZJSession(OpcuaConfig, server) : new OpcuaSession(OpcuaConfig, server, name);
            lock (sessions) sessions.Add(session);
            return session;
        }

        private static void Subscribe(IOpcuaSession session, Server server, Group group, Opc.Ua.Reference.Client.Event.ReceiveEvent.DataChangeEventHandler handler)
        {
            if (group == null || group.Items == null) return;
            if (server.CommType == CommTypeEnum.WcfClient || server.CommType > CommTypeEnum.OpcuaClient) new ZJSubscription(session, group.Items, group.Name, handler);
            else new OpcuaSubscription(session, group.Items, group.Name, handler);
        }

        private void MainConnected(IOpcuaSession session, Server main)
        {
            systemCommand = session.CreateGroup(main.Groups.FirstOrDefault(g => g.Name == "SystemCommand"));
            Subscribe(session, main, main.Groups.FirstOrDefault(g => g.Name == "BeltConveyor"), (values, handle) =>
            {
                foreach (Item item in values.Where(v => v.ResultID && v.Value is IConvertible && !(v.Value is bool)))
                {
                    double value = Convert.ToDouble(item.Value) / Math.Pow(10, item.DecimalDigit);
                    if (item.Name == "BeltSpeed") BeltingRealTimeValue.BeltSpeed = value;
                    else if (item.Name == "BeltRunTime") BeltingRealTimeValue.BeltRunTime = value;
                }
            });
            Subscribe(session, main, main.Groups.FirstOrDefault(g => g.Name == "SystemState"), (values, handle) =>
            {
                foreach (Item item in values.Where(v => v.ResultID && v.Value is bool))
                {
                    if (item.Name == "Auto") SystemState.Auto = (bool)item.Value;
                    else if (item.Name == "Remote") SystemState.Remote = (bool)item.Value;
                    else if (item.Name == "Running") SystemState.Running = (bool)item.Value;
                }
            });
        }

        /// <summary>Keeps AlarmMsg in step with the alarm bits of a PLC's "Alarm" group.</summary>
        private void WatchAlarms(Server server)
        {
            Group alarms = server.Groups.FirstOrDefault(g => g.Name == "Alarm");
            if (alarms == null || alarms.Items == null) return;
            IOpcuaSession session = Session(server, "Alarm" + server.Num);
            session.ConnectComplete += status => Subscribe(session, server, alarms, (values, handle) =>
            {
                foreach (Item item in values.Where(v => v.ResultID && v.Value is bool))
                {
                    lock (AlarmMsg.AlarmLists)
                    {
                        AlarmItem standing = AlarmMsg.AlarmLists.FirstOrDefault(a => a.ServerNum == server.Num && a.AlarmCode == item.LanguageCode);
                        if ((bool)item.Value && standing == null)
                        {
                            AlarmItem alarm = new AlarmItem { ServerNum = server.Num, AlarmCode = item.LanguageCode, AlarmMsg = AlarmText(server.Num, item), AlarmTime = DateTime.Now };
                            AlarmMsg.AlarmLists.Add(alarm);
                            LogAlarm(alarm);
                        }
                        else if (!(bool)item.Value && standing != null)
                            AlarmMsg.AlarmLists.Remove(standing);
                    }
                }
            });
            session.Create();
        }

        /// <summary>Logs a risen alarm with the order and batch in production (t_SYS_AlarmLog), in the background.</summary>
        private void LogAlarm(AlarmItem alarm)
        {
            AutoScale.Model.AlarmModel log = new AutoScale.Model.AlarmModel
            {
                AlarmGroup = alarm.ServerNum.ToString(), AlarmCode = alarm.AlarmCode, AlarmMsg = alarm.AlarmMsg, AlarmNote = alarm.AlarmMsg,
                WorkOrderNo = CurrentWorkOrder.WorkOrderNo ?? string.Empty, Batch = CurrentWorkOrder.CurrentBatch
            };
            Task.Run(() => Data(() => { MainForm().AddAlarmMsg(log); return true; }, false));
        }

        private string AlarmText(int serverNum, Item item)
        {
            Dictionary<string, string> texts;
            string text;
            if (item.LanguageCode != null && AlarmLanguage.TryGetValue(serverNum, out texts) && texts != null && texts.TryGetValue(item.LanguageCode, out text))
                return text;
            return item.Description;
        }

        /// <summary>One scale per ScaleType character: a shared-pipeline scale where SamePipeline is Y.</summary>
        private void CreateScales()
        {
            string scaleTypes = Setting("ScaleType"), samePipeline = Setting("SamePipeline");
            string[] digits = Setting("DecimalDigit").Split('-');
            Server area = Server(100);
            for (int i = 0; i < scaleTypes.Length && i < 4; i++)
            {
                Server server = Server(i + 1);
                int digit;
                ScaleAttribute attribute = new ScaleAttribute
                {
                    ScaleType = (ScaleTypeEnum)(i + 1),
                    SharedPipeline = samePipeline.Length > i && samePipeline[i] == 'Y',
                    DecimalDigit = digits.Length > i && int.TryParse(digits[i], out digit) ? digit : 2
                };
                ScaleEx scale = attribute.SharedPipeline && area != null
                    ? new ScaleSamePipeline(CurrentWorkOrder, dicConfig, attribute, OpcuaConfig, server, OpcuaConfig, area)
                    : new ScaleEx(CurrentWorkOrder, dicConfig, attribute, OpcuaConfig, server);
                scale.SectionComplete += (sender, e) => OnScreen(() => ScaleSectionComplete(sender, e));
                HostScales.Add(scale);
            }
        }

        /// <summary>Runs a change of what the screens bind to on the screen's thread, where the machine has one.</summary>
        private void OnScreen(Action change)
        {
            if (screen == null || screen == SynchronizationContext.Current) change();
            else screen.Post(o => change(), null);
        }

        private bool HasOrder
        {
            get { return !string.IsNullOrEmpty(CurrentWorkOrder.WorkOrderNo); }
        }

        /// <summary>The first section of the current batch among <paramref name="lines"/>, with its lines (all of them where <paramref name="whole"/>).</summary>
        private MeasuringSectionModel Section(List<FormulaDetailModel> lines, bool whole = false)
        {
            int section = lines.Count == 0 ? 0 : lines.Min(l => l.Section);
            MeasuringSectionModel model = new MeasuringSectionModel { WorkOrderNo = CurrentWorkOrder.WorkOrderNo, CurrentBatch = CurrentWorkOrder.CurrentBatch, Section = section };
            model.FormulaDetailModels.Fill(lines.Where(l => whole || l.Section == section));
            return model;
        }

        /// <summary>Puts the rows of <paramref name="fresh"/> in place of those the screen shows.</summary>
        private static void Refill(DataTable shown, DataTable fresh)
        {
            shown.Clear();
            shown.Merge(fresh, false, MissingSchemaAction.Add);
        }

        protected string Setting(string key)
        {
            string value;
            return dicConfig.TryGetValue(key, out value) && value != null ? value : string.Empty;
        }

        /// <summary>
        /// The rubber scale on its PLC (30) with its scan, the rubber scan and the manual scale; the
        /// one the settings use (RubberOnlyScan, ManualScaleConfig) gets the lines weighed by hand
        /// (scale 0) of each batch and checks their barcodes against the database.
        /// </summary>
        protected void CreateRubberParts()
        {
            RubberScale = new RubberScale(CurrentWorkOrder, dicConfig, new ScaleAttribute { ScaleType = ScaleTypeEnum.LiquidScale }, OpcuaConfig, Server(30));
            RubberScaleScan = new ManualScanScale(dicConfig);
            ManualScale = new ManualScanScale(dicConfig);
            foreach (ManualScanScale part in new[] { RubberScaleScan, ManualScale, RubberScale.Scan })
            {
                part.CheckBarcode = CheckBarcode;
                part.Text = Text;
            }
        }

        /// <summary>The text of a word code in the language now chosen, else the fallback.</summary>
        private string Text(string code, string fallback)
        {
            Hashtable texts;
            return dicLanguages.TryGetValue(Setting("Language"), out texts) && texts != null && texts[code] != null ? texts[code].ToString() : fallback;
        }

        /// <summary>
        /// A barcode's material and weight (t_BAS_MaterialBarcode), with what IsValidBarcode answers
        /// where FoolProofing is on (it honours BarcodeCheckingType); null for an unknown barcode.
        /// </summary>
        private BarcodeCheck CheckBarcode(string barcode)
        {
            int error = 0;
            if (MachineAttribute.FoolProofing) Data(() => new AutoScale.DAL.D_MainForm(Setting("connstring"), Setting("DBIP")).IsValidBarcode(barcode, ref error), null);
            DataTable found = Data(() => new dbHelper.DB(Setting("connstring"), Setting("DBIP")).ExecuteDataTable(
                "select MaterialNo, UnitBarcodeWeight from Tanks.LineInventory.dbo.t_BAS_MaterialBarcode where Barcode=@Barcode", new System.Data.SqlClient.SqlParameter("@Barcode", barcode)), null);
            if (found == null || found.Rows.Count == 0) return null;
            DataRow row = found.Rows[0];
            return new BarcodeCheck { ErrorNo = error, MaterialNo = Convert.ToString(row["MaterialNo"]), Weight = row["UnitBarcodeWeight"] == DBNull.Value ? 0m : Convert.ToDecimal(row["UnitBarcodeWeight"]) };
        }

        private string ConnStr()
        {
            return string.Format(Setting("connstring"), Setting("DBIP"), 15);
        }

        private AutoScale.DAL.AWS.D_MainForm MainForm()
        {
            return new AutoScale.DAL.AWS.D_MainForm(Setting("connstring"), Setting("DBIP"));
        }

        private ControllerDAL.D_WorkOrder WorkOrders()
        {
            return new ControllerDAL.D_WorkOrder(Setting("connstring"), Setting("DBIP"));
        }

        /// <summary>Runs a data-access job; without a database it is only logged.</summary>
        private static T Data<T>(Func<T> job, T fallback)
        {
            try
            {
                return job();
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.DB);
                return fallback;
            }
        }

        private void Command(int clientHandle, bool value)
        {
            Item item = systemCommand == null ? null : systemCommand.Items.FirstOrDefault(i => i.ClientHandle == clientHandle);
            if (item != null) systemCommand.AsyncWrite(new[] { new Item { NodeId = item.NodeId, ClientHandle = clientHandle, Value = value } }, clientHandle);
        }

        public void GetCurrentWorkOrder(out string workOrderNo, out int currentBatch)
        {
            workOrderNo = CurrentWorkOrder.WorkOrderNo ?? string.Empty;
            currentBatch = CurrentWorkOrder.CurrentBatch;
        }

        /// <summary>Logs the operator's changes (t_SYS_OperationLog) in the background.</summary>
        public void AddOperationLogs(string userName, string operatingForm, string operatingType, List<OperationLog> logs)
        {
            OperationLog header = new OperationLog { Operator = userName, OperatingForm = operatingForm, OperatingType = operatingType, OperatingTime = DateTime.Now };
            string connStr = ConnStr();
            Task.Run(() =>
            {
                try { new ControllerDAL.D_OperationLog(connStr).AddOperationLogs(logs, header); }
                catch (Exception ex) { Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.DB); }
            });
        }

        /// <summary>Opens the manual screen of the scales.</summary>
        public void OnManualShow()
        {
            ManualWinShow?.Invoke(OpcuaConfig, ScaleChannel);
        }

        /// <summary>
        /// Starts batching: loads the next work order when none is handed in, tells the PLC to
        /// start and gives every scale its lines of the order's first section.
        /// </summary>
        public void SystemStart()
        {
            try
            {
                if (!HasOrder)
                {
                    WorkOrderModel next = LoadNextWorkOrder();
                    if (next == null) return;
                    CurrentWorkOrder.Fill(next);
                }
                if (CurrentWorkOrder.CurrentBatch < 1) CurrentWorkOrder.CurrentBatch = 1;
                Command(1, true);
                SystemState.Running = true;
                BeginOrder();
            }
            finally
            {
                SystemState.Loading = false;
            }
        }

        /// <summary>The current order goes into production (state and start time) and its batch starts.</summary>
        private void BeginOrder()
        {
            string workOrderNo = CurrentWorkOrder.WorkOrderNo;
            Data(() => { WorkOrders().StartWorkOrder(workOrderNo); return true; }, false);
            UpdateWorkOrderSchedule();
            StartBatch();
        }

        /// <summary>Gives every scale the first section of its lines of the current batch.</summary>
        private void StartBatch()
        {
            List<KeyValuePair<int, bool>> metering = new List<KeyValuePair<int, bool>>();
            foreach (ScaleEx scale in HostScales)
            {
                scale.CurrentWorkOrder = CurrentWorkOrder;
                int scaleNo = (int)scale.ScaleProperty.ScaleType;
                List<FormulaDetailModel> lines = CurrentWorkOrder.FormulaDetailModels.Where(l => l.ScaleNo == scaleNo).ToList();
                metering.Add(new KeyValuePair<int, bool>(scaleNo, lines.Count > 0));
                if (lines.Count == 0) continue;
                lock (weighing) weighing.Add(scale);
                scale.WriteFormula(Section(lines));
            }
            ManualScanScale byHand = MachineAttribute.RubberOnlyScan ? RubberScaleScan : MachineAttribute.ManualScaleUse ? ManualScale : RubberScale?.Scan;
            byHand?.Fill(Section(CurrentWorkOrder.FormulaDetailModels.Where(l => l.ScaleNo == 0).ToList(), true));
            RefreshWorkOrder?.Invoke(CurrentWorkOrder);
            RefreshScaleMetering?.Invoke(metering);
        }

        /// <summary>
        /// Every scale has weighed the batch: it is recorded on the order; the next batch follows
        /// up to the order's target, then the next order where batching is continuous, or the
        /// machine stops.
        /// </summary>
        private void BatchComplete()
        {
            string workOrderNo = CurrentWorkOrder.WorkOrderNo;
            int finished = CurrentWorkOrder.CurrentBatch;
            bool ended = finished >= CurrentWorkOrder.TargetBatchNum;
            Data(() => { WorkOrders().FinishBatch(workOrderNo, finished, ended); return true; }, false);
            if (!ended)
            {
                CurrentWorkOrder.CurrentBatch = finished + 1;
                StartBatch();
                return;
            }
            WorkOrderModel next = MachineAttribute.IsContinuousBatch ? LoadNextWorkOrder() : null;
            CurrentWorkOrder.Fill(next ?? new WorkOrderModel());
            if (next != null)
            {
                BeginOrder();
                return;
            }
            SystemState.Running = false;
            SystemState.Paused = false;
            UpdateWorkOrderSchedule();
        }

        /// <summary>The next order of the schedule with its lines, or null when none waits.</summary>
        protected virtual WorkOrderModel LoadNextWorkOrder()
        {
            DataTable next = Data(() => MainForm().GetNextWorkOrder(), null);
            if (next == null || next.Rows.Count == 0) return null;
            string workOrderNo = next.Rows[0]["WorkOrderNo"].ToString();
            DataTable progress = Data(() => WorkOrders().GetWorkOrder(workOrderNo), null);
            WorkOrderModel order = new WorkOrderModel { WorkOrderNo = workOrderNo, CurrentBatch = 1 };
            if (progress != null && progress.Rows.Count > 0)
            {
                order.TargetBatchNum = Convert.ToInt32(progress.Rows[0]["TargetBatchNum"]);
                order.CurrentBatch = Convert.ToInt32(progress.Rows[0]["FinishBatchNum"]) + 1;
                order.FormulaGUID = Convert.ToString(progress.Rows[0]["FormulaGUID"]);
            }
            order.FormulaDetailModels.Fill(FormulaDetails(workOrderNo) ?? new List<FormulaDetailModel>());
            return order;
        }

        /// <summary>The order's lines as the database holds them now; null when they can't be read.</summary>
        private List<FormulaDetailModel> FormulaDetails(string workOrderNo)
        {
            DataTable rows = Data(() => MainForm().GetWorkingParameter(workOrderNo), null);
            DataSet channels = Data(() => new AutoScale.DAL.AWS.D_TanksConfig(Setting("connstring"), Setting("DBIP")).GetMachineChannels(MachineAttribute.MachineID), null);
            return rows == null || channels == null ? null : Lines(workOrderNo, rows, channels.Tables[0]);
        }

        /// <summary>
        /// The lines of an order from its rows (as GetWorkingParameter reads them, in weighing order),
        /// numbered from 1 in their scale's section, each with the bin and channel of its scale
        /// (ChannelType) that holds its material: the enabled one where several do.
        /// </summary>
        protected static List<FormulaDetailModel> Lines(string workOrderNo, DataTable rows, DataTable channels)
        {
            Func<object, decimal> number = v => v == DBNull.Value ? 0m : Convert.ToDecimal(v);
            Dictionary<string, int> sequences = new Dictionary<string, int>();
            List<FormulaDetailModel> lines = new List<FormulaDetailModel>();
            foreach (DataRow r in rows.Rows)
            {
                FormulaDetailModel line = new FormulaDetailModel
                {
                    WorkOrderNo = workOrderNo,
                    ScaleNo = Convert.ToInt32(r["ScaleNo"]),
                    Section = r["StepNo"] == DBNull.Value ? 1 : Convert.ToInt32(r["StepNo"]),
                    MaterialNo = Convert.ToString(r["MaterialNo"]),
                    MaterialName = r["PartName"] == DBNull.Value ? Convert.ToString(r["MaterialNo"]) : Convert.ToString(r["PartName"]),
                    SetValue = number(r["MaterialWeight"]),
                    Speed1 = number(r["Speed1"]),
                    DropDiff = number(r["DropDiff"]),
                    Tolerance = number(r["Tolerance"]),
                    Inch = number(r["Inch"])
                };
                string section = line.ScaleNo + "-" + line.Section;
                int sequence;
                sequences.TryGetValue(section, out sequence);
                line.Sequence = sequences[section] = sequence + 1;
                DataRow channel = channels.AsEnumerable()
                    .Where(c => Convert.ToInt32(c["ChannelType"]) == line.ScaleNo && Convert.ToString(c["MaterialNo"]) == line.MaterialNo)
                    .OrderByDescending(c => c["IsEnabled"] != DBNull.Value && Convert.ToBoolean(c["IsEnabled"])).FirstOrDefault();
                if (channel != null)
                {
                    line.ChannelNo = Convert.ToInt32(channel["ChannelNo"]);
                    line.AreaNo = Convert.ToInt32(channel["AreaNo"]);
                    line.BarrelNo = Convert.ToInt32(channel["PlcBucketNo"]);
                    line.BucketNo = Convert.ToString(channel["BucketNo"]);
                }
                lines.Add(line);
            }
            return lines;
        }

        /// <summary>A scale has weighed a section: its next section of the batch follows, or it is done with the batch.</summary>
        private void ScaleSectionComplete(object sender, EventArgs e)
        {
            ScaleEx scale = (ScaleEx)sender;
            lock (weighing)
                if (!HasOrder || !weighing.Contains(scale)) return;
            int scaleNo = (int)scale.ScaleProperty.ScaleType;
            List<FormulaDetailModel> next = CurrentWorkOrder.FormulaDetailModels.Where(l => l.ScaleNo == scaleNo && l.Section > scale.MeasuringSection.Section).ToList();
            if (next.Count > 0)
            {
                scale.WriteFormula(Section(next));
                return;
            }
            RefreshScaleMetering?.Invoke(new List<KeyValuePair<int, bool>> { new KeyValuePair<int, bool>(scaleNo, false) });
            bool batchDone;
            lock (weighing) batchDone = weighing.Remove(scale) && weighing.Count == 0;
            if (batchDone) BatchComplete();
        }

        /// <summary>Pauses (true) or resumes (false) batching in the PLC.</summary>
        public void Pause(bool pause)
        {
            Command(2, pause);
            SystemState.Paused = pause;
        }

        /// <summary>Resets the batching in the PLC; with <paramref name="clearWorkOrder"/> the order is dropped too.</summary>
        public void Restart(bool clearWorkOrder)
        {
            Command(3, true);
            SystemState.Running = false;
            SystemState.Paused = false;
            SystemState.Loading = false;
            lock (weighing) weighing.Clear();
            if (clearWorkOrder) CurrentWorkOrder.Fill(new WorkOrderModel());
        }

        /// <summary>Switches the machine between automatic and manual: asks the PLC for the other mode.</summary>
        public void AM()
        {
            Command(4, !SystemState.Auto);
        }

        private MixerMachineModel Mixer(int index)
        {
            return index == 0 ? MixerMachine ?? MixerMachine1 : index == 1 ? MixerMachine1 : MixerMachine2;
        }

        public void MixerStart(int mixerIndex)
        {
            Mixer(mixerIndex)?.Command(1);
        }

        public void MixerReset(int mixerIndex)
        {
            Mixer(mixerIndex)?.Command(2);
        }

        /// <summary>
        /// Makes the batches continuous (or not) and sets the order's target: the given number,
        /// or with 0 the current batch (the order ends after it). Returns the target.
        /// </summary>
        public int UpdateWorkOrderBatch(bool continuous, int targetBatchNum)
        {
            MachineAttribute.IsContinuousBatch = continuous;
            if (!HasOrder) return targetBatchNum;
            CurrentWorkOrder.TargetBatchNum = targetBatchNum > 0 ? targetBatchNum : CurrentWorkOrder.CurrentBatch;
            WorkOrderBatchChange?.Invoke(CurrentWorkOrder.WorkOrderNo, CurrentWorkOrder.TargetBatchNum);
            return CurrentWorkOrder.TargetBatchNum;
        }

        public void UpdateWorkOrder(string workOrderNo, int targetBatchNum)
        {
            Data(() => { MainForm().UpdateTargetBatchNum(workOrderNo, targetBatchNum.ToString()); return true; }, false);
        }

        /// <summary>Reads the schedule again.</summary>
        public void UpdateWorkOrderSchedule()
        {
            DataTable schedule = Data(() => MainForm().GetWorkOrderList(), null);
            if (schedule == null) return;
            Refill(ScheduleModels, schedule);
            lock (listWorkOrders)
            {
                listWorkOrders.Clear();
                listWorkOrders.AddRange(schedule.AsEnumerable().Select(r => new WorkOrderModel { WorkOrderNo = Convert.ToString(r["WorkOrderNo"]) }));
            }
            RefreshWorkOrder?.Invoke(HasOrder ? CurrentWorkOrder : null);
        }

        /// <summary>An order can be put forward while another waits in the schedule.</summary>
        public bool CanJumpOrderQueue()
        {
            DataTable next = Data(() => MainForm().GetNextWorkOrder(), null);
            return next != null && next.Rows.Count > 0;
        }

        /// <summary>The waiting order a jumping order goes ahead of.</summary>
        public string GetJumpWorkOrderNo()
        {
            DataTable next = Data(() => MainForm().GetNextWorkOrder(), null);
            return next != null && next.Rows.Count > 0 ? Convert.ToString(next.Rows[0]["WorkOrderNo"]) : string.Empty;
        }

        public void UpdateJumpState(string workOrderNo, string referenceOrder)
        {
            DataTable next = Data(() => MainForm().GetNextWorkOrder(), null);
            if (next == null || next.Rows.Count == 0) return;
            int sortId = Convert.ToInt32(next.Rows[0]["SortID"]);
            Data(() => { MainForm().UpdateSortIDForChaDan(workOrderNo, referenceOrder, sortId); return true; }, false);
        }

        /// <summary>Reads the order's formula lines again (after their parameters changed).</summary>
        public void UpdateFormulaDetail(string workOrderNo)
        {
            if (!HasOrder || CurrentWorkOrder.WorkOrderNo != workOrderNo) return;
            List<FormulaDetailModel> lines = FormulaDetails(workOrderNo);
            if (lines != null) CurrentWorkOrder.FormulaDetailModels.Fill(lines);
        }

        public void UpdateBucketStockList()
        {
            try
            {
                Refill(BucketStockModels, new AutoScale.DAL.AWS.D_BucketStockAdjust(Setting("connstring"), Setting("DBIP")).GetBucketStock());
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.DB);
            }
        }

        /// <summary>Gives the standing alarms the texts of the language now chosen.</summary>
        public void ChangeLanguage()
        {
            Dictionary<string, string> texts;
            lock (AlarmMsg.AlarmLists)
            {
                foreach (AlarmItem alarm in AlarmMsg.AlarmLists)
                {
                    if (alarm.AlarmCode != null && AlarmLanguage.TryGetValue(alarm.ServerNum, out texts) && texts != null && texts.ContainsKey(alarm.AlarmCode))
                        alarm.AlarmMsg = texts[alarm.AlarmCode];
                }
            }
        }

        /// <summary>Closes every PLC session of the machine and its parts.</summary>
        public void Dispose()
        {
            foreach (ScaleEx scale in HostScales)
            {
                if (scale is ScaleSamePipeline) ((ScaleSamePipeline)scale).Dispose();
                else scale.Dispose();
            }
            RubberScale?.Dispose();
            MixerMachine?.Dispose();
            MixerMachine1?.Dispose();
            MixerMachine2?.Dispose();
            lock (sessions)
            {
                foreach (IOpcuaSession session in sessions) session.Dispose();
                sessions.Clear();
            }
        }
    }

    /// <summary>The scales only, batching for a mixer the PC does not control.</summary>
    public class PCMachine : CustomMachine
    {
        public PCMachine(Dictionary<string, string> dicConfig, List<Server> opcServices, RedisServices redisServices, Dictionary<int, Dictionary<string, string>> alarmLanguage, Dictionary<string, Hashtable> dicLanguages)
            : base(dicConfig, opcServices, redisServices, alarmLanguage, dicLanguages)
        {
        }
    }

    /// <summary>The scales with the rubber scale, its scan and the manual scale.</summary>
    public class RubberMachine : CustomMachine
    {
        public RubberMachine(Dictionary<string, string> dicConfig, List<Server> opcServices, RedisServices redisServices, Dictionary<int, Dictionary<string, string>> alarmLanguage, Dictionary<string, Hashtable> dicLanguages)
            : base(dicConfig, opcServices, redisServices, alarmLanguage, dicLanguages)
        {
            CreateRubberParts();
        }
    }

    /// <summary>The scales with the mixer the PC controls: the internal mixer (10), or the high-speed mixer (20).</summary>
    public class ProcessMachine : CustomMachine
    {
        public ProcessMachine(Dictionary<string, string> dicConfig, List<Server> opcServices, RedisServices redisServices, Dictionary<int, Dictionary<string, string>> alarmLanguage, Dictionary<string, Hashtable> dicLanguages)
            : base(dicConfig, opcServices, redisServices, alarmLanguage, dicLanguages)
        {
            MixerMachine = new MixerMachineModel(new OpcuaConfig { ApplicationName = "Mixer" }, Server(MachineAttribute.UseAutomaticControl ? 10 : 20));
            if (MachineAttribute.ExistRubberScale) CreateRubberParts();
        }
    }

    /// <summary>The scales with a high-speed mixer on each of two lines (21 and 22).</summary>
    public class TwoHMixerMachine : CustomMachine
    {
        public TwoHMixerMachine(Dictionary<string, string> dicConfig, List<Server> opcServices, RedisServices redisServices, Dictionary<int, Dictionary<string, string>> alarmLanguage, Dictionary<string, Hashtable> dicLanguages)
            : base(dicConfig, opcServices, redisServices, alarmLanguage, dicLanguages)
        {
            MixerMachine1 = new MixerMachineModel(new OpcuaConfig { ApplicationName = "Mixer1" }, Server(21));
            MixerMachine2 = new MixerMachineModel(new OpcuaConfig { ApplicationName = "Mixer2" }, Server(22));
            if (MachineAttribute.ExistRubberScale) CreateRubberParts();
        }
    }
}
