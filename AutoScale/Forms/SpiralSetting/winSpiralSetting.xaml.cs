/*
 * Shows and edits which blower serves each spiral feeder on two sides, main and assistant, each
 * held as 12 PipelineValve objects bound to three grids apiece. On load the window builds the
 * valves, picks the OPC server whose CommType matches the configured one and whose Num is 100, and
 * opens the kind of session that server needs. Once connected, it subscribes to the
 * "HelixSuctionSetting" group so DataChangeSubscription copies each reported bool into the
 * matching blower valve, and it creates a write group for the click handlers. A click toggles one
 * blower-to-feeder item on the server after checking the one-blower-per-feeder and
 * four-feeders-per-blower limits; unloading disposes the session.
 */
using Common;
using ComponentParts;
using Opc.Ua.Reference.Client;
using Opc.Ua.Reference.Client.Event;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using System.Windows;
using ControllerLib.Business.Enum;

namespace AutoScale.Forms.SpiralSetting
{
    [Export(typeof(IWindowCompose))]
    [ExportMetadata("name", "MI0507")]
    public partial class winSpiralSetting : IWindowCompose
    {
        #region 变量
        /// <summary>
        /// dicConfig
        /// </summary>
        private Dictionary<string, string> dicConfig;

        /// <summary>
        /// OPC会话
        /// </summary>
        protected IOpcuaSession OpcuaSession;

        /// <summary>
        /// 数据改变订阅
        /// </summary>
        protected IOpcuaSubscription OpcuadatachangeSubscription;

        #endregion

        #region 属性

        /// <summary>
        /// 主阀门
        /// </summary>
        public PipelineValve[] HostPipelineValves { get; set; }

        /// <summary>
        /// 辅阀门
        /// </summary>
        public PipelineValve[] AssistantPipelineValves { get; set; }

        /// <summary>
        /// 主配置文件
        /// </summary>
        private IOpcuaConfig OPCConfig { get; set; }

        /// <summary>
        /// 服务器
        /// </summary>
        protected Opc.Ua.Reference.Client.Device.Server OpcServer { get; set; }

        /// <summary>
        /// 分组
        /// </summary>
        protected IOpcuaGroup OpcGroup { get; set; }
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dicConfig"></param>
        public winSpiralSetting(Dictionary<string, string> dicConfig)
        {
            InitializeComponent();

            // The config dictionary is read on Loaded for "CommType"; this constructor leaves
            // OPCConfig unset, so the session is later built with a null OPCConfig.
            this.dicConfig = dicConfig;
            // Twelve slots per side are filled in InitPipeLineValve; DataChangeSubscription and
            // the click handlers bound-check feeder numbers against these lengths.
            HostPipelineValves = new PipelineValve[12];
            AssistantPipelineValves = new PipelineValve[12];
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dicLanguages"></param>
        /// <param name="dicFormLanguages"></param>
        /// <param name="dicConfig"></param>
        public winSpiralSetting(Dictionary<string, string> dicConfig,
                          Dictionary<string, System.Collections.Hashtable> dicLanguages, Dictionary<string, System.Collections.Hashtable> dicFormLanguages,
                          IOpcuaConfig OPCConfig)
        {
            InitializeComponent();

            this.dicConfig = dicConfig;
            // The OPC configuration is handed to the session created in IWindowCompose_Loaded.
            this.OPCConfig = OPCConfig;
            HostPipelineValves = new PipelineValve[12];
            AssistantPipelineValves = new PipelineValve[12];
        }

        /// <summary>
        /// Fills both arrays with valves numbered 1 to 12 (index + 1) and binds the same array to
        /// all three grids on each side, so every grid works on the same valve objects. It must run
        /// before the subscription starts, since DataChangeSubscription indexes into these
        /// elements.
        /// </summary>
        private void InitPipeLineValve()
        {
            try
            {
                for (int index = 0; index < HostPipelineValves.Length; index++)
                {
                    HostPipelineValves[index] = new PipelineValve(index + 1);
                }
                for (int index = 0; index < AssistantPipelineValves.Length; index++)
                {
                    AssistantPipelineValves[index] = new PipelineValve(index + 1);
                }

                Grid_M_01.DataContext = HostPipelineValves;
                Grid_M_02.DataContext = HostPipelineValves;
                Grid_M_03.DataContext = HostPipelineValves;

                Grid_A_01.DataContext = AssistantPipelineValves;
                Grid_A_02.DataContext = AssistantPipelineValves;
                Grid_A_03.DataContext = AssistantPipelineValves;
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Log.LogType.WINDOW);
                MessageBox.Show(ex.Message);
            }
        }
        #region IWindowCompose data

