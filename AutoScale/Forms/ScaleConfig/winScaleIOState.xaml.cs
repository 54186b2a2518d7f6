/*
 * Shows the live state of a scale's digital inputs and outputs in two bound grids. On load it
 * picks the server whose CommType comes from the configuration and whose Num is 100, opens a
 * ZJSession or OpcuaSession for it, and waits for ConnectComplete. That handler finds the
 * ScaleIOState group and subscribes to its items. It then builds an IOStateModel with one slot per
 * input and per output, fills each slot by ServerHandle, and on the UI thread binds the model and
 * builds the grid controls in LoadData. Data-change callbacks then write each item's Status into
 * its slot, and unloading disposes the session.
 */
using CommonControl;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Opc.Ua.Reference.Client.Device;
using System.Data;
using ComponentParts;
using System.Windows.Threading;
using System.IO;
using FilesOperation;
using System.Configuration;
using AutoScale.AppCode;
using AutoScale.HSAPI_CS;
using Opc.Ua.Reference.Client;
using Opc.Ua.Reference.Client.Event;
using AutoScale.SystemConfig;
using Common;
using ControllerDAL;
using ControllerLib.Business.Enum;
using Log = Common.Log;

namespace AutoScale.Forms.ScaleConfig
{
    /// <summary>
    /// winScaleIOState.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(IWindowCompose))]
    [ExportMetadata("name", "MI0521")]
    public partial class winScaleIOState : IWindowCompose
    {
        /// <summary>
        /// Settings passed in by the host. Loaded reads CommType from it and the item descriptions
        /// read Language from it.
        /// </summary>
        private Dictionary<string, string> dicConfig;
        private IOpcuaConfig OPCConfig
        {
            get;
            set;
        }

        /// <summary>
        /// Created in Loaded and disposed in Unloaded. The subscription is built on it once the
        /// connection completes.
        /// </summary>
        protected IOpcuaSession OpcuaSession;
        protected IOpcuaSubscription OpcuadatachangeSubscription;
        /// <summary>
        /// OPC 服务端实体
        /// </summary>
        protected Server OpcServer
        {
            get;
            set;
        }
        /// <summary>
        /// OPC组实体
        /// </summary>
        protected IOpcuaGroup OpcGroup
        {
            get;
            set;
        }

        /// <summary>
        /// Built in the ConnectComplete handler. Its arrays are indexed by ServerHandle - 1, and it
        /// becomes the DataContext of tab_IOState.
        /// </summary>
        protected IOStateModel ioStateModel;

        protected Dictionary<string, Hashtable> dicLanguages = new Dictionary<string, Hashtable>();

        public winScaleIOState(Dictionary<string, string> dicConfig)
        {
            InitializeComponent();
            this.dicConfig = dicConfig;
        }
        /// <summary>
        /// Only this constructor sets OPCConfig, which Loaded hands to the session.
        /// </summary>
        public winScaleIOState(Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, Hashtable> dicFormLanguages, IOpcuaConfig OPCConfig)
        {
            InitializeComponent();
            this.dicLanguages = dicLanguages;
            this.dicConfig = dicConfig;
            this.OPCConfig = OPCConfig;
        }

        private void IWindowCompose_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Stays 0 when the key is missing or its text is not a number, because TryParse
                // leaves 0 on failure.
                int CommType = 0;
                if (dicConfig != null && dicConfig.ContainsKey("CommType"))
                {
                    int.TryParse(dicConfig["CommType"], out CommType);
                }

                //当前OPCSVR连接属于 iO或者ZJ
                OpcServer = OPCServers.opcServices.Where(server => server.CommType == CommType && server.Num == 100).FirstOrDefault();

