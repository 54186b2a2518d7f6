/*
 * Shows a run view of bins and their suction loaders, and lets the operator toggle bin
 * preselection and loader suction from it. On load, bin rows are read from a database query,
 * notify objects for tanks, loaders and layout rows are created and bound to the XAML elements,
 * and a session to the configured server is opened. When the session reports completion, the
 * settings group is read once, and both a settings group and a run group are subscribed. Settings
 * callbacks fill each loader's bin assignments and resize layout rows, and run callbacks update
 * live bin, loader and tank states. Button handlers build write batches against the run group, and
 * unloading disposes the session.
 */
using CommonControl;
using Common;
using ControllerDAL;
using Opc.Ua.Reference.Client.Event;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Opc.Ua.Reference.Client.Device;
using Device = Opc.Ua.Reference.Client.Device;
using AutoScale;
using ControllerLib.Business.Component;
using ComponentParts;
using Opc.Ua.Reference.Client;
using System.Data;
using ControllerLib.Business.Enum;

namespace AutoScale.Forms.SpiralSetting
{
    /// <summary>
    /// winSpiralRun.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(IWindowCompose)), ExportMetadata("name", "MI0506")]
    public partial class winSpiralRun : ComponentParts.IWindowCompose
    {
        /// <summary>
        /// The session opened in IWindowCompose_Loaded. Every group and subscription below is
        /// created from it, and IWindowCompose_Unloaded disposes it.
        /// </summary>
        protected IOpcuaSession OpcuaSession;

        /// <summary>
        /// The server entry picked on load by CommType and Num 100. Its CommType also decides which
        /// session and subscription classes are used, and its Groups list supplies the settings and
        /// run groups by name.
        /// </summary>
        protected Server OpcServer { get; set; }

        /// <summary>
        /// Subscription on the "HelixSuctionSetting" group, delivering changes to
        /// SettingChangeSubscription.
        /// </summary>
        protected IOpcuaSubscription OpcuaSettingSubscription;

        /// <summary>
        /// Subscription on the "HelixSuctionRun" group, delivering changes to
        /// RunChangeSubscription.
        /// </summary>
        protected IOpcuaSubscription OpcuaRunSubscription;

        /// <summary>
        /// Group built from the run group after connection. The four button handlers search its
        /// Items for the nodes to write and send their writes through it. A click before the
        /// connection completes finds it null and ends in that handler's catch.
        /// </summary>
        protected IOpcuaGroup OpcGroup { get; set; }

        /// <summary>
        /// Passed to the session constructors. Only the four-argument constructor sets it, so with
        /// the one-argument constructor the sessions receive null.
        /// </summary>
        private IOpcuaConfig OPCConfig { get; set; }

        /// <summary>
        /// Entries read here: "connstring" and "DBIP" build the database connection, and "CommType"
        /// selects the server. A null or empty dictionary falls back to a default data access
        /// object and CommType 0.
        /// </summary>
        private Dictionary<string, string> dicConfig;

        // 数据库视图
        private DataSet ds;
        /// <summary>
        /// 料仓设置
        /// </summary>
        private List<MachineChannel> resultMachineChannels;
        /// <summary>
        /// 料斗吸料机
        /// </summary>
        public BlowerRunNotify[] MBlowerRunNotifies { get; set; }
        /// <summary>
        /// 段仓吸料机
        /// </summary>
        public BlowerRunNotify[] ABlowerRunNotifies { get; set; }
        /// <summary>
        /// 行号控制面板
        /// </summary>
        public BlowerGridRowNotify[] BlowerGridRowNotifies { get; set; }
        /// <summary>
        /// 存储每个按钮的状态
        /// </summary>
        public BucketRunNotify[] bucketRunNotifies { get; set; }
        /// <summary>
        /// Data access object created in InitBinding. Its GetMachineChannels result fills ds.
        /// </summary>
        private  MaterialAndBucket materialAndBucket;

        /// <summary>
        /// Channel types shown as tanks, set by ReadSettingGroup_AsyncReadComplete to {1}, {2} or
        /// {1, 2}. It stays empty until that first settings read arrives.
        /// </summary>
        private int[] ArrScale = new int[] {};

        /// <summary>
        /// Allocates the notify arrays only. The objects in them are created later by InitBinding,
        /// so every slot stays null until the control loads. The fixed sizes (three loaders per
        /// family, nine layout rows, twelve tanks) are what the index arithmetic in the callbacks
        /// relies on.
        /// </summary>
        public winSpiralRun(Dictionary<string, string> dicConfig)
        {
            InitializeComponent();
            try
            {
                this.dicConfig = dicConfig;
                MBlowerRunNotifies = new BlowerRunNotify[3];
                ABlowerRunNotifies = new BlowerRunNotify[3];
                BlowerGridRowNotifies = new BlowerGridRowNotify[9];
                bucketRunNotifies = new BucketRunNotify[12];  // 料斗是12个 分成了2行 段仓是6个
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Log.LogType.IOT);
            }
        }
        /// <summary>
        /// Same allocation as the other constructor, but it also keeps the OPC configuration the
        /// sessions need. It has no try/catch, so an exception reaches the caller. The language
        /// tables passed in are not stored.
        /// </summary>
        public winSpiralRun(Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, Hashtable> dicFormLanguages, IOpcuaConfig OPCConfig)
        {
            InitializeComponent();
            this.dicConfig = dicConfig;
            this.OPCConfig = OPCConfig;
            MBlowerRunNotifies = new BlowerRunNotify[3];
            ABlowerRunNotifies = new BlowerRunNotify[3];
            BlowerGridRowNotifies = new BlowerGridRowNotify[9];
            bucketRunNotifies = new BucketRunNotify[12];  // 料斗是12个 分成了2行 段仓是6个
        }





        #region Methods

