/*
 * Shows the live on/off state of one area's inputs and outputs, read through a communication
 * session chosen from the system's configured servers. Loading the window picks the server and
 * opens a session. When that session reports completion, the window looks up the item group,
 * subscribes to its changes and builds an IOStateModel with one entry per input and per output. It
 * then builds the grid controls bound to those entries on the UI thread. Data-change callbacks
 * write each item's Status into the model. Unloading the window disposes the session.
 */
using AutoScale.CommonClass;
using Common;
using Opc.Ua.Reference.Client;
using Opc.Ua.Reference.Client.Device;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ControllerLib.Business.Enum;

namespace AutoScale.Forms.ScaleConfig
{
    /// <summary>
    /// winAreaIOState.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(ComponentParts.IWindowCompose))]
    [ExportMetadata("name", "MI0522")]
    public partial class winAreaIOState : ComponentParts.IWindowCompose
    {
        private IOpcuaConfig OPCConfig { get; set; }
        /// <summary>
        /// Window settings. "CommType" selects the server and "Language" selects the description
        /// table; the "Language" key is read without a presence check once the group is found.
        /// </summary>
        private Dictionary<string, string> dicConfig;
        protected IOpcuaSession OpcuaSession;
        protected IOpcuaSubscription OpcuadatachangeSubscription;
        protected Server OpcServer { get; set; }
        protected IOpcuaGroup OpcGroup { get; set; }
        /// <summary>
        /// Assigned from the constructor, but descriptions are looked up in
        /// GlobalParams.dicLanguages instead.
        /// </summary>
        protected Dictionary<string, Hashtable> dicLanguages = new Dictionary<string, Hashtable>();
        protected IOStateModel ioStateModel;
        /// <summary>
        /// Pixel height given to every header and state row.
        /// </summary>
        private int height = 30;
        private System.Windows.Media.Brush fontColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
        /// <summary>
        /// Number of state controls placed side by side in each grid; also the number of header
        /// controls added above each grid.
        /// </summary>
        private int columnCount = 2;
        /// <summary>
        /// Used both to find the item group in the server's configuration and as the group name
        /// passed to the session and subscription.
        /// </summary>
        private string GroupName = "AreaIOState";

        /// <summary>
        /// Only stores its arguments; no connection is made until the Loaded handler runs.
        /// </summary>
        public winAreaIOState(Dictionary<string, string> dicConfig,
            Dictionary<string, Hashtable> dicLanguages,
            Dictionary<string, Hashtable> dicFormLanguages,
            IOpcuaConfig OPCConfig)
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
                // Stays 0 when the key is missing or its text does not parse as an integer.
                int CommType = 0;
                if (dicConfig != null && dicConfig.ContainsKey("CommType"))
                {
                    int.TryParse(dicConfig["CommType"], out CommType);
                }
                // The server must match the configured CommType and have Num 100. If none matches,
                // the next line throws, and the catch below logs the exception and shows its
                // message.
                OpcServer = AutoScale.SystemConfig.OPCServers.opcServices.Where(server => server.CommType == CommType && server.Num == 100).FirstOrDefault();