                // If no server matched, OpcServer is null and this line throws; the exception is
                // logged and shown in a message box, and no session is made. WcfClient and any
                // CommType above OpcuaClient get a ZJSession; all others get an OpcuaSession with
                // GroupName.
                if (OpcServer.CommType == CommTypeEnum.WcfClient || OpcServer.CommType > CommTypeEnum.OpcuaClient)
                {
                    OpcuaSession = new ZJSession(OPCConfig, OpcServer);
                    // The handler is attached before Create, so a completion raised during Create
                    // reaches it.
                    OpcuaSession.ConnectComplete += OpcuaSession_ConnectComplete;
                    OpcuaSession.Create();
                }
                else
                {
                    OpcuaSession = new OpcuaSession(OPCConfig, OpcServer, GroupName);
                    OpcuaSession.ConnectComplete += OpcuaSession_ConnectComplete;
                    OpcuaSession.Create();
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.DB);
                MessageBox.Show(ex.Message);
            }

        }

        /// <summary>
        /// Row height in pixels for the input and output grids, and the number of items placed side
        /// by side in one grid row.
        /// </summary>
        private int iHeight = 30;
        private int oHeight = 30;
        private Brush fontColor = new SolidColorBrush(Colors.White);
        private int iColumnCount = 2;
        private int oColumnCount = 2;
        /// <summary>
        /// Names the server group whose items are shown; the same name is also passed to the
        /// session and the subscription.
        /// </summary>
        private string GroupName = "ScaleIOState";
        /// <summary>
        /// opcua连接完成事件
        /// </summary>
        private void OpcuaSession_ConnectComplete(bool Status)
        {
            try
            {
                if (OpcServer != null)
                {
                    Group opcgroup = OpcServer.Groups.Where(n => n.Name == GroupName).FirstOrDefault();

                    if (opcgroup != null && opcgroup.Items != null)
                    {
                        if (OpcServer.CommType == CommTypeEnum.WcfClient || OpcServer.CommType > CommTypeEnum.OpcuaClient)
                        {
                            // The subscription type follows the same CommType rule as the session
                            // in Loaded, and both kinds forward changed items to
                            // DataChangeSubscription.
                            OpcuadatachangeSubscription = new ZJSubscription(OpcuaSession, opcgroup.Items, GroupName, new Opc.Ua.Reference.Client.Event.ReceiveEvent.DataChangeEventHandler(DataChangeSubscription));
                        }
                        else
                        {
                            OpcuadatachangeSubscription = new OpcuaSubscription(OpcuaSession, opcgroup.Items, GroupName, new Opc.Ua.Reference.Client.Event.ReceiveEvent.DataChangeEventHandler(DataChangeSubscription));
                        }

                        //加入所有OP事件监控确保无漏信号

                        this.ioStateModel = new IOStateModel(
                            opcgroup.Items.Where(io => io.Type == "I").Count(),
                            opcgroup.Items.Where(io => io.Type == "O").Count());


                        // Each input goes to slot ServerHandle - 1, so input handles must run from
                        // 1 to the input count: three inputs with handles 1, 2 and 3 fill slots 0,
                        // 1 and 2. A handle outside that range throws, the catch shows the
                        // message, and the grid is not built. A slot with no matching item stays
                        // null.
                        foreach (Item OItem in opcgroup.Items.Where(io => io.Type == "I"))
                        {
                            this.ioStateModel.InputStateNotifys[OItem.ServerHandle - 1] = new IOStateNotify();
                            this.ioStateModel.InputStateNotifys[OItem.ServerHandle - 1].SNo = OItem.ServerHandle;
                            // The text comes from the global language table for the configured
                            // Language when that table holds a non-null entry for the item's code,
                            // and otherwise from the item's own Description. A missing Language
                            // key in dicConfig throws.
                            this.ioStateModel.InputStateNotifys[OItem.ServerHandle - 1].Description = AutoScale.CommonClass.GlobalParams.dicLanguages[this.dicConfig["Language"]].ContainsKey(OItem.LanguageCode) && AutoScale.CommonClass.GlobalParams.dicLanguages[this.dicConfig["Language"]][OItem.LanguageCode] != null
                                ? AutoScale.CommonClass.GlobalParams.dicLanguages[this.dicConfig["Language"]][OItem.LanguageCode].ToString()
                                : OItem.Description;
                            this.ioStateModel.InputStateNotifys[OItem.ServerHandle - 1].Address = OItem.Name;
                        }

                        // Outputs use their own array and the same ServerHandle - 1 rule, so input
                        // handles and output handles each start at 1.
                        foreach (Item OItem in opcgroup.Items.Where(io => io.Type == "O"))
                        {
                            this.ioStateModel.OutPutStateNotifys[OItem.ServerHandle - 1] = new IOStateNotify();
                            this.ioStateModel.OutPutStateNotifys[OItem.ServerHandle - 1].SNo = OItem.ServerHandle;
                            this.ioStateModel.OutPutStateNotifys[OItem.ServerHandle - 1].Description = AutoScale.CommonClass.GlobalParams.dicLanguages[this.dicConfig["Language"]].ContainsKey(OItem.LanguageCode) && AutoScale.CommonClass.GlobalParams.dicLanguages[this.dicConfig["Language"]][OItem.LanguageCode] != null
                                ? AutoScale.CommonClass.GlobalParams.dicLanguages[this.dicConfig["Language"]][OItem.LanguageCode].ToString()
                                : OItem.Description;
                            this.ioStateModel.OutPutStateNotifys[OItem.ServerHandle - 1].Address = OItem.Name;


                        }

                        // Invoke runs the binding and grid building on tab_IOState's dispatcher
                        // thread and waits for them to finish, because WPF elements may only be
                        // touched from the thread that owns them.
                        tab_IOState.Dispatcher.Invoke(new Action(() =>
                        {
                            tab_IOState.DataContext = this.ioStateModel;
                            LoadData();
                        }));
                    }

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Called with each batch of changed items. Items are split by Type, and each one writes to
        /// the slot at ServerHandle - 1, whose Status the matching grid cell binds to.
        /// </summary>
        private void DataChangeSubscription(Item[] values, object requestHandle)
        {
            try
            {
                if (this.ioStateModel.InputStateNotifys.Length > 0)
                {
                    foreach (Item TempItem in values.Where(io => io.Type == "I"))
                    {
                        //初始化正常并且变化数据才显示
                        if (TempItem.ResultID == true)
                        {
                            // A null value shows as off. A value that is not a bool throws, and
                            // the catch logs it and drops the rest of the batch.
                            this.ioStateModel.InputStateNotifys[TempItem.ServerHandle - 1].Status = TempItem.Value != null ? (bool)TempItem.Value : false;
                        }

                    }

                }

                if (this.ioStateModel.OutPutStateNotifys.Length > 0)
                {
                    foreach (Item TempItem in values.Where(io => io.Type == "O"))
                    {
                        //初始化正常并且变化数据才显示
                        if (TempItem.ResultID == true)
                        {
                            this.ioStateModel.OutPutStateNotifys[TempItem.ServerHandle - 1].Status = TempItem.Value != null ? (bool)TempItem.Value : false;
                        }

                    }

                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.DB);
            }

        }

        /// <summary>
        /// 加载动态数据
        /// </summary>
        private void LoadData()
        {
            try
            {
                // With no inputs and no outputs the method returns before clearing anything, so
                // the grids keep whatever they showed before.
                if (this.ioStateModel.InputStateNotifys.Length <= 0 &&
                    this.ioStateModel.OutPutStateNotifys.Length <= 0
                   )
                    return;

                ccIOState ct;
                ccIOStateHead cth;

                // A new connection loads the data again, so the grids start empty each time.
                inputGridHead.Children.Clear(); inputGridHead.RowDefinitions.Clear();
                inputGrid.Children.Clear(); inputGrid.RowDefinitions.Clear();
                outputGridHead.Children.Clear(); outputGridHead.RowDefinitions.Clear();
                outputGrid.Children.Clear(); outputGrid.RowDefinitions.Clear();

                // One header per column, so each half of the grid has its own captions; they share
                // the one header row.
                for (int column = 0; column < this.iColumnCount; column++)
                {
                    // Only the first pass adds the single header row, which all header columns
                    // share.
                    if (column == 0) inputGridHead.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(iHeight, GridUnitType.Pixel) });
                    cth = new ccIOStateHead();
                    cth.ContentForeground = fontColor;

                    // Header captions come from resources keyed SNo, Description, Address and
                    // Status, so the text shown is whatever those resources hold.
                    cth.SetResourceReference(ccIOStateHead.SNoProperty, "SNo");
                    cth.SetResourceReference(ccIOStateHead.DescriptionProperty, "Description");
                    cth.SetResourceReference(ccIOStateHead.AddressProperty, "Address");
                    cth.SetResourceReference(ccIOStateHead.StatusProperty, "Status");

                    Grid.SetRow(cth, 0);
                    Grid.SetColumn(cth, column);
                    inputGridHead.Children.Add(cth);
                }

                for (int row = 0; row < this.ioStateModel.InputStateNotifys.Length; row++)
                {
                    // One grid row holds iColumnCount items.
                    if (row % iColumnCount == 0) inputGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(iHeight, GridUnitType.Pixel) });
                    ct = new ccIOState();
                    ct.ContentForeground = fontColor;
                    ct.SetResourceReference(ccIOState.False_ImageProperty, "G-off");
                    ct.SetResourceReference(ccIOState.True_ImageProperty, "G-on");

                    // Each binding is a path into the DataContext set just before LoadData; row 3,
                    // for example, binds to InputStateNotifys[3].Status. A slot left null shows
                    // nothing.
                    ct.SetBinding(ccIOState.SNoProperty, string.Format("InputStateNotifys[{0}].SNo", row));
                    ct.SetBinding(ccIOState.AddressProperty, string.Format("InputStateNotifys[{0}].Address", row));
                    ct.SetBinding(ccIOState.StatusProperty, string.Format("InputStateNotifys[{0}].Status", row));
                    ct.SetBinding(ccIOState.DescriptionProperty, string.Format("InputStateNotifys[{0}].Description", row));

                    // The item index becomes a grid cell. With 5 inputs and 2 columns, items 0 and
                    // 1 fill row 0, items 2 and 3 fill row 1, and item 4 sits alone in row 2,
                    // column 0, which gives three 30-pixel rows.
                    Grid.SetRow(ct, row / iColumnCount);
                    Grid.SetColumn(ct, row % iColumnCount);

                    inputGrid.Children.Add(ct);
                }

                for (int column = 0; column < this.oColumnCount; column++)
                {
                    if (column == 0) outputGridHead.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(oHeight, GridUnitType.Pixel) });
                    cth = new ccIOStateHead();
                    cth.ContentForeground = fontColor;

                    cth.SetResourceReference(ccIOStateHead.SNoProperty, "SNo");
                    cth.SetResourceReference(ccIOStateHead.DescriptionProperty, "Description");
                    cth.SetResourceReference(ccIOStateHead.AddressProperty, "Address");
                    cth.SetResourceReference(ccIOStateHead.StatusProperty, "Status");

                    Grid.SetRow(cth, 0);
                    Grid.SetColumn(cth, column);
                    outputGridHead.Children.Add(cth);
                }

                for (int row = 0; row < this.ioStateModel.OutPutStateNotifys.Length; row++)
                {
                    // Outputs use the same layout as inputs, with oColumnCount items per row and
                    // oHeight as the row height.
                    if (row % oColumnCount == 0) outputGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(oHeight, GridUnitType.Pixel) });
                    ct = new ccIOState();
                    ct.ContentForeground = fontColor;
                    ct.SetResourceReference(ccIOState.False_ImageProperty, "G-off");
                    ct.SetResourceReference(ccIOState.True_ImageProperty, "G-on");

                    ct.SetBinding(ccIOState.SNoProperty, string.Format("OutPutStateNotifys[{0}].SNo", row));
                    ct.SetBinding(ccIOState.AddressProperty, string.Format("OutPutStateNotifys[{0}].Address", row));
                    ct.SetBinding(ccIOState.StatusProperty, string.Format("OutPutStateNotifys[{0}].Status", row));
                    ct.SetBinding(ccIOState.DescriptionProperty, string.Format("OutPutStateNotifys[{0}].Description", row));

                    Grid.SetRow(ct, row / oColumnCount);
                    Grid.SetColumn(ct, row % oColumnCount);

                    outputGrid.Children.Add(ct);


                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.DB);
            }
        }


        /// <summary>
        /// 上传文件按钮上传文件
        /// </summary>
        private void btnUpload_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
                openFileDialog.Filter = "(*.xlsx)|*.xlsx|(*.xls)|*.xls";
                // The start folder comes from the ImportPath app setting. If that key is missing,
                // ToString throws and the catch logs the error under the FILE log type.
                openFileDialog.InitialDirectory = ConfigurationManager.AppSettings["ImportPath"].ToString(); //选择导入目录
                openFileDialog.Multiselect = false;
                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    DataTable dt = new XLSXFileHelper().GetDataTable(openFileDialog.FileName, 0, true, 8, false);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.FILE);
            }
        }

        /// <summary>
        /// Disposes only the session created in Loaded. Loading the window again makes a new
        /// session, and its ConnectComplete rebuilds the model and the grids.
        /// </summary>
        private void IWindowCompose_Unloaded(object sender, RoutedEventArgs e)
        {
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