        /// <summary>
        /// 初始化数据绑定
        /// </summary>
        private void InitBinding()
        {
            // Must run before any session callback, because it creates the notify objects the
            // callbacks write to and binds them to the XAML. Everything sits in one try, so an
            // exception (for example from the database query) stops the remaining setup and leaves
            // later array slots null.
            try
            {
                // After the data access object is chosen, the current machine's channel rows are
                // grouped on all six selected columns, which drops duplicate rows. Each distinct
                // combination becomes one MachineChannel, in first-seen order.
                if (dicConfig != null && dicConfig.Count > 0)
                {
                    // The connection string is a format template: {0} receives the DBIP entry and
                    // {1} receives 15.
                    materialAndBucket = new MaterialAndBucket(string.Format(dicConfig["connstring"], dicConfig["DBIP"], 15));
                }
                else
                {
                    materialAndBucket = new MaterialAndBucket();
                }
                //显示料仓分布
                //获取机器料仓信息
                ds = materialAndBucket.GetMachineChannels(MachineAttribute.MachineID);
                //1料斗 2螺仓 3斜溜 4 密封 5均匀
                resultMachineChannels = ds.Tables[0].AsEnumerable().GroupBy(f => new { ChannelType = f.Field<int>("ChannelType"), IsEnabled = f.Field<bool>("IsEnabled"), BucketNo =f.Field<string>("BucketNo"),MaterialNo=f.Field<string>("MaterialNo"),ChannelNo= f.Field<int>("ChannelNo"), PLCBucketNo = f.Field<int>("PLCBucketNo") })
                                .Select(f => new MachineChannel()
                                {
                                    ChannelType = f.Key.ChannelType,
                                    IsEnabled = f.Key.IsEnabled,
                                    BucketNo = f.Key.BucketNo,
                                    MaterialNo = f.Key.MaterialNo,
                                    ChannelNo = f.Key.ChannelNo,
                                    PLCBucketNo = f.Key.PLCBucketNo,
                                }).ToList();
                //显示行控制
                for (int i = 0; i < BlowerGridRowNotifies.Length; i++)
                {
                    // Nine layout rows. Index 0 is resized by ShowTanks, and 1 and 2 by
                    // SettingChangeSubscription with the number of loaders in use per family.
                    // Indices 3–5 belong to M loaders 1–3 and 6–8 to A loaders 1–3.
                    BlowerGridRowNotifies[i] = new BlowerGridRowNotify();
                }
                // Starts at 1* and becomes 2* once ShowTanks places a seventh channel.
                BlowerGridRowNotifies[0].StretchLenth = new GridLength(1, GridUnitType.Star);
                // The whole array becomes the DataContext, so elements under GridBody address the
                // rows by index.
                GridBody.DataContext = BlowerGridRowNotifies;
                //显示料斗料仓信息
                for (int i = 0; i < bucketRunNotifies.Length; i++)
                {
                    // Twelve tank notifies, one per Tank element in order. ShowTanks fills them
                    // from the channel list by position, and RunChangeSubscription sets their
                    // AbsorbState.
                    bucketRunNotifies[i] = new BucketRunNotify();
                }
                Tank1.DataContext = bucketRunNotifies[0];
                Tank2.DataContext = bucketRunNotifies[1];
                Tank3.DataContext = bucketRunNotifies[2];
                Tank4.DataContext = bucketRunNotifies[3];
                Tank5.DataContext = bucketRunNotifies[4];
                Tank6.DataContext = bucketRunNotifies[5];
                Tank7.DataContext = bucketRunNotifies[6];
                Tank8.DataContext = bucketRunNotifies[7];
                Tank9.DataContext = bucketRunNotifies[8];
                Tank10.DataContext = bucketRunNotifies[9];
                Tank11.DataContext = bucketRunNotifies[10];
                Tank12.DataContext = bucketRunNotifies[11];
                for (int i = 0; i < MBlowerRunNotifies.Length; i++)
                {
                    // One notify per M loader, given to GridM_1..3 in order. Loader number n
                    // (1-based) in the callbacks and buttons therefore corresponds to GridM_n.
                    MBlowerRunNotifies[i] = new BlowerRunNotify();
                }
                GridM_1.DataContext = MBlowerRunNotifies[0];
                GridM_2.DataContext = MBlowerRunNotifies[1];
                GridM_3.DataContext = MBlowerRunNotifies[2];
                for (int i = 0; i < ABlowerRunNotifies.Length; i++)
                {
                    // A loaders follow the same scheme: A loader n is shown by GridA_n.
                    ABlowerRunNotifies[i] = new BlowerRunNotify();
                }
                GridA_1.DataContext = ABlowerRunNotifies[0];
                GridA_2.DataContext = ABlowerRunNotifies[1];
                GridA_3.DataContext = ABlowerRunNotifies[2];
                // Column widths follow the bins. Columns 1 up to Count - 3 bind to
                // BucketRunNotifys[i - 1].StretchLenth, a path relative to the loader notify set
                // as the grid's DataContext. For example, with 15 columns, columns 1–12 track bins
                // 0–11, and columns 0, 13 and 14 are left out of this loop.
                for (int i = 1; i < GridM_1.ColumnDefinitions.Count - 2; i++)
                {
                    BindingOperations.SetBinding(GridM_1.ColumnDefinitions[i], ColumnDefinition.WidthProperty, new Binding(string.Format("BucketRunNotifys[{0}].StretchLenth", i - 1)));
                }
                // Column 13 is addressed by fixed index and bound to the loader's own
                // StretchLenth. A grid with fewer than 14 columns throws here, and every binding
                // after it is skipped.
                BindingOperations.SetBinding(GridM_1.ColumnDefinitions[13], ColumnDefinition.WidthProperty, new Binding("StretchLenth"));
                for (int i = 1; i < GridM_2.ColumnDefinitions.Count - 2; i++)
                {
                    BindingOperations.SetBinding(GridM_2.ColumnDefinitions[i], ColumnDefinition.WidthProperty, new Binding(string.Format("BucketRunNotifys[{0}].StretchLenth", i - 1)));
                }
                BindingOperations.SetBinding(GridM_2.ColumnDefinitions[13], ColumnDefinition.WidthProperty, new Binding("StretchLenth"));
                for (int i = 1; i < GridM_3.ColumnDefinitions.Count - 2; i++)
                {
                    BindingOperations.SetBinding(GridM_3.ColumnDefinitions[i], ColumnDefinition.WidthProperty, new Binding(string.Format("BucketRunNotifys[{0}].StretchLenth", i - 1)));
                }
                BindingOperations.SetBinding(GridM_3.ColumnDefinitions[13], ColumnDefinition.WidthProperty, new Binding("StretchLenth"));
                // The same column binding is repeated for the three A loader grids.
                for (int i = 1; i < GridA_1.ColumnDefinitions.Count - 2; i++)
                {
                    BindingOperations.SetBinding(GridA_1.ColumnDefinitions[i], ColumnDefinition.WidthProperty, new Binding(string.Format("BucketRunNotifys[{0}].StretchLenth", i - 1)));
                }
                BindingOperations.SetBinding(GridA_1.ColumnDefinitions[13], ColumnDefinition.WidthProperty, new Binding("StretchLenth"));
                for (int i = 1; i < GridA_2.ColumnDefinitions.Count - 2; i++)
                {
                    BindingOperations.SetBinding(GridA_2.ColumnDefinitions[i], ColumnDefinition.WidthProperty, new Binding(string.Format("BucketRunNotifys[{0}].StretchLenth", i - 1)));
                }
                BindingOperations.SetBinding(GridA_2.ColumnDefinitions[13], ColumnDefinition.WidthProperty, new Binding("StretchLenth"));
                for (int i = 1; i < GridA_3.ColumnDefinitions.Count - 2; i++)
                {
                    BindingOperations.SetBinding(GridA_3.ColumnDefinitions[i], ColumnDefinition.WidthProperty, new Binding(string.Format("BucketRunNotifys[{0}].StretchLenth", i - 1)));
                }
                BindingOperations.SetBinding(GridA_3.ColumnDefinitions[13], ColumnDefinition.WidthProperty, new Binding("StretchLenth"));
            }
            catch (Exception ex)
            {
                // Failures are only logged. The window stays up with whatever bindings were set
                // before the exception.
                Common.Log.GetIns().WriteErrorLog(ex, Log.LogType.IOT);
            }
        }
        #endregion Methods

