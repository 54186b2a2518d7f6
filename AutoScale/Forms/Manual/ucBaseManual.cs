/*
 * Provides a WPF base control for manually operating one scale's valves over an OPC UA style
 * session, and for asking a shared controller for a bucket. The constructor picks the scale's
 * server and opens either a ZJ or a standard session. On connect, InitHandshakeSubscription
 * subscribes to the "ManualMode" group and creates OpcGroup, and DataChangeHandshakeSubscription
 * then copies incoming values into ValveNotify, OtherValveNotify and ScaleProperty. A bucket
 * request runs BucketJudgment, then AskBucket on a pool thread, then the completion callback, then
 * ChannelValve, and the IsBucketJudgment flag is shared across those threads so OffButtonStatus
 * can cancel the wait. OffButtonStatus resets the outputs, disposes the session, and
 * GenerateOperatingLog turns manual actions into operation log records.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using ControllerModel;
using ControllerLib.Business.Enum;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using ControllerDAL;
using Common;
using Opc.Ua.Reference.Client.Device;
using System.Windows.Threading;
using Opc.Ua.Reference.Client;
using AutoScale.SystemConfig;
using ControllerLib.Business.Component;
using System.Threading;
using System.Reflection;
using ControllerLib.Business.Scales;
using AutoScale.CommonClass;

namespace AutoScale.Forms.Manual
{
    /// <summary>
    /// Base for the manual-operation screens of one scale: derived classes override the virtual
    /// hooks to react to subscription data, write completions and bucket results.
    /// </summary>
    public class ucBaseManual : System.Windows.Controls.UserControl
    {
        #region 定义变量

        /// <summary>
        /// Keys read here are "MachineID", "connstring" and "DBIP"; a missing key falls back to a
        /// default instead of failing.
        /// </summary>
        protected Dictionary<string, string> sysConfig { get; set; }
        /// <summary>
        /// ScaleType selects the OPC server and names the subscription, and DecimalDigit scales raw
        /// weights. ScaleValue and MiddleScaleValue are overwritten from subscription data.
        /// </summary>
        protected ScaleAttribute ScaleProperty { get; set; }
        /// <summary>
        /// Its properties are named Valve_01 to Valve_20 and are set by reflection from items whose
        /// client handle is 20 or less.
        /// </summary>
        protected ValveNotify ValveNotify { get; set; }
        /// <summary>
        /// Receives the valve items with client handles 113 to 122, apart from 117 and 118.
        /// </summary>
        protected OtherValveNotify OtherValveNotify { get; set; }
        //opc配置信息
        protected IOpcuaConfig OPCConfig { get; set; }
        /// <summary>
        /// Chosen once in the constructor, and FirstOrDefault leaves it null when no server
        /// matches.
        /// </summary>
        protected Server OpcServer { get; set; }
        //opc会话连接
        protected IOpcuaSession OpcuaSession;
        /// <summary>
        /// Stays null until InitHandshakeSubscription finds the "ManualMode" group after
        /// connecting, and OffButtonStatus checks it for null before writing.
        /// </summary>
        protected IOpcuaGroup OpcGroup { get; set; }
        //握手信号订阅
        protected IOpcuaSubscription OpcuaHandshakeScalesSubscription;
        //PLC计量称通道通道类
        ScaleChannel ScaleChannelController;

        //组分名称转换成编号
        protected MaterialAndBucket materialAndBucket;

        /// <summary>
        /// Used when sysConfig has no "MachineID" entry.
        /// </summary>
        protected string MachineID = "1";

        /// <summary>
        /// Written by the UI thread (BucketJudgment, OffButtonStatus) and by the pool thread
        /// (AskBucket, AskBucketCompleteCallback); both AskBucket loops stop as soon as it is
        /// false.
        /// </summary>
        private bool IsBucketJudgment = false;

        /// <summary>
        /// 添加操作记录数据类
        /// </summary>
        D_OperationLog dboOperationLog;

        #endregion

        #region 初始化数据

        /// <summary>
        /// Leaves every configuration and connection member unset; only MachineID keeps its
        /// default.
        /// </summary>
        public ucBaseManual()
        {
        }
        /// <summary>
        /// 初始化OPC配置
        /// </summary>
        public ucBaseManual(Dictionary<string, string> sysConfig, ScaleAttribute ScaleProperty, IOpcuaConfig OpcuaConfig, ScaleChannel ScaleChannelController)
        {
            // A single try covers all setup, so an exception is logged and every member after the
            // failing step stays unset.
            try
            {
                this.sysConfig = sysConfig;
                this.ScaleProperty = ScaleProperty;
                this.OPCConfig = OpcuaConfig;
                this.ScaleChannelController = ScaleChannelController;
                this.ValveNotify = new ValveNotify();
                this.OtherValveNotify = new OtherValveNotify();
                if (sysConfig.ContainsKey("MachineID"))
                {
                    MachineID = sysConfig["MachineID"];
                }
                else
                {
                    MachineID = "1";
                }
                // "connstring" is used as a format string whose placeholders receive the DBIP
                // value and the number 15; without both keys the parameterless constructor is
                // used.
                if (sysConfig.ContainsKey("connstring") && sysConfig.ContainsKey("DBIP"))
                    materialAndBucket = new MaterialAndBucket(string.Format(sysConfig["connstring"],
                        sysConfig["DBIP"], 15));
                else
                    materialAndBucket = new MaterialAndBucket();
                // Matches the global MachineAttribute.CommType and the scale type's numeric value
                // against each server's Num.
                OpcServer = OPCServers.opcServices.Where(server => server.CommType == MachineAttribute.CommType && server.Num == (int)ScaleProperty.ScaleType).FirstOrDefault();
                // WcfClient or any CommType above OpcuaClient gets a ZJSession, and everything
                // else gets the standard OpcuaSession. InitHandshakeSubscription repeats the same
                // test so the subscription type matches the session type.
                if (OpcServer.CommType == CommTypeEnum.WcfClient || OpcServer.CommType > CommTypeEnum.OpcuaClient)
                {
                    OpcuaSession = new ZJSession(OpcuaConfig, OpcServer);
                    // The handler is attached before Create, so a completion raised during Create
                    // still reaches it.
                    OpcuaSession.ConnectComplete += OpcuaSession_ConnectComplete;
                    OpcuaSession.Create();
                }
                else
                {
                    OpcuaSession = new Opc.Ua.Reference.Client.OpcuaSession(OpcuaConfig, OpcServer, "");
                    OpcuaSession.ConnectComplete += OpcuaSession_ConnectComplete;
                    OpcuaSession.Create();
                }

                // The operation log reads its connection from GlobalParams.dicConfig, not from
                // sysConfig, and falls back to the parameterless constructor.
                if (GlobalParams.dicConfig != null && GlobalParams.dicConfig.ContainsKey("connstring") && GlobalParams.dicConfig.ContainsKey("DBIP"))
                    dboOperationLog = new D_OperationLog(string.Format(GlobalParams.dicConfig["connstring"], GlobalParams.dicConfig["DBIP"], 15));
                else
                    dboOperationLog = new D_OperationLog();
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Status is not checked, so a subscription is attempted after every connect completion.
        /// </summary>
        void OpcuaSession_ConnectComplete(bool Status)
        {
            InitHandshakeSubscription();
        }

        /// <summary>
        /// Does nothing without a server, or without a "ManualMode" group that has items, which
        /// leaves OpcGroup null.
        /// </summary>
        protected virtual void InitHandshakeSubscription()
        {
            try
            {
                if (OpcServer != null)
                {
                    Group handshakeGroup = OpcServer.Groups.Where(n => n.Name == "ManualMode").FirstOrDefault();
                    if (handshakeGroup != null && handshakeGroup.Items != null)
                    {
                        if (OpcServer.CommType == CommTypeEnum.WcfClient || OpcServer.CommType > CommTypeEnum.OpcuaClient)
                        {
                            // The subscription name is the scale type plus "Manual", e.g.
                            // "LiquidScaleManual", and every data change is routed to
                            // DataChangeHandshakeSubscription.
                            OpcuaHandshakeScalesSubscription = new ZJSubscription(OpcuaSession,
                                handshakeGroup.Items, ScaleProperty.ScaleType.ToString() + "Manual",
                                DataChangeHandshakeSubscription);
                        }
                        else
                        {
                            OpcuaHandshakeScalesSubscription = new OpcuaSubscription(OpcuaSession,
                                handshakeGroup.Items, ScaleProperty.ScaleType.ToString() + "Manual",
                                DataChangeHandshakeSubscription);
                        }
                        // The write group is built from the same group definition as the
                        // subscription, so ChannelValve and OffButtonStatus write to the nodes
                        // being watched.
                        OpcGroup = OpcuaSession.CreateGroup(handshakeGroup);
                        OpcGroup.AsyncWriteComplete += OpcGroup_AsyncWriteComplete;
                    }
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }
        /// <summary>
        /// Sorts each changed item by client handle: 20 or less goes to a ValveNotify property, 113
        /// to 122 go to OtherValveNotify, and 998 and 999 carry weights. Other handles are ignored.
        /// </summary>
        protected virtual void DataChangeHandshakeSubscription(Item[] values, object requestHandle)
        {
            try
            {
                if (this.ValveNotify == null) return;
                // Properties are looked up once per batch, not once per item.
                Type valveType = this.ValveNotify.GetType();
                PropertyInfo[] valveProperties = valveType.GetProperties();
                PropertyInfo valveProperty;
                foreach (Item ManualItem in values)
                {
                    if (ManualItem.ClientHandle <= 20)
                    {
                        // The handle is formatted to two digits, so handle 7 sets property
                        // "Valve_07".
                        valveProperty = valveProperties.Where(x => x.Name == string.Format("Valve_{0:00}", ManualItem.ClientHandle)).FirstOrDefault();
                        // Value is unboxed as bool, so each valve item must deliver a boolean.
                        valveProperty.SetValue(this.ValveNotify, (bool)ManualItem.Value, null);
                    }
                    else
                        switch (ManualItem.ClientHandle)
                        {
                            // 113 to 122 are the other valves. 117 and 118 carry the bucket and
                            // area numbers that ChannelValve writes, so nothing here stores them.
                            case 113:
                                if (this.OtherValveNotify != null)
                                    this.OtherValveNotify.AirMachine = (bool)ManualItem.Value;
                                break;
                            case 114:
                                if (this.OtherValveNotify != null)
                                    this.OtherValveNotify.BlowdownValve = (bool)ManualItem.Value;
                                break;
                            case 115:
                                if (this.OtherValveNotify != null)
                                    this.OtherValveNotify.RelayTankBlowdownValve = (bool)ManualItem.Value;
                                break;
                            case 116:
                                if (this.OtherValveNotify != null)
                                    this.OtherValveNotify.AirBlowingValveForLiquid = (bool)ManualItem.Value;
                                break;
                            case 117:
                                break;
                            case 118:
                                break;
                            case 119:
                                if (this.OtherValveNotify != null)
                                    this.OtherValveNotify.ValveToA_P = (bool)ManualItem.Value;
                                break;
                            case 120:
                                if (this.OtherValveNotify != null)
                                    this.OtherValveNotify.ValveToA_L = (bool)ManualItem.Value;
                                break;
                            case 121:
                                if (this.OtherValveNotify != null)
                                    this.OtherValveNotify.ValveToB_P = (bool)ManualItem.Value;
                                break;
                            case 122:
                                if (this.OtherValveNotify != null)
                                    this.OtherValveNotify.ValveToB_L = (bool)ManualItem.Value;
                                break;
                            // Raw integer weight divided by 10 to the power DecimalDigit: a raw
                            // 12345 with DecimalDigit 2 becomes 123.45.
                            case 998:
                                this.ScaleProperty.ScaleValue = double.Parse(((int)ManualItem.Value / Math.Pow(10, ScaleProperty.DecimalDigit)).ToString());
                                break;
                            case 999:
                                // Same scaling as 998, but stored as the middle scale's weight.
                                this.ScaleProperty.MiddleScaleValue = double.Parse(((int)ManualItem.Value / Math.Pow(10, ScaleProperty.DecimalDigit)).ToString());
                                break;
                        }
                }
            }
            catch (Exception ex)
            {
                // An exception on one item is logged and the rest of that batch is skipped.
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Empty hook for results of OpcGroup.AsyncWrite; derived classes override it.
        /// </summary>
        protected virtual void OpcGroup_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
        }

        /// <summary>
        /// Starts a bucket request only when the controller shows this scale with status 0 and no
        /// recorded channel. It writes request status 10 for this channel and then waits
        /// asynchronously. Otherwise it does nothing.
        /// </summary>
        protected void BucketJudgment(BucketChannelModel BucketChannel)
        {
            try
            {
                string strBucketStatus;
                // Returns the scale's current bucket status and passes out the channel string that
                // holds the reservation.
                int intBucketStatus = ScaleChannelController.GetScaleBucketStatus((int)this.ScaleProperty.ScaleType, out strBucketStatus);
                if (intBucketStatus == 0 && string.IsNullOrWhiteSpace(strBucketStatus) && strBucketStatus != BucketChannel.BucketChannel)
                {
                    ScaleChannelController.SetScaleBucketStatus(BucketChannel.BucketChannel, (int)this.ScaleProperty.ScaleType, 10);
                    // Set before the wait starts, so an exit that comes first still cancels it.
                    this.IsBucketJudgment = true;
                    AskBucketDelegate DelegateAskBucket = new AskBucketDelegate(AskBucket);
                    // The delegate's BeginInvoke runs AskBucket on a thread-pool thread and calls
                    // AskBucketCompleteCallback when it returns, so this method returns at once.
                    DelegateAskBucket.BeginInvoke(BucketChannel, AskBucketCompleteCallback, null);
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }
        /// <summary>
        /// Lets AskBucket run through BeginInvoke/EndInvoke with its model as argument and result.
        /// </summary>
        private delegate BucketChannelModel AskBucketDelegate(BucketChannelModel BucketChannel);
        /// <summary>
        /// Runs on a pool thread and has two phases. First it keeps writing the request (status 10)
        /// until a read-back shows this channel owns the bucket at status 10. Then it polls until
        /// the controller answers with 20 or 30. Both loops poll every 50 ms and have no timeout.
        /// Either loop ends early if IsBucketJudgment is cleared, as OffButtonStatus does, and a
        /// wait cleared in the first loop does not start the second.
        /// </summary>
        private BucketChannelModel AskBucket(BucketChannelModel BucketChannel)
        {
            try
            {
                if (BucketChannel != null)
                {
                    while (this.IsBucketJudgment)
                    {
                        try
                        {
                            // Only a successful write followed by a read-back of this channel at
                            // status 10 ends the first loop. A failed write or another owner keeps
                            // it retrying.
                            if (ScaleChannelController.SetScaleBucketStatus(BucketChannel.BucketChannel, (int)this.ScaleProperty.ScaleType, 10))
                            {
                                string strBucketStatus;
                                int intBucketStatus = ScaleChannelController.GetScaleBucketStatus((int)this.ScaleProperty.ScaleType, out strBucketStatus);
                                if (strBucketStatus == BucketChannel.BucketChannel && intBucketStatus == 10)
                                    break;
                            }
                            // The pause also follows a failed write, so retries come every 50 ms.
                            Thread.Sleep(50);
                        }
                        catch (Exception ex)
                        {
                            // Errors inside a pass are logged and the loop keeps polling, so a
                            // controller that keeps failing keeps this thread busy.
                            Common.Log.GetIns().WriteErrorLog(ex);
                        }
                    }
                    // The flag is still set unless OffButtonStatus cleared it, which ends the wait.
                    while (this.IsBucketJudgment)
                    {
                        try
                        {
                            string strBucketStatus;
                            int intBucketStatus = ScaleChannelController.GetScaleBucketStatus((int)this.ScaleProperty.ScaleType, out strBucketStatus);
                            // 20 and 30 are the final answers: clearing the flag ends the loop
                            // after this pass.
                            if (intBucketStatus == 20 || intBucketStatus == 30)
                            {
                                this.IsBucketJudgment = false;
                            }
                            if (intBucketStatus == 20)
                            {
                                BucketChannel.BucketStatus = intBucketStatus;
                            }
                            else if (intBucketStatus == 30)
                            {
                                BucketChannel.BucketStatus = intBucketStatus;
                            }
                            else
                            {
                                // Every status, final or not, is copied to the model, so the
                                // callback sees the last value read.
                                BucketChannel.BucketStatus = intBucketStatus;
                            }
                            Thread.Sleep(50);
                        }
                        catch (Exception ex)
                        {
                            Common.Log.GetIns().WriteErrorLog(ex);
                        }
                    }
                }
                else
                {
                    BucketChannel.BucketStatus = 90;
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }
            // Returns the caller's own model. If the wait was cancelled in the first loop,
            // BucketStatus is what the caller passed in.
            return BucketChannel;
        }

        /// <summary>
        /// Called on the pool thread that ran AskBucket, not on the UI thread. EndInvoke must be
        /// called to collect the result. Because it is paired with the BeginInvoke in
        /// BucketJudgment, the cast to the remoting AsyncResult holds.
        /// </summary>
        private void AskBucketCompleteCallback(IAsyncResult ar)
        {
            try
            {
                // Cleared before anything else, so BucketJudgment can start a new request even if
                // EndInvoke throws.
                IsBucketJudgment = false;
                if (ar == null) return;
                System.Runtime.Remoting.Messaging.AsyncResult result = (System.Runtime.Remoting.Messaging.AsyncResult)ar;
                AskBucketDelegate del = (AskBucketDelegate)result.AsyncDelegate;
                // EndInvoke also rethrows any exception that escaped AskBucket, and this catch
                // logs it.
                BucketChannelModel BucketChannel = del.EndInvoke(ar);
                OnAskBucketCompleteCallback(BucketChannel);
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Still runs on the pool thread. Status 20 marks the bucket with 100 and opens the channel
        /// valve with its area and bucket numbers; 30 releases the reservation and tells the user
        /// the bucket is taken. Any other status, as after a cancel, does nothing.
        /// </summary>
        protected virtual void OnAskBucketCompleteCallback(BucketChannelModel BucketChannel)
        {
            try
            {
                if (BucketChannel.BucketStatus == 20)
                {
                    ScaleChannelController.SetScaleBucketStatus((BucketChannel.BucketChannel), (int)this.ScaleProperty.ScaleType, 100);
                    // AreaNo and PlcBucketNo are narrowed to short here; ChannelValve widens them
                    // back to int for two-byte items.
                    ChannelValve(BucketChannel.ChannelNo, true, (short)BucketChannel.AreaNo, (short)BucketChannel.PlcBucketNo);
                }
                else if (BucketChannel.BucketStatus == 30)
                {
                    OnClearBucketChannel();
                    // No owner window is given because this runs off the UI thread.
                    System.Windows.MessageBox.Show("料桶已被占用", "提示", MessageBoxButton.OK, MessageBoxImage.Information,
                        MessageBoxResult.OK, MessageBoxOptions.ServiceNotification);
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }
        #endregion

        /// <summary>
        /// 清除料桶与通道的对应关系
        /// </summary>
        protected void OnClearBucketChannel()
        {
            try
            {
                // Clears the reservation for the whole scale type, not for one channel.
                ScaleChannelController.ClearScaleBucketStatus((int)this.ScaleProperty.ScaleType);
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }
        #region 通道阀门通知

        /// <summary>
        /// 通道阀门通知 直接下发OPC
        /// </summary>
        /// <param name="VNum"></param>
        /// <param name="Valve"></param>
        protected void ChannelValve(int VNum, bool Valve, short AreaNo, short BucketNo)
        {
            // Builds one batch from OpcGroup's items: the item whose handle equals VNum gets the
            // bool, 117 gets the bucket number and 118 the area number. For example VNum 5, open,
            // area 2, bucket 7 writes 5=true, 117=7, 118=2. Items with Byte 2 get an int, and
            // other items a short.
            try
            {
                List<Item> items = new List<Item>();
                foreach (Item channelItem in OpcGroup.Items)
                {
                    if (channelItem.ClientHandle == VNum)
                    {
                        items.Add(new Item()
                        {
                            NodeId = channelItem.NodeId,
                            ClientHandle = channelItem.ClientHandle,
                            Value = Valve
                        });
                    }
                    else if (channelItem.ClientHandle == 117)
                    {
                        if (channelItem.Byte == 2)
                        {
                            items.Add(new Item()
                            {
                                NodeId = channelItem.NodeId,
                                ClientHandle = channelItem.ClientHandle,
                                Value = (int)BucketNo
                            });
                        }
                        else
                        {
                            items.Add(new Item()
                            {
                                NodeId = channelItem.NodeId,
                                ClientHandle = channelItem.ClientHandle,
                                Value = BucketNo
                            });
                        }
                    }
                    else if (channelItem.ClientHandle == 118)
                    {
                        if (channelItem.Byte == 2)
                        {
                            items.Add(new Item()
                            {
                                NodeId = channelItem.NodeId,
                                ClientHandle = channelItem.ClientHandle,
                                Value = (int)AreaNo
                            });
                        }
                        else
                        {
                            items.Add(new Item()
                            {
                                NodeId = channelItem.NodeId,
                                ClientHandle = channelItem.ClientHandle,
                                Value = AreaNo
                            });
                        }
                    }
                }

                // With no matching items nothing is written.
                if (items.Count > 0)
                {
                    // One asynchronous write for the whole batch, so the valve, bucket and area
                    // values go out together; its completion reaches OpcGroup_AsyncWriteComplete.
                    OpcGroup.AsyncWrite(items.ToArray(), 0);
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        #endregion
        #region 退出

        /// <summary>
        /// On exit, every item with a handle below 200 is written as false, except 117 and 118,
        /// the bucket and area numbers, which are written as 0 in the type ChannelValve uses. With
        /// no group (not connected, or no ManualMode group) nothing is written. The 500 ms pause
        /// gives the asynchronous write time to leave before the session is disposed. The
        /// shared-bucket reservation is released only when the scale uses a shared pipeline.
        /// </summary>
        public virtual void OffButtonStatus()
        {
            try
            {
                // Clearing the flag first lets a running AskBucket loop stop before the session
                // goes away.
                this.IsBucketJudgment = false;
                List<Item> items = new List<Item>();
                foreach (Item item in OpcGroup != null ? OpcGroup.Items : new List<Item>())
                {
                    // Handles 998 and 999 are weight readings and are not written.
                    if (item.ClientHandle < 200)
                    {
                        // The nested conditional writes false to valves, and to 117 and 118 writes
                        // 0 boxed as int when Byte is 2, otherwise as short.
                        items.Add(new Item()
                        {
                            NodeId = item.NodeId,
                            ClientHandle = item.ClientHandle,
                            Value = item.ClientHandle != 117 && item.ClientHandle != 118 ? false : item.Byte == 2 ? (object)0 : (short)0
                        });
                    }
                }

                if (items.Count > 0)
                {
                    OpcGroup.AsyncWrite(items.ToArray(), 0);
                }
                Thread.Sleep(500);
                if (OpcuaSession != null)
                {
                    OpcuaSession.Dispose();
                }
                if (this.ScaleProperty.SharedPipeline)
                {
                    OnClearBucketChannel();
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }
        #endregion
        #region 日志输出

        /// <summary>
        /// 记录操作日志
        /// </summary>
        public void AddOperationLogs(string UserName, string OperatingForm, string OperatingType, List<OperationLog> listOper)
        {
            try
            {
                OperationLog modelOper = new OperationLog();
                modelOper.OperatingForm = OperatingForm;
                modelOper.OperatingType = OperatingType;
                modelOper.Operator = UserName;
                modelOper.OperatingTime = DateTime.Now;
                dboOperationLog.AddOperationLogs(listOper, modelOper);
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }
        /// <summary>
        /// Builds one log entry for a manual action. ValveFlag is the valve's client handle,
        /// ValueState its state, and IsScrew with ValueType selects the screw field table. PORL
        /// picks one of two tables for handles above 20.
        /// </summary>
        public void GenerateOperatingLog(bool PORL, bool ValueState, int ValveFlag = -1, bool IsScrew = false, int ValueType = -1)
        {
            try
            {
                List<OperationLog> listOper = new List<OperationLog>();
                OperationLog modelOper = new OperationLog();
                string OperatingType = string.Empty;
                // BigPackScale and any unlisted scale type leave OperatingType empty.
                switch (ScaleProperty.ScaleType)
                {
                    case ScaleTypeEnum.BigPackScale:
                        break;
                    case ScaleTypeEnum.MediumBagScale:
                        OperatingType = "W1506";
                        break;
                    case ScaleTypeEnum.TonBarrelScale:
                        OperatingType = "W1507";
                        break;
                    case ScaleTypeEnum.LiquidScale:
                        OperatingType = "W1508";
                        break;
                    default:
                        break;
                }
                // Flags 1 to 12 map to W1514 to W1525 and 13 to 20 to W1528 to W1535. The default
                // -1, and 0, match no case and leave OperatingContent unset.
                if (ValveFlag <= 20)
                {
                    switch (ValveFlag)
                    {
                        case 1:
                            modelOper.OperatingContent = "W1514";
                            break;
                        case 2:
                            modelOper.OperatingContent = "W1515";
                            break;
                        case 3:
                            modelOper.OperatingContent = "W1516";
                            break;
                        case 4:
                            modelOper.OperatingContent = "W1517";
                            break;
                        case 5:
                            modelOper.OperatingContent = "W1518";
                            break;
                        case 6:
                            modelOper.OperatingContent = "W1519";
                            break;
                        case 7:
                            modelOper.OperatingContent = "W1520";
                            break;
                        case 8:
                            modelOper.OperatingContent = "W1521";
                            break;
                        case 9:
                            modelOper.OperatingContent = "W1522";
                            break;
                        case 10:
                            modelOper.OperatingContent = "W1523";
                            break;
                        case 11:
                            modelOper.OperatingContent = "W1524";
                            break;
                        case 12:
                            modelOper.OperatingContent = "W1525";
                            break;
                        case 13:
                            modelOper.OperatingContent = "W1528";
                            break;
                        case 14:
                            modelOper.OperatingContent = "W1529";
                            break;
                        case 15:
                            modelOper.OperatingContent = "W1530";
                            break;
                        case 16:
                            modelOper.OperatingContent = "W1531";
                            break;
                        case 17:
                            modelOper.OperatingContent = "W1532";
                            break;
                        case 18:
                            modelOper.OperatingContent = "W1533";
                            break;
                        case 19:
                            modelOper.OperatingContent = "W1534";
                            break;
                        case 20:
                            modelOper.OperatingContent = "W1535";
                            break;
                    }
                }
                // An unlisted ValueType leaves Field unset, but old and new values are still
                // written. Here ValueState true gives old W1504 and new W1505.
                if (IsScrew)
                {
                    switch (ValueType)
                    {
                        case 1: modelOper.Field = "W1115"; break;
                        case 2: modelOper.Field = "W1117"; break;
                        case 3: modelOper.Field = "W1527"; break;
                        case 13: modelOper.Field = "W1017"; break;
                        case 14: modelOper.Field = "DischargeValve"; break;
                        case 15: modelOper.Field = "W1512"; break;
                        case 37:
                        case 38:
                        case 39: modelOper.Field = "W1526"; break;
                        case 73: modelOper.Field = "W1510"; break;
                        case 74: modelOper.Field = "W1511"; break;
                    }
                    modelOper.OldValue = ValueState ? "{W1504}" : "{W1505}";
                    modelOper.NewValue = ValueState ? "{W1505}" : "{W1504}";
                }
                else
                {
                    // For valves 1 to 20 the pairing is reversed: ValueState true gives old W1505
                    // and new W1504.
                    if (ValveFlag <= 20)
                    {
                        modelOper.Field = "W1509";
                        modelOper.OldValue = ValueState ? "{W1505}" : "{W1504}";
                        modelOper.NewValue = ValueState ? "{W1504}" : "{W1505}";
                    }
                    else
                    {
                        // PORL true covers handles 113, 114, 115, 119 and 121, and false covers
                        // 114, 115, 116, 120 and 122. Any other handle leaves Field unset.
                        if (PORL)
                        {
                            switch (ValveFlag)
                            {
                                case 113: modelOper.Field = "W1114"; break;
                                case 114: modelOper.Field = "DischargeValve"; break;
                                case 115: modelOper.Field = "W1512"; break;
                                case 119: modelOper.Field = "W1510"; break;
                                case 121: modelOper.Field = "W1511"; break;
                            }
                        }
                        else
                        {
                            switch (ValveFlag)
                            {
                                case 114: modelOper.Field = "DischargeValve"; break;
                                case 115: modelOper.Field = "W1512"; break;
                                case 116: modelOper.Field = "W1513"; break;
                                case 120: modelOper.Field = "W1510"; break;
                                case 122: modelOper.Field = "W1511"; break;
                            }
                        }
                        modelOper.OldValue = ValueState ? "{W1504}" : "{W1505}";
                        modelOper.NewValue = ValueState ? "{W1505}" : "{W1504}";
                    }
                }
                listOper.Add(modelOper);
                // The operator comes from MachineAttribute.UserName and the form code is fixed, so
                // every entry is stored under the same form.
                AddOperationLogs(MachineAttribute.UserName, "W1503", OperatingType, listOper);
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }
        #endregion
    }
}