                // WcfClient and every CommType ordered after OpcuaClient in the enum use
                // ZJSession; all other types use OpcuaSession. The same test at the subscription
                // step must stay identical so that each session gets the matching subscription
                // type.
                if (OpcServer.CommType == CommTypeEnum.WcfClient || OpcServer.CommType > CommTypeEnum.OpcuaClient)
                {
                    OpcuaSession = new ZJSession(OPCConfig, OpcServer);
                    OpcuaSession.ConnectComplete += this.OpcuaSession_ConnectComplete;
                    OpcuaSession.Create();
                }
                else
                {
                    // Only this session type receives the group name at construction.
                    OpcuaSession = new OpcuaSession(OPCConfig, OpcServer, GroupName);
                    OpcuaSession.ConnectComplete += this.OpcuaSession_ConnectComplete;
                    OpcuaSession.Create();
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.defaultLog);
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Runs once the session finishes connecting. Everything built here depends on OpcServer
        /// having been set by the Loaded handler.
        /// </summary>
        private void OpcuaSession_ConnectComplete(bool Status)
        {

            try
            {
                if (OpcServer != null)
                {
                    // Finds the group by name. With no matching group, or a group without items,
                    // nothing is subscribed and the grids stay empty.
                    var group = OpcServer.Groups.Where(n => n.Name == GroupName).FirstOrDefault();
                    if (group is Group && group.Items != null)
                    {
                        if (OpcServer.CommType == CommTypeEnum.WcfClient || OpcServer.CommType > CommTypeEnum.OpcuaClient)
                        {
                            // DataChangeSubscription is passed as the callback that receives
                            // changed items for this group.
                            OpcuadatachangeSubscription = new ZJSubscription(OpcuaSession, group.Items, GroupName, DataChangeSubscription);
                        }
                        else
                        {
                            OpcuadatachangeSubscription = new OpcuaSubscription(OpcuaSession, group.Items, GroupName, DataChangeSubscription);
                        }
                        // Array sizes equal the count of items of each type. Each item is stored
                        // at ServerHandle - 1, so within each type the handles must run from 1 up
                        // to that count. For example, with three inputs, handles 1, 2 and 3 fill
                        // indexes 0, 1 and 2, while a handle of 4 would throw and its message
                        // would be shown.
                        ioStateModel = new IOStateModel(group.Items.Where(io => io.Type == "I").Count(), group.Items.Where(io => io.Type == "O").Count());
                        foreach (var ioItem in group.Items.Where(io => io.Type == "I"))
                        {
                            ioStateModel.InputStateNotifys[ioItem.ServerHandle - 1] = new IOStateNotify();
                            ioStateModel.InputStateNotifys[ioItem.ServerHandle - 1].SNo = ioItem.ServerHandle;
                            // Uses the text for the item's LanguageCode in the configured language
                            // when the entry exists and is not null, otherwise the item's own
                            // Description.
                            ioStateModel.InputStateNotifys[ioItem.ServerHandle - 1].Description = AutoScale.CommonClass.GlobalParams.dicLanguages[dicConfig["Language"]].ContainsKey(ioItem.LanguageCode) && AutoScale.CommonClass.GlobalParams.dicLanguages[dicConfig["Language"]][ioItem.LanguageCode] != null ? AutoScale.CommonClass.GlobalParams.dicLanguages[dicConfig["Language"]][ioItem.LanguageCode].ToString() : ioItem.Description;
                            ioStateModel.InputStateNotifys[ioItem.ServerHandle - 1].Address = ioItem.Name;
                        }
                        foreach (var ioItem in group.Items.Where(io => io.Type == "O"))
                        {
                            ioStateModel.OutPutStateNotifys[ioItem.ServerHandle - 1] = new IOStateNotify();
                            ioStateModel.OutPutStateNotifys[ioItem.ServerHandle - 1].SNo = ioItem.ServerHandle;
                            ioStateModel.OutPutStateNotifys[ioItem.ServerHandle - 1].Description = AutoScale.CommonClass.GlobalParams.dicLanguages[dicConfig["Language"]].ContainsKey(ioItem.LanguageCode) && AutoScale.CommonClass.GlobalParams.dicLanguages[dicConfig["Language"]][ioItem.LanguageCode] != null ? AutoScale.CommonClass.GlobalParams.dicLanguages[dicConfig["Language"]][ioItem.LanguageCode].ToString() : ioItem.Description;
                            ioStateModel.OutPutStateNotifys[ioItem.ServerHandle - 1].Address = ioItem.Name;
                        }
                        // The grids and the DataContext can only be touched on the UI thread, so
                        // this part runs there. Invoke waits until the controls are built.
                        tab_IOState.Dispatcher.Invoke(new Action(() =>
                        {
                            tab_IOState.DataContext = ioStateModel;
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
        /// Updates only the Status of the entries already created. Items are matched to entries by
        /// ServerHandle - 1, the same index used when the entries were built.
        /// </summary>
        private void DataChangeSubscription(Item[] values, Object requestHandle)
        {
            try
            {
                // Skips inputs entirely when the group had none.
                if (ioStateModel.InputStateNotifys.Length > 0)
                {
                    foreach (Item item in values.Where(io => io.Type == "I"))
                    {
                        // Items whose ResultID is false are skipped, so their entry keeps its last
                        // status.
                        if (item.ResultID)
                        {
                            // A null value is shown as off. A non-bool value makes the cast throw,
                            // and the catch logs it; any later items in the same batch are not
                            // applied.
                            ioStateModel.InputStateNotifys[item.ServerHandle - 1].Status = item.Value == null ? false : (bool)item.Value;
                        }
                    }
                }
                if (ioStateModel.OutPutStateNotifys.Length > 0)
                {
                    foreach (Item item in values.Where(io => io.Type == "O"))
                    {
                        if (item.ResultID)
                        {
                            ioStateModel.OutPutStateNotifys[item.ServerHandle - 1].Status = item.Value == null ? false : (bool)item.Value;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.defaultLog);
            }
        }

        /// <summary>
        /// Builds the visual rows from the model. It must run after DataContext is set, because
        /// every state control is bound by index path into ioStateModel.
        /// </summary>
        private void LoadData()
        {
            try
            {
                // With no inputs and no outputs, not even the headers are added.
                if (ioStateModel.InputStateNotifys.Length == 0 && ioStateModel.OutPutStateNotifys.Length == 0) return;
                // One header per display column, so each column of states has its own captions.
                // Header captions come from resource keys and update if those resources change.
                for (int i = 0; i < columnCount; i++)
                {
                    inputGridHead.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(height, GridUnitType.Pixel) });
                    var ioStateHead = new CommonControl.ccIOStateHead();
                    ioStateHead.ContentForeground = fontColor;
                    ioStateHead.SetResourceReference(CommonControl.ccIOStateHead.SNoProperty, "SNo");
                    ioStateHead.SetResourceReference(CommonControl.ccIOStateHead.DescriptionProperty, "Description");
                    ioStateHead.SetResourceReference(CommonControl.ccIOStateHead.AddressProperty, "Address");
                    ioStateHead.SetResourceReference(CommonControl.ccIOStateHead.StatusProperty, "Status");
                    Grid.SetRow(ioStateHead, 0);
                    Grid.SetColumn(ioStateHead, i);
                    inputGridHead.Children.Add(ioStateHead);
                }

                // One ccIOState per input, in model order.
                for (int i = 0; i < ioStateModel.InputStateNotifys.Length; i++)
                {
                    inputGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(height, GridUnitType.Pixel) });
                    var ioState = new CommonControl.ccIOState();
                    ioState.ContentForeground = fontColor;
                    // The off and on images are resolved by resource key. The Status binding
                    // presumably selects between them.
                    ioState.SetResourceReference(CommonControl.ccIOState.False_ImageProperty, "G-off");
                    ioState.SetResourceReference(CommonControl.ccIOState.True_ImageProperty, "G-on");
                    // The index is written into the binding path, so control i always shows entry
                    // i of the array.
                    ioState.SetBinding(CommonControl.ccIOState.SNoProperty, string.Format("InputStateNotifys[{0}].SNo", i));
                    ioState.SetBinding(CommonControl.ccIOState.AddressProperty, string.Format("InputStateNotifys[{0}].Address", i));
                    ioState.SetBinding(CommonControl.ccIOState.StatusProperty, string.Format("InputStateNotifys[{0}].Status", i));
                    ioState.SetBinding(CommonControl.ccIOState.DescriptionProperty, string.Format("InputStateNotifys[{0}].Description", i));
                    // Items fill the grid row by row, two per row. For example, i = 5 goes to row
                    // 5 / 2 = 2 and column 5 % 2 = 1.
                    Grid.SetRow(ioState, i / columnCount);
                    Grid.SetColumn(ioState, i % columnCount);
                    inputGrid.Children.Add(ioState);
                }

                for (int i = 0; i < columnCount; i++)
                {
                    outputGridHead.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(height, GridUnitType.Pixel) });
                    var ioStateHead = new CommonControl.ccIOStateHead();
                    ioStateHead.ContentForeground = fontColor;
                    ioStateHead.SetResourceReference(CommonControl.ccIOStateHead.SNoProperty, "SNo");
                    ioStateHead.SetResourceReference(CommonControl.ccIOStateHead.DescriptionProperty, "Description");
                    ioStateHead.SetResourceReference(CommonControl.ccIOStateHead.AddressProperty, "Address");
                    ioStateHead.SetResourceReference(CommonControl.ccIOStateHead.StatusProperty, "Status");
                    Grid.SetRow(ioStateHead, 0);
                    Grid.SetColumn(ioStateHead, i);
                    outputGridHead.Children.Add(ioStateHead);
                }

                // Same layout as the inputs, bound to OutPutStateNotifys.
                for (int i = 0; i < ioStateModel.OutPutStateNotifys.Length; i++)
                {
                    outputGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(height, GridUnitType.Pixel) });
                    var ioState = new CommonControl.ccIOState();
                    ioState.ContentForeground = fontColor;
                    ioState.SetResourceReference(CommonControl.ccIOState.False_ImageProperty, "G-off");
                    ioState.SetResourceReference(CommonControl.ccIOState.True_ImageProperty, "G-on");
                    ioState.SetBinding(CommonControl.ccIOState.SNoProperty, string.Format("OutPutStateNotifys[{0}].SNo", i));
                    ioState.SetBinding(CommonControl.ccIOState.AddressProperty, string.Format("OutPutStateNotifys[{0}].Address", i));
                    ioState.SetBinding(CommonControl.ccIOState.StatusProperty, string.Format("OutPutStateNotifys[{0}].Status", i));
                    ioState.SetBinding(CommonControl.ccIOState.DescriptionProperty, string.Format("OutPutStateNotifys[{0}].Description", i));
                    Grid.SetRow(ioState, i / columnCount);
                    Grid.SetColumn(ioState, i % columnCount);
                    outputGrid.Children.Add(ioState);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.defaultLog);
            }
        }

        /// <summary>
        /// Disposing the session when the window leaves the tree ends its connection. Any error is
        /// shown to the user rather than logged.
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