        /// <summary>
        /// Runs on load: it builds the valves, then selects the server and starts connecting; the
        /// rest of the setup waits for ConnectComplete.
        /// </summary>
        private void IWindowCompose_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                InitPipeLineValve();

                // CommType stays 0 when dicConfig is null, lacks the "CommType" key, or holds a
                // value that does not parse as an int.
                int CommType = 0;
                if (dicConfig != null)
                    if (dicConfig.ContainsKey("CommType"))
                        int.TryParse(dicConfig["CommType"], out CommType);

                // Only a server with Num 100 and the configured CommType is used; if none matches,
                // OpcServer is null, the next line throws, and the catch logs and shows the error
                // with no session created.
                OpcServer = AutoScale.SystemConfig.OPCServers.opcServices.Where(server => server.CommType == CommType && server.Num == 100).FirstOrDefault();
                // WcfClient and any CommType above OpcuaClient use a ZJSession; all others use an
                // OpcuaSession named "Setting". In both branches the ConnectComplete handler is
                // attached before Create is called, so it is in place when the connection
                // completes.
                if (OpcServer.CommType == CommTypeEnum.WcfClient || OpcServer.CommType > CommTypeEnum.OpcuaClient)
                {
                    OpcuaSession = new ZJSession(OPCConfig, OpcServer);
                    OpcuaSession.ConnectComplete += new Opc.Ua.Reference.Client.Event.ReceiveEvent.SessionEventArgs(OpcuaSession_ConnectComplete);
                    OpcuaSession.Create();
                }
                else
                {
                    OpcuaSession = new OpcuaSession(OPCConfig, OpcServer, "Setting");
                    OpcuaSession.ConnectComplete += new Opc.Ua.Reference.Client.Event.ReceiveEvent.SessionEventArgs(OpcuaSession_ConnectComplete);
                    OpcuaSession.Create();
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Log.LogType.WINDOW);
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// //会话连接成功
        /// </summary>
        private void OpcuaSession_ConnectComplete(bool Status)
        {
            try
            {
                // Looks up the "HelixSuctionSetting" group on the chosen server; without that
                // group, or without its items, neither the subscription nor OpcGroup is created,
                // and later clicks raise an exception that their catch reports.
                if (OpcServer != null)
                {
                    var Group = OpcServer.Groups.Where(n => n.Name == "HelixSuctionSetting").FirstOrDefault();
                    if (Group != null && Group.Items != null)
                    {
                        // The subscription type follows the same CommType split as the session,
                        // and DataChangeSubscription is its callback for reported item changes.
                        if (OpcServer.CommType == CommTypeEnum.WcfClient || OpcServer.CommType > CommTypeEnum.OpcuaClient)
                        {
                            OpcuadatachangeSubscription = new ZJSubscription(OpcuaSession, Group.Items, "HelixSuctionSetting", DataChangeSubscription);
                        }
                        else
                        {
                            OpcuadatachangeSubscription = new OpcuaSubscription(OpcuaSession, Group.Items, "HelixSuctionSetting", DataChangeSubscription);
                        }
                        // OpcGroup holds the group's items and is what both click handlers scan
                        // and write through; its write-complete handler is empty.
                        OpcGroup = OpcuaSession.CreateGroup(Group);
                        OpcGroup.AsyncWriteComplete += new Opc.Ua.Reference.Client.Event.ReceiveEvent.AsyncWriteCompleteEventHandler(OpcGroup_AsyncWriteComplete);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// 数据改变订阅
        /// </summary>
        /// <param name="values"></param>
        /// <param name="requestHandle"></param>
        private void DataChangeSubscription(Opc.Ua.Reference.Client.Device.Item[] values, Object requestHandle)
        {
            try
            {
                // Each item's handles encode its position as ClientHandle = blower × ServerHandle
                // + feeder, the same formula the click handlers match on.
                foreach (var item in values)
                {
                    // Items whose ResultID is false are skipped, so their valves keep the previous
                    // value.
                    if (item.ResultID)
                    {
                        // Example: ClientHandle 305 with ServerHandle 100 gives blower 3 and
                        // feeder 5, i.e. HostPipelineValves[4].BlowerValves[2]; decoding only
                        // works while the feeder number is less than ServerHandle.
                        var blowerNo = item.ClientHandle / item.ServerHandle;
                        var feederNo = item.ClientHandle % item.ServerHandle;

                        // A ServerHandle below 1000 marks a main-side item, otherwise the
                        // assistant side; e.g. ServerHandle 1000 and ClientHandle 2007 decode to
                        // blower 2 on assistant feeder 7.
                        if (item.ServerHandle < 1000)
                        {
                            // Both numbers are 1-based; a zero or out-of-range feeder or blower
                            // number is ignored rather than indexed.
                            if (feederNo > 0 && feederNo <= HostPipelineValves.Count())
                            {
                                if (blowerNo > 0 && blowerNo <= HostPipelineValves[feederNo - 1].BlowerValves.Count())
                                {
                                    // The cast expects a bool; any other value type, or a
                                    // ServerHandle of 0, throws, and the catch only logs, skipping
                                    // the remaining items in this batch.
                                    HostPipelineValves[feederNo - 1].BlowerValves[blowerNo - 1].Value = (bool)item.Value;
                                }
                            }
                           
                        }
                        else
                        {
                            if (feederNo > 0 && feederNo <= AssistantPipelineValves.Count())
                            {
                                if (blowerNo > 0 && blowerNo <= AssistantPipelineValves[feederNo - 1].BlowerValves.Count())
                                {
                                    AssistantPipelineValves[feederNo - 1].BlowerValves[blowerNo - 1].Value = (bool)item.Value;
                                }                                
                            }
                            
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Log.LogType.WINDOW);
            }
        }
        #endregion



        #region 控件事件
        /// <summary>
        /// Toggles the main-side item linking feeder BucketNo to blower Handle, both 1-based. It
        /// only sends the write; the valve's Value is changed by DataChangeSubscription when the
        /// server reports the item.
        /// </summary>
        private void ccSuctionBucket_ccClick(int BucketNo, int Handle)
        {
            try
            {
                List<Opc.Ua.Reference.Client.Device.Item> WriteItems = new List<Opc.Ua.Reference.Client.Device.Item>();
                // OpcGroup is null until ConnectComplete has created it; a click before that
                // throws into the catch below, which logs and shows the message.
                foreach (var item in OpcGroup.Items)
                {
                    // Main-side items are picked by a ClientHandle below 1000.
                    if (item.ClientHandle < 1000)
                    {
                        // Example: BucketNo 5, Handle 2 and ServerHandle 100 match the item with
                        // ClientHandle 205.
                        if (item.ClientHandle == (Handle * item.ServerHandle + BucketNo))
                        {
                            if (BucketNo <= HostPipelineValves.Count())
                            {
                                if (Handle <= HostPipelineValves[BucketNo - 1].BlowerValves.Count())
                                {
                                    // The limits apply only when switching a link on; switching
                                    // off skips them and always writes false.
                                    if (!HostPipelineValves[BucketNo - 1].BlowerValves[Handle - 1].Value)
                                    {
                                        // First rule: a feeder may have only one blower, so any
                                        // blower already on for this feeder blocks the click.
                                        // Second rule: if this blower is already on for 4 feeders,
                                        // say 1, 3, 6 and 9, a fifth is refused; valves with fewer
                                        // blowers than Handle count as off.
                                        if (HostPipelineValves[BucketNo - 1].BlowerValves.Where(v => v.Value).Count() > 0)
                                        {
                                            MessageBox.Show("其它风机已配置了该螺旋");
                                            return;
                                        }
                                        else
                                        if (HostPipelineValves.Select(b => (b.BlowerValves.Count() >= Handle ? b.BlowerValves[Handle - 1].Value : false)).Where(v => v).Count() >= 4)
                                        {
                                            MessageBox.Show("一个风机最多配置4个螺旋");
                                            return;
                                        }
                                    }

                                    // The written value is the inverse of the currently shown
                                    // state; NodeId and ClientHandle are copied from the group
                                    // item.
                                    WriteItems.Add(new Opc.Ua.Reference.Client.Device.Item()
                                    {
                                        NodeId = item.NodeId,
                                        ClientHandle = item.ClientHandle,
                                        Value = !HostPipelineValves[BucketNo - 1].BlowerValves[Handle - 1].Value
                                    });
                                }
                            }
                            // Only the first matching item is handled, even when BucketNo or
                            // Handle fails the bounds checks and nothing is written.
                            break;
                        }
                    }
                }

                // Nothing is sent when no item matched; rejected clicks have already returned
                // above.
                if (WriteItems.Count > 0)
                {
                    // The feeder number as a string is passed as the request handle of the write.
                    OpcGroup.AsyncWrite(WriteItems.ToArray(), BucketNo.ToString());
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Log.LogType.WINDOW);
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Same toggle and limits as ccSuctionBucket_ccClick, applied to AssistantPipelineValves.
        /// </summary>
        private void ccASuctionBucket_ccClick(int BucketNo, int Handle)
        {
            try
            {
                List<Opc.Ua.Reference.Client.Device.Item> WriteItems = new List<Opc.Ua.Reference.Client.Device.Item>();
                foreach (var item in OpcGroup.Items)
                {
                    // Assistant items are picked by a ClientHandle greater than 1000, so an item
                    // with ClientHandle exactly 1000 is matched by neither handler.
                    if (item.ClientHandle > 1000)
                    {

                        if (item.ClientHandle == (Handle * item.ServerHandle + BucketNo))
                        {
                            if (BucketNo <= AssistantPipelineValves.Count())
                            {
                                if (Handle <= AssistantPipelineValves[BucketNo - 1].BlowerValves.Count())
                                {
                                    if (!AssistantPipelineValves[BucketNo - 1].BlowerValves[Handle - 1].Value)
                                    {
                                        if (AssistantPipelineValves[BucketNo - 1].BlowerValves.Where(v => v.Value).Count() > 0)
                                        {
                                            MessageBox.Show("其它风机已配置了该螺旋");
                                            return;
                                        }
                                        else
                                        if (AssistantPipelineValves.Select(b => (b.BlowerValves.Count() >= Handle ? b.BlowerValves[Handle - 1].Value : false)).Where(v => v).Count() >= 4)
                                        {
                                            MessageBox.Show("一个风机最多配置4个螺旋");
                                            return;
                                        }
                                    }

                                    //辅阀门处理
                                    WriteItems.Add(new Opc.Ua.Reference.Client.Device.Item()
                                    {
                                        NodeId = item.NodeId,
                                        ClientHandle = item.ClientHandle,
                                        Value = !AssistantPipelineValves[BucketNo - 1].BlowerValves[Handle - 1].Value
                                    });
                                }
                            }
                            break;
                        }
                    }
                }

                if (WriteItems.Count > 0)
                {
                    OpcGroup.AsyncWrite(WriteItems.ToArray(), BucketNo.ToString());
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Log.LogType.WINDOW);
                MessageBox.Show(ex.Message);
            }
        }
        #endregion


        private void OpcGroup_AsyncWriteComplete(Opc.Ua.Reference.Client.Device.Item[] ItemValues, Object RequestHandle)
        {
        }
        /// <summary>
        /// Disposes the session created on load; loading the window again rebuilds the valves and
        /// creates a new session.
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

        #endregion

    }

    
}