        /// <summary>
        /// 界面加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IWindowCompose_Loaded(object sender, RoutedEventArgs e)
        {
            // Bindings are set up first so the notify objects exist before any session callback
            // can arrive.
            try
            {
                InitBinding();
                // CommType stays 0 when the key is missing, and TryParse writes 0 when the value
                // does not parse.
                int CommType = 0;
                if (dicConfig != null && dicConfig.ContainsKey("CommType"))
                {
                    int.TryParse(dicConfig["CommType"], out CommType);
                }
                // The first configured server with the parsed CommType and Num 100 is used. With
                // no match, OpcServer is null, the next line throws, and the catch logs the error
                // and shows its message.
                OpcServer = AutoScale.SystemConfig.OPCServers.opcServices.Where(server => server.CommType == CommType && server.Num == 100).FirstOrDefault();
                //添加组件服务连接, 注册连接事件
                if (OpcServer.CommType == CommTypeEnum.WcfClient || OpcServer.CommType > CommTypeEnum.OpcuaClient)
                {
                    OpcuaSession = new ZJSession(OPCConfig, OpcServer);
                    // The handler is attached before Create, so it is in place whenever Create
                    // reports completion.
                    OpcuaSession.ConnectComplete += OpcuaSession_ConnectComplete;
                    OpcuaSession.Create();
                }
                else
                {
                    OpcuaSession = new OpcuaSession(OPCConfig, OpcServer, "Setting");
                    OpcuaSession.ConnectComplete += OpcuaSession_ConnectComplete;
                    OpcuaSession.Create();
                }                
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.IOT);
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// opc连接成功回调
        /// </summary>
        /// <param name="Status"></param>
        private void OpcuaSession_ConnectComplete(bool Status)
        {
            // Runs the same way whether Status is true or false. Groups are looked up by the names
            // "HelixSuctionSetting" and "HelixSuctionRun", and a group that is not found only
            // skips its own part.
            try
            {
                if (OpcServer != null)
                {
                    //设置组
                    Group settingGroup = OpcServer.Groups.Where(n => n.Name == "HelixSuctionSetting").FirstOrDefault();
                    if (settingGroup != null && settingGroup.Items != null)
                    {
                        // A one-off read of every setting item. Its result goes to
                        // ReadSettingGroup_AsyncReadComplete, which decides which channel types
                        // appear as tanks.
                        IOpcuaGroup group = OpcuaSession.CreateGroup(settingGroup);
                        group.AsyncReadComplete += ReadSettingGroup_AsyncReadComplete;
                        // The read is issued with request handle 0.
                        group.AsyncRead(settingGroup.Items.ToArray(), 0);

                        //监听变化
                        if (OpcServer.CommType == CommTypeEnum.WcfClient || OpcServer.CommType > CommTypeEnum.OpcuaClient)
                        {
                            OpcuaSettingSubscription = new ZJSubscription(OpcuaSession, settingGroup.Items, "HelixSuctionSetting", SettingChangeSubscription);
                        }
                        else
                        {
                            OpcuaSettingSubscription = new OpcuaSubscription(OpcuaSession, settingGroup.Items, "HelixSuctionSetting", SettingChangeSubscription);
                        }
                    }

                    //监控组
                    Group runGroup = OpcServer.Groups.Where(n => n.Name == "HelixSuctionRun").FirstOrDefault();
                    // The run group is only subscribed here, and its values reach
                    // RunChangeSubscription.
                    if (runGroup != null && runGroup.Items != null)
                    {
                        if (OpcServer.CommType == CommTypeEnum.WcfClient || OpcServer.CommType > CommTypeEnum.OpcuaClient)
                        {
                            OpcuaRunSubscription = new ZJSubscription(OpcuaSession, runGroup.Items, "HelixSuctionRun", RunChangeSubscription);
                        }
                        else
                        {
                            OpcuaRunSubscription = new OpcuaSubscription(OpcuaSession, runGroup.Items, "HelixSuctionRun", RunChangeSubscription);
                        }
                    }

                    //OpcGroup集合->组
                    OpcGroup = OpcuaSession.CreateGroup(runGroup);
                    //写成功后的回调
                    OpcGroup.AsyncWriteComplete += OpcGroup_AsyncWriteComplete;
                }
            }
            catch (Exception ex)
            {
                // Errors here are shown to the user but not logged.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 参数流程回调
        /// </summary>
        /// <param name="ItemValues"></param>
        /// <param name="requestHandle"></param>
        private void ReadSettingGroup_AsyncReadComplete(Device.Item[] ItemValues, object requestHandle)
        {
            // The two flags record whether any item in handle families 1–3, or in families
            // 10/20/30, is true. Once a flag is set, later items of that family are skipped
            // without their values being cast.
            try
            {

                bool vibratorFeeder = false;
                bool scraper = false;


                foreach (Device.Item item in ItemValues)
                {
                    // The family is the client handle divided by 100 using integer division. For
                    // example, 205 gives 2 and 1003 gives 10. Handles in any other hundred match
                    // no case and are ignored.
                    switch (item.ClientHandle/100)
                    {
                        case 1:
                        case 2:
                        case 3:
                            {
                                if (vibratorFeeder) break;
                                // A value that is not a boxed bool throws InvalidCastException.
                                // The catch logs it and ArrScale keeps its previous value.
                                if ((bool)item.Value) { vibratorFeeder = true; }
                            }
                            break;
                        case 10:
                        case 20:
                        case 30:
                            {
                                if (scraper) break;
                                if ((bool)item.Value) { scraper = true; }
                            }
                            break;

                    }
                }
                // Flags map to channel types: vibratorFeeder adds 1 and scraper adds 2. With
                // neither set the result is still {1}, so ArrScale is non-empty from here on.
                if (vibratorFeeder && scraper)
                {
                    ArrScale = new int[] { 1, 2 };
                }
                else if (vibratorFeeder)
                {
                    ArrScale = new int[] { 1 };
                }
                else if(scraper)
                {
                    ArrScale = new int[] { 2 };
                }
                else
                {
                    ArrScale = new int[] { 1 };
                }
                if(ArrScale.Count()>0)
                {
                    if (resultMachineChannels != null && resultMachineChannels.Count > 0)
                    {
                        // Only enabled channels of the selected types are passed on, in their
                        // database order.
                        List<MachineChannel> machineChannels = resultMachineChannels.Where(sn => ArrScale.Contains(sn.ChannelType) && sn.IsEnabled).ToList();
                        ShowTanks(machineChannels, ArrScale);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.IOT);
            }
        }

        /// <summary>
        /// 设置料仓
        /// </summary>
        /// <param name="machineChannels"></param>
        /// <param name="arrScale"></param>
        private void ShowTanks(List<MachineChannel> machineChannels,int[] arrScale)
        {
            // Fills tanks by list position, not by channel number: the n-th channel goes to Tank
            // n. Channels past the twelfth get no tank. This method only ever makes tanks visible,
            // so a tank shown by an earlier call stays visible.
            try
            {
                if (machineChannels != null)
                {
                    for (int i = 0; i < machineChannels.Count; i++)
                    {
                        if (i < 12)
                        {
                            // ArrScale here is the field, which the caller has just set to the
                            // same array it passes as arrScale.
                            if (ArrScale.Contains(machineChannels[i].ChannelType) && machineChannels[i].IsEnabled)
                            {
                                bucketRunNotifies[i].ShowTank = Visibility.Visible;
                                // The label joins bin number and material. For example, BucketNo
                                // "3" with MaterialNo "A" gives "3-A".
                                bucketRunNotifies[i].MaterialNo = machineChannels[i].BucketNo + "-" + machineChannels[i].MaterialNo;
                                // PLCBucketNo links the tank to the loaders' bins.
                                // RunChangeSubscription matches on it to set the tank's
                                // AbsorbState.
                                bucketRunNotifies[i].PLCBucketNo = machineChannels[i].PLCBucketNo;
                            }
                        }
                        // From the seventh channel on (i = 6), the second tank row opens and
                        // layout row 0 becomes 2*. This also happens for channels past the
                        // twelfth. Nothing in this method shrinks the rows back.
                        if(i>=6)
                        {
                            BlowerGridRowNotifies[0].StretchLenth = new GridLength(2, GridUnitType.Star);
                            GridTank.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
                        }
                        
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.IOT);
            }          
        }

        /// <summary>
        /// 读取回调
        /// </summary>
        /// <param name="values"></param>
        /// <param name="requestHandle"></param>
        private void RunChangeSubscription(Device.Item[] values, object requestHandle)
        {
            // Updates loader and bin notifies from run-group changes, keyed on each item's Type
            // string, and then recomputes which of the twelve tanks are absorbing. Items whose
            // ResultID is false are skipped.
            try
            {
                foreach (Device.Item RunItem in values)
                {
                    if (RunItem.ResultID)
                    {
                        // The same handle split applies as in the settings callback: the remainder
                        // is the 1-based bin or loader number, depending on Type. The
                        // quotient is not used here, so a bin-level item updates that bin under
                        // every loader of its family at once. A ServerHandle of zero throws, and
                        // the outer catch drops the rest of the batch.
                        int quotient = RunItem.ClientHandle / RunItem.ServerHandle;
                        int remainder = RunItem.ClientHandle % RunItem.ServerHandle;
                        // Types 2, 3, 5 and 6 are received but change nothing.
                        switch (RunItem.Type)
                        {
                            // Example for the bin-level types (1, 4 and 7–10): remainder 4 sets
                            // BucketSelect on BucketRunNotifys[3] of MBlowerRunNotifies[0], [1]
                            // and [2]. A remainder of 0, or one above the bin count, matches no
                            // bin.
                            case "1": //料斗 料仓预选
                                {
                                    for (int i = 0; i < MBlowerRunNotifies.Length; i++)
                                    {
                                        for (int j = 0; j < MBlowerRunNotifies[i].BucketRunNotifys.Length; j++)
                                        {
                                            if (remainder == j + 1)
                                            {
                                                // The value must be a boxed bool. Anything else
                                                // throws, and the catch drops the rest of the batch.
                                                MBlowerRunNotifies[i].BucketRunNotifys[j].BucketSelect = (bool)RunItem.Value;
                                            }
                                        }
                                    }
                                }
                                break;
                            case "2": //料斗 是否故障

                                break;
                            case "3": //料斗 是否忙碌

                                break;
                            case "4": //段仓 料仓预选
                                {
                                    for (int i = 0; i < ABlowerRunNotifies.Length; i++)
                                    {
                                        for (int j = 0; j < ABlowerRunNotifies[i].BucketRunNotifys.Length; j++)
                                        {
                                            if (remainder == j + 1)
                                            {
                                                ABlowerRunNotifies[i].BucketRunNotifys[j].BucketSelect = (bool)RunItem.Value;
                                            }
                                        }
                                    }
                                }

                                break;
                            case "5": //段仓 是否故障

                                break;
                            case "6": //段仓 是否忙碌

                                break;
                            // Type 7 drives HighLevel and type 8 drives LowLevel of the matching M
                            // bins. Types 9 and 10 do the same for the A bins.
                            case "7": //料斗 下料讯号
                                {
                                    for (int i = 0; i < MBlowerRunNotifies.Length; i++)
                                    {
                                        for (int j = 0; j < MBlowerRunNotifies[i].BucketRunNotifys.Length; j++)
                                        {
                                            if (remainder == j + 1)
                                            {
                                                MBlowerRunNotifies[i].BucketRunNotifys[j].HighLevel = (bool)RunItem.Value;
                                            }
                                        }
                                    }
                                }
                                break;
                            case "8": //料斗 品名异常
                                {
                                    for (int i = 0; i < MBlowerRunNotifies.Length; i++)
                                    {
                                        for (int j = 0; j < MBlowerRunNotifies[i].BucketRunNotifys.Length; j++)
                                        {
                                            if (remainder == j + 1)
                                            {
                                                MBlowerRunNotifies[i].BucketRunNotifys[j].LowLevel = (bool)RunItem.Value;
                                            }
                                        }
                                    }
                                }
                                break;
                            case "9": //段仓  下料讯号
                                {
                                    for (int i = 0; i < ABlowerRunNotifies.Length; i++)
                                    {
                                        for (int j = 0; j < ABlowerRunNotifies[i].BucketRunNotifys.Length; j++)
                                        {
                                            if (remainder == j + 1)
                                            {
                                                ABlowerRunNotifies[i].BucketRunNotifys[j].HighLevel = (bool)RunItem.Value;
                                            }
                                        }
                                    }
                                }

                                break;
                            case "10"://段仓 品名异常
                                {
                                    for (int i = 0; i < ABlowerRunNotifies.Length; i++)
                                    {
                                        for (int j = 0; j < ABlowerRunNotifies[i].BucketRunNotifys.Length; j++)
                                        {
                                            if (remainder == j + 1)
                                            {
                                                ABlowerRunNotifies[i].BucketRunNotifys[j].LowLevel = (bool)RunItem.Value;
                                            }
                                        }
                                    }
                                }
                                break;
                            case "11": //料斗 吸料暂停
                                {
                                    for (int i = 0; i < MBlowerRunNotifies.Length; i++)
                                    {
                                        if (remainder == i + 1)
                                        {
                                            // For loader-level types (11–18) the remainder is the 1-based
                                            // loader number, not a bin number.
                                            MBlowerRunNotifies[i].Pause = (bool)RunItem.Value;
                                        }
                                    }
                                }
                                break;
                            case "12": //段仓 吸料暂停
                                {
                                    for (int i = 0; i < ABlowerRunNotifies.Length; i++)
                                    {
                                        if (remainder == i + 1)
                                        {
                                            ABlowerRunNotifies[i].Pause = (bool)RunItem.Value;
                                        }
                                    }
                                }
                                break;
                            case "13": //料斗 吸料机状态
                                {
                                    for (int i = 0; i < MBlowerRunNotifies.Length; i++)
                                    {
                                        if (remainder == i + 1)
                                        {
                                            // Byte 1 marks a 16-bit value, which is unboxed as
                                            // short and widened. Unboxing as the wrong type throws
                                            // InvalidCastException, so Byte has to match the
                                            // value's real boxed type.
                                            if (RunItem.Byte == 1)
                                            {
                                                MBlowerRunNotifies[i].SuctionState = (short)RunItem.Value;
                                            }
                                            else
                                            {
                                                MBlowerRunNotifies[i].SuctionState = (int)RunItem.Value;
                                            }
                                        }
                                    }
                                }
                                break;
                            case "14": //料斗 吸料料仓           
                                {
                                    // Value v is a PLC bin number for this loader, and the item is
                                    // ignored if v exceeds the loader's bin count. If v > 0, the
                                    // first bin with PLCBucketNo v is marked absorbing with
                                    // BucketNo v, and then every bin whose PLCBucketNo differs
                                    // from v is cleared. Example: bins with PLCBucketNo 0, 3 and 5
                                    // and v = 3 mark the second bin and clear the other two. With
                                    // v = 0 nothing is marked, and only bins with PLCBucketNo 0
                                    // keep their state.
                                    for (int i = 0; i < MBlowerRunNotifies.Length; i++)
                                    {
                                        if (remainder == i + 1)
                                        {
                                            if (RunItem.Byte == 1)//short
                                            {
                                                // The bound compares the PLC bin number with the
                                                // count of bins. So a PLC number larger than that
                                                // count is never marked, even if some bin carries
                                                // it.
                                                if ((short)RunItem.Value <= MBlowerRunNotifies[i].BucketRunNotifys.Length)
                                                {
                                                    if ((short)RunItem.Value > 0)
                                                    {
                                                        BucketRunNotify bucket = MBlowerRunNotifies[i].BucketRunNotifys.Where(b => b.PLCBucketNo == (short)RunItem.Value).FirstOrDefault();
                                                        if (bucket != null)
                                                        {
                                                            bucket.AbsorbState = true;
                                                            bucket.BucketNo = (short)RunItem.Value;
                                                        }                                               
                                                    }
                                                    // This clearing pass runs after the marking and
                                                    // skips every bin whose PLCBucketNo equals v. A
                                                    // second bin sharing that number is neither marked
                                                    // nor cleared and keeps its previous state.
                                                    for (int j = 1; j <= MBlowerRunNotifies[i].BucketRunNotifys.Length; j++)
                                                    {
                                                        if (MBlowerRunNotifies[i].BucketRunNotifys[j - 1].PLCBucketNo != (short)RunItem.Value)
                                                        {
                                                            MBlowerRunNotifies[i].BucketRunNotifys[j - 1].AbsorbState = false;
                                                            MBlowerRunNotifies[i].BucketRunNotifys[j - 1].BucketNo = 0;
                                                        }
                                                    }
                                                }
                                            }
                                            else //int
                                            {
                                                // Same logic for a 32-bit value.
                                                if ((int)RunItem.Value <= MBlowerRunNotifies[i].BucketRunNotifys.Length)
                                                {
                                                    if ((int)RunItem.Value > 0)
                                                    {
                                                        BucketRunNotify bucket = MBlowerRunNotifies[i].BucketRunNotifys.Where(b => b.PLCBucketNo == (int)RunItem.Value).FirstOrDefault();
                                                        if (bucket != null)
                                                        {
                                                            bucket.AbsorbState = true;
                                                            bucket.BucketNo = (int)RunItem.Value;
                                                        }                                               
                                                    }
                                                    for (int j = 1; j <= MBlowerRunNotifies[i].BucketRunNotifys.Length; j++)
                                                    {
                                                        if (MBlowerRunNotifies[i].BucketRunNotifys[j - 1].PLCBucketNo != (int)RunItem.Value)
                                                        {
                                                            MBlowerRunNotifies[i].BucketRunNotifys[j - 1].AbsorbState = false;
                                                            MBlowerRunNotifies[i].BucketRunNotifys[j - 1].BucketNo = 0;
                                                        }
                                                    }
                                                }

                                            }

                                        }
                                    }

                                }
                                break;
                            case "15": //段仓 吸料机状态
                                {
                                    for (int i = 0; i < ABlowerRunNotifies.Length; i++)
                                    {
                                        if (remainder == i + 1)
                                        {
                                            // Type 15 stores each A loader's state with the same
                                            // short/int rule as type 13.
                                            if (RunItem.Byte == 1)
                                            {
                                                ABlowerRunNotifies[i].SuctionState = (short)RunItem.Value;
                                            }
                                            else
                                            {
                                                ABlowerRunNotifies[i].SuctionState = (int)RunItem.Value;
                                            }
                                        }
                                    }
                                }
                                break;
                            case "16": //段仓 吸料料仓
                                {
                                    // Type 16 repeats the type 14 logic for the A loaders.
                                    for (int i = 0; i < ABlowerRunNotifies.Length; i++)
                                    {
                                        if (remainder == i + 1)
                                        {
                                            if (RunItem.Byte == 1) //short
                                            {
                                                if ((short)RunItem.Value <= ABlowerRunNotifies[i].BucketRunNotifys.Length)
                                                {
                                                    if ((short)RunItem.Value > 0)
                                                    {
                                                        BucketRunNotify bucket = ABlowerRunNotifies[i].BucketRunNotifys.Where(b => b.PLCBucketNo == (short)RunItem.Value).FirstOrDefault();
                                                        if (bucket != null)
                                                        {
                                                            bucket.AbsorbState = true;
                                                            bucket.BucketNo = (short)RunItem.Value;
                                                        }                                                
                                                    }
                                                    for (int j = 1; j <= ABlowerRunNotifies[i].BucketRunNotifys.Length; j++)
                                                    {
                                                        if (ABlowerRunNotifies[i].BucketRunNotifys[j - 1].PLCBucketNo != (short)RunItem.Value)
                                                        {
                                                            ABlowerRunNotifies[i].BucketRunNotifys[j - 1].AbsorbState = false;
                                                            ABlowerRunNotifies[i].BucketRunNotifys[j - 1].BucketNo = 0;
                                                        }
                                                    }
                                                }
                                            }
                                            else //int
                                            {
                                                if ((int)RunItem.Value <= ABlowerRunNotifies[i].BucketRunNotifys.Length)
                                                {
                                                    if ((int)RunItem.Value > 0)
                                                    {
                                                        BucketRunNotify bucket = ABlowerRunNotifies[i].BucketRunNotifys.Where(b => b.PLCBucketNo == (int)RunItem.Value).FirstOrDefault();
                                                        if (bucket != null)
                                                        {
                                                            bucket.AbsorbState = true;
                                                            bucket.BucketNo = (int)RunItem.Value;
                                                        }                                                   
                                                    }
                                                    for (int j = 1; j <= ABlowerRunNotifies[i].BucketRunNotifys.Length; j++)
                                                    {
                                                        if (ABlowerRunNotifies[i].BucketRunNotifys[j - 1].PLCBucketNo != (int)RunItem.Value)
                                                        {
                                                            ABlowerRunNotifies[i].BucketRunNotifys[j - 1].AbsorbState = false;
                                                            ABlowerRunNotifies[i].BucketRunNotifys[j - 1].BucketNo = 0;
                                                        }
                                                    }
                                                }

                                            }

                                        }
                                    }
                                }
                                break;
                            case "17": //料斗 负压
                                {
                                    // Types 17 and 18 carry each loader's suction setting, which
                                    // MCcPump_ccClick and ACcPump_ccClick read and invert when
                                    // writing.
                                    for (int i = 0; i < MBlowerRunNotifies.Length; i++)
                                    {
                                        if (remainder == i + 1)
                                        {
                                            MBlowerRunNotifies[i].SuctionSetting = (bool)RunItem.Value;
                                        }
                                    }
                                }
                                break;
                            case "18": //段仓 负压
                                {
                                    for (int i = 0; i < ABlowerRunNotifies.Length; i++)
                                    {
                                        if (remainder == i + 1)
                                        {
                                            ABlowerRunNotifies[i].SuctionSetting = (bool)RunItem.Value;
                                        }
                                    }
                                }
                                break;

                        }

                    }
                }
                //处理料仓显示
                ArrayList BucketNoList = new ArrayList();
                // After the batch, every nonzero PLCBucketNo of an absorbing bin in either family
                // is collected once. ArrayList.Contains compares the boxed ints by value.
                for (int i = 0; i < MBlowerRunNotifies.Length; i++)
                {
                    for (int j = 0; j < MBlowerRunNotifies[i].BucketRunNotifys.Length; j++)
                    {
                        if (MBlowerRunNotifies[i].BucketRunNotifys[j].AbsorbState)
                        {
                            int no = MBlowerRunNotifies[i].BucketRunNotifys[j].PLCBucketNo;
                            // Zero is excluded, so tanks whose PLCBucketNo is 0 are never marked
                            // absorbing.
                            if (!BucketNoList.Contains(no) && no != 0)
                                BucketNoList.Add(no);
                        }
                    }
                }
                for (int i = 0; i < ABlowerRunNotifies.Length; i++)
                {
                    for (int j = 0; j < ABlowerRunNotifies[i].BucketRunNotifys.Length; j++)
                    {
                        if (ABlowerRunNotifies[i].BucketRunNotifys[j].AbsorbState)
                        {
                            int no = ABlowerRunNotifies[i].BucketRunNotifys[j].PLCBucketNo;
                            if (!BucketNoList.Contains(no) && no != 0)
                                BucketNoList.Add(no);
                        }
                    }
                }
                // Each tank absorbs only when its PLCBucketNo is in the list. Example: M loader 1
                // absorbing from PLC bin 5 lights every tank whose PLCBucketNo is 5 and clears all
                // the others.
                for (int i = 1; i <= bucketRunNotifies.Length; i++)
                {
                    if (BucketNoList.Contains(bucketRunNotifies[i - 1].PLCBucketNo))
                    {
                        bucketRunNotifies[i - 1].AbsorbState = true;
                    }
                    else
                    {
                        bucketRunNotifies[i - 1].AbsorbState = false;
                    }
                }                
            }
            catch (Exception ex)
            {
                // An exception on any item stops the loop and skips the tank recompute for that
                // batch.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.IOT);
            }
        }

        /// <summary>
        /// 参数回调
        /// </summary>
        /// <param name="values"></param>
        /// <param name="requestHandle"></param>
        private void SettingChangeSubscription(Device.Item[] values, object requestHandle)
        {
            // Maps each setting item to one bin of one loader, copies that bin's database details
            // when it is selected, and then resizes the layout rows for that loader's family.
            try
            {
                foreach (Device.Item SettingItem in values)
                {
                    if (SettingItem.ResultID)
                    {
                        // quotient is the 1-based loader number and remainder is the 1-based bin
                        // number. For example, ClientHandle 205 with ServerHandle 100 gives loader
                        // 2, bin 5, i.e. BucketRunNotifys[4] of MBlowerRunNotifies[1]. A
                        // ServerHandle of 0 throws and ends the batch.
                        int quotient = SettingItem.ClientHandle / SettingItem.ServerHandle;
                        int remainder = SettingItem.ClientHandle % SettingItem.ServerHandle;
                        // A ServerHandle below 1000 selects the M loaders; 1000 and above selects
                        // the A loaders.
                        if (SettingItem.ServerHandle < 1000)
                        {
                            // Out-of-range loader numbers are skipped, so quotient - 1 below is
                            // always a valid index into MBlowerRunNotifies.
                            if (quotient <= 0 || MBlowerRunNotifies.Count() < quotient)
                            {
                                continue;
                            }

                            // A remainder of 0, or one past the bin count, skips the bin update
                            // but still reaches the layout step below.
                            if (remainder > 0 && MBlowerRunNotifies[quotient - 1].BucketRunNotifys.Count() >= remainder)
                            {
                                // BucketSetting marks the bin as configured, and MccHopper_ccClick
                                // only writes for configured bins.
                                MBlowerRunNotifies[quotient - 1].BucketRunNotifys[remainder - 1].BucketSetting = (bool)SettingItem.Value;
                                // Details come from the raw query rows, not resultMachineChannels.
                                // Each ChannelType 1 row whose ChannelNo equals the bin number is
                                // matched whatever the loader, and if several match, the last one
                                // wins. A deselected bin keeps its old values. A non-numeric
                                // ChannelNo, PLCBucketNo or AreaNo throws and ends the batch.
                                if (ds != null && ds.Tables != null && ds.Tables.Count > 0)
                                {
                                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                                    {
                                        if (ds.Tables[0].Rows[i]["ChannelType"].ToString() == "1")
                                        {
                                            if (remainder == int.Parse(ds.Tables[0].Rows[i]["ChannelNo"].ToString()))
                                            {
                                                if (MBlowerRunNotifies[quotient - 1].BucketRunNotifys[remainder - 1].BucketSetting)
                                                {
                                                    MBlowerRunNotifies[quotient - 1].BucketRunNotifys[remainder - 1].MaterialNo = ds.Tables[0].Rows[i]["MaterialNo"].ToString();
                                                    MBlowerRunNotifies[quotient - 1].BucketRunNotifys[remainder - 1].PLCBucketNo = int.Parse(ds.Tables[0].Rows[i]["PLCBucketNo"].ToString());
                                                    MBlowerRunNotifies[quotient - 1].BucketRunNotifys[remainder - 1].AreaNo = int.Parse(ds.Tables[0].Rows[i]["AreaNo"].ToString());
                                                }
                                            }
                                        }
                                    }
                                }

                            }
                            // buckets counts this loader's configured bins, and columns counts the
                            // M loaders that have at least one. Row 1 gets columns star units: two
                            // loaders in use give 2*, and none gives 0*.
                            int buckets = MBlowerRunNotifies[quotient - 1].BucketRunNotifys.Count(b => b.BucketSetting == true);
                            int columns = MBlowerRunNotifies.Count(b => b.BucketRunNotifys.Count(bs => bs.BucketSetting == true) > 0);
                            BlowerGridRowNotifies[1].StretchLenth = new GridLength(columns, GridUnitType.Star);
                            if (buckets > 0)
                            {
                                // Loader n uses layout row n + 2 (rows 3–5), and the guard keeps
                                // that index inside the nine rows. The row is 1* while the loader
                                // has a configured bin and 0* otherwise, which collapses it.
                                if (BlowerGridRowNotifies.Length < quotient + 3)
                                {
                                    continue;
                                }
                                BlowerGridRowNotifies[quotient - 1 + 3].StretchLenth = new GridLength(1, GridUnitType.Star);
                            }
                            else
                            {
                                if (BlowerGridRowNotifies.Length < quotient + 3)
                                {
                                    continue;
                                }
                                BlowerGridRowNotifies[quotient - 1 + 3].StretchLenth = new GridLength(0, GridUnitType.Star);
                            }
                        }
                        else
                        {
                            // The A branch mirrors the M branch. It matches ChannelType 2 rows,
                            // uses layout row 2 for the column count and rows 6–8 for loaders 1–3
                            // (index quotient + 5), and also records ChannelNo on the bin.
                            if (quotient <= 0 || ABlowerRunNotifies.Count() < quotient)
                            {
                                continue;
                            }
                            if (remainder > 0 && ABlowerRunNotifies[quotient - 1].BucketRunNotifys.Count() >= remainder)
                            {
                                ABlowerRunNotifies[quotient - 1].BucketRunNotifys[remainder - 1].BucketSetting = (bool)SettingItem.Value;
                                if (ds != null && ds.Tables != null && ds.Tables.Count > 0)
                                {
                                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                                    {
                                        if (ds.Tables[0].Rows[i]["ChannelType"].ToString() == "2")
                                        {
                                            if (remainder == int.Parse(ds.Tables[0].Rows[i]["ChannelNo"].ToString()))
                                            {
                                                if (ABlowerRunNotifies[quotient - 1].BucketRunNotifys[remainder - 1].BucketSetting)
                                                {
                                                    ABlowerRunNotifies[quotient - 1].BucketRunNotifys[remainder - 1].ChannelNo = remainder;
                                                    ABlowerRunNotifies[quotient - 1].BucketRunNotifys[remainder - 1].MaterialNo = ds.Tables[0].Rows[i]["MaterialNo"].ToString();
                                                    ABlowerRunNotifies[quotient - 1].BucketRunNotifys[remainder - 1].PLCBucketNo = int.Parse(ds.Tables[0].Rows[i]["PLCBucketNo"].ToString());
                                                    ABlowerRunNotifies[quotient - 1].BucketRunNotifys[remainder - 1].AreaNo = int.Parse(ds.Tables[0].Rows[i]["AreaNo"].ToString());
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            int buckets = ABlowerRunNotifies[quotient - 1].BucketRunNotifys.Count(b => b.BucketSetting == true);
                            int columns = ABlowerRunNotifies.Count(b => b.BucketRunNotifys.Count(bs => bs.BucketSetting == true) > 0);
                            BlowerGridRowNotifies[2].StretchLenth = new GridLength(columns, GridUnitType.Star);
                            if (buckets > 0)
                            {
                                if (BlowerGridRowNotifies.Length < quotient + 6)
                                {
                                    continue;
                                }
                                // quotient 3 gives index 8, the last of the nine rows. Larger
                                // quotients were already skipped by the check against
                                // ABlowerRunNotifies.
                                BlowerGridRowNotifies[quotient - 1 + 6].StretchLenth = new GridLength(1, GridUnitType.Star);
                            }
                            else
                            {
                                if (BlowerGridRowNotifies.Length < quotient + 6)
                                {
                                    continue;
                                }
                                BlowerGridRowNotifies[quotient - 1 + 6].StretchLenth = new GridLength(0, GridUnitType.Star);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.IOT);
            }
        }

        /// <summary>
        /// Write results are not processed. Bin and suction states change on screen only when the
        /// run subscription reports the new values.
        /// </summary>
        private void OpcGroup_AsyncWriteComplete(Device.Item[] ItemValues, object requestHandle)
        {
        }

        /// <summary>
        /// 料斗料仓按钮
        /// </summary>
        private void MccHopper_ccClick(int ClientHandle, int BlowerNo, int Index)
        {
            // Toggles preselection of bin Index under M loader BlowerNo (both 1-based);
            // ClientHandle is not read. Nothing is sent unless the bin has BucketSetting true and
            // exactly three items are collected.
            try
            {
                List<Device.Item> items = new List<Device.Item>();
                // BlowerNo must be at least 1. A smaller value throws IndexOutOfRangeException,
                // which the catch logs and shows.
                if (MBlowerRunNotifies.Length >= BlowerNo)
                {
                    for (int j = 0; j < MBlowerRunNotifies[BlowerNo - 1].BucketRunNotifys.Length; j++)
                    {
                        if (Index == j + 1 && MBlowerRunNotifies[BlowerNo - 1].BucketRunNotifys[j].BucketSetting)
                        {
                            // Items are matched on Type and remainder only, not on loader number.
                            // If the group holds items for bin Index under several loaders, more
                            // than three are collected and nothing is written.
                            foreach (Device.Item item in OpcGroup.Items)
                            {
                                int remainder = item.ClientHandle % item.ServerHandle;
                                switch (item.Type)
                                {
                                    case "1"://料仓预选
                                        {
                                            if (remainder == Index)
                                            {
                                                // The new value is the inverse of the current
                                                // BucketSelect, so each click flips the preselection
                                                // last reported by the run subscription.
                                                items.Add(new Device.Item() { NodeId = item.NodeId, ClientHandle = item.ClientHandle, Value = (bool)!MBlowerRunNotifies[BlowerNo - 1].BucketRunNotifys[j].BucketSelect });
                                            }
                                        }
                                        break;
                                    case "2"://区域号
                                        {
                                            if (remainder == Index)
                                            {
                                                // Byte 1 means the node takes a 16-bit value, so the
                                                // number is narrowed to short; otherwise it is sent
                                                // as int.
                                                if (item.Byte == 1)
                                                {
                                                    items.Add(new Device.Item() { NodeId = item.NodeId, ClientHandle = item.ClientHandle, Value = (short)MBlowerRunNotifies[BlowerNo - 1].BucketRunNotifys[j].AreaNo });
                                                }
                                                else
                                                {
                                                    items.Add(new Device.Item() { NodeId = item.NodeId, ClientHandle = item.ClientHandle, Value = (int)MBlowerRunNotifies[BlowerNo - 1].BucketRunNotifys[j].AreaNo });
                                                }
                                            }
                                        }
                                        break;
                                    case "3"://PLC料仓号
                                        {
                                            if (remainder == Index)
                                            {
                                                if (item.Byte == 1)
                                                {
                                                    items.Add(new Device.Item() { NodeId = item.NodeId, ClientHandle = item.ClientHandle, Value = (short)MBlowerRunNotifies[BlowerNo - 1].BucketRunNotifys[j].PLCBucketNo });
                                                }
                                                else
                                                {
                                                    items.Add(new Device.Item() { NodeId = item.NodeId, ClientHandle = item.ClientHandle, Value = (int)MBlowerRunNotifies[BlowerNo - 1].BucketRunNotifys[j].PLCBucketNo });
                                                }
                                            }
                                        }
                                        break;
                                }
                            }
                        }
                    }

                    // The batch goes out only with exactly three items, one each for preselection,
                    // area number and PLC bin number.
                    if (items.Count == 3)
                    {
                        // The request handle is BlowerNo * 100 + Index as text: loader 2, bin 5
                        // gives "205".
                        OpcGroup.AsyncWrite(items.ToArray(), (BlowerNo * 100 + Index).ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.IOT);
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// 段仓按钮
        /// </summary>
        private void AccHopper_ccClick(int ClientHandle, int BlowerNo, int Index)
        {
            // Same flow as MccHopper_ccClick, but for the A loaders and item types 4, 5 and 6.
            try
            {
                List<Device.Item> items = new List<Device.Item>();
                if (ABlowerRunNotifies.Length >= BlowerNo)
                {
                    for (int j = 0; j < ABlowerRunNotifies[BlowerNo - 1].BucketRunNotifys.Length; j++)
                    {
                        if (Index == j + 1 && ABlowerRunNotifies[BlowerNo - 1].BucketRunNotifys[j].BucketSetting)
                        {
                            foreach (Device.Item item in OpcGroup.Items)
                            {
                                int remainder = item.ClientHandle % item.ServerHandle;
                                switch (item.Type)
                                {
                                    case "4"://料仓预选
                                        {
                                            if (remainder == Index)
                                            {
                                                items.Add(new Device.Item() { NodeId = item.NodeId, ClientHandle = item.ClientHandle, Value = (bool)!ABlowerRunNotifies[BlowerNo - 1].BucketRunNotifys[j].BucketSelect });
                                            }
                                        }
                                        break;
                                    case "5"://区域号
                                        {
                                            if (remainder == Index)
                                            {
                                                if (item.Byte == 1)
                                                {
                                                    items.Add(new Device.Item() { NodeId = item.NodeId, ClientHandle = item.ClientHandle, Value = (short)ABlowerRunNotifies[BlowerNo - 1].BucketRunNotifys[j].AreaNo });
                                                }
                                                else
                                                {
                                                    items.Add(new Device.Item() { NodeId = item.NodeId, ClientHandle = item.ClientHandle, Value = (int)ABlowerRunNotifies[BlowerNo - 1].BucketRunNotifys[j].AreaNo });
                                                }
                                            }
                                        }
                                        break;
                                    case "6"://PLC料仓号
                                        {
                                            if (remainder == Index)
                                            {
                                                if (item.Byte == 1)
                                                {
                                                    items.Add(new Device.Item() { NodeId = item.NodeId, ClientHandle = item.ClientHandle, Value = (short)ABlowerRunNotifies[BlowerNo - 1].BucketRunNotifys[j].PLCBucketNo });
                                                }
                                                else
                                                {
                                                    items.Add(new Device.Item() { NodeId = item.NodeId, ClientHandle = item.ClientHandle, Value = (int)ABlowerRunNotifies[BlowerNo - 1].BucketRunNotifys[j].PLCBucketNo });
                                                }
                                            }
                                        }
                                        break;
                                }
                            }
                        }
                    }

                    if (items.Count == 3)
                    {
                        OpcGroup.AsyncWrite(items.ToArray(), (BlowerNo * 100 + Index).ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.IOT);
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 料斗负压按钮
        /// </summary>
        private void MCcPump_ccClick(int ClientHandle, int BlowerNo)
        {
            // Flips the suction setting of M loader BlowerNo. It writes the inverse of
            // SuctionSetting to each type 17 item whose remainder equals BlowerNo. Unlike the bin
            // buttons, any nonzero number of matches is written.
            try
            {
                List<Opc.Ua.Reference.Client.Device.Item> items = new List<Opc.Ua.Reference.Client.Device.Item>();
                if (MBlowerRunNotifies.Length >= BlowerNo)
                {
                    foreach (Device.Item item in OpcGroup.Items)
                    {
                        if (item.Type == "17")
                        {
                            int remainder = item.ClientHandle % item.ServerHandle;
                            if (remainder == BlowerNo)
                            {
                                items.Add(new Device.Item() { NodeId = item.NodeId, ClientHandle = item.ClientHandle, Value = (bool)!MBlowerRunNotifies[BlowerNo - 1].SuctionSetting });
                            }
                        }
                    }
                    if (items.Count > 0)
                    {
                        // The request handle is the loader number as text.
                        OpcGroup.AsyncWrite(items.ToArray(), BlowerNo.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.IOT);
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 段仓负压按钮
        /// </summary>
        private void ACcPump_ccClick(int ClientHandle, int BlowerNo)
        {
            // A-loader counterpart of MCcPump_ccClick, using type 18 items and ABlowerRunNotifies.
            try
            {
                List<Device.Item> items = new List<Device.Item>();
                if (ABlowerRunNotifies.Length >= BlowerNo)
                {
                    foreach (Device.Item item in OpcGroup.Items)
                    {
                        if (item.Type == "18")
                        {
                            int remainder = item.ClientHandle % item.ServerHandle;
                            if (remainder == BlowerNo)
                            {
                                items.Add(new Device.Item() { NodeId = item.NodeId, ClientHandle = item.ClientHandle, Value = (bool)!ABlowerRunNotifies[BlowerNo - 1].SuctionSetting });
                            }
                        }
                    }
                    if (items.Count > 0)
                    {
                        OpcGroup.AsyncWrite(items.ToArray(), BlowerNo.ToString());
                    }
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.IOT);
                MessageBox.Show(ex.Message);
            }
        }

        private void IWindowCompose_Unloaded(object sender, RoutedEventArgs e)
        {
            // Disposing the session is the only teardown done here; the subscriptions and groups
            // are not released one by one. A later load runs InitBinding again and opens a new
            // session.
            try
            {
                if (OpcuaSession != null)
                {
                    OpcuaSession.Dispose();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
