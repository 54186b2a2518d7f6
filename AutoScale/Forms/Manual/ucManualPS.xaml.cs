/*
 * Code-behind for a manual-mode panel that shows and toggles the high-speed spirals, vibrators and
 * feed valves of up to twelve buckets on one scale, plus a few single valves and two scale
 * weights. The constructor creates one notify object per state, binds them to the XAML grids and
 * hides the fan-supply controls unless the configuration turns that mode on.
 * InitHandshakeSubscription subscribes the "HelixManualMode" OPC group and creates OpcGroup, which
 * every click handler writes through. The subscription callback routes each item by ClientHandle
 * into the notify objects, and the click handlers read those same objects to compute the toggled
 * value. The read and write handle numbers therefore have to match the group's item configuration,
 * and in this file the cached state is changed only by the callback, never by the click handlers.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Common;
using ControllerLib.Business.Component;
using ControllerLib.Business.Scales;
using CommonControl;
using ControllerLib.Business;
using Opc.Ua.Reference.Client;
using Opc.Ua.Reference.Client.Device;
using Opc.Ua.Reference.Client.Event;
using Opc.Ua.Reference.ScanConfig;
using ControllerLib.Utility;
using ControllerLib.Business.Enum;

#endregion

namespace AutoScale.Forms.Manual
{
    /// <summary>
    ///     ucManualPS.xaml 的交互逻辑
    /// </summary>
    public partial class ucManualPS
    {
        #region 变量   

        /// <summary>
        ///     没个铲斗的振动、搅拌、下料阀的实时状态
        /// </summary>
        private BucketRealValueNotify BucketRealValue;

        /// <summary>
        ///     放料阀的状态
        /// </summary>
        private FlagStateNotify DischargeFlagState;    
        /// <summary>
        ///     放料阀的状态
        /// </summary>
        private FlagStateNotify MiddleScaleDischargeFlagState;
   
        /// <summary>
        ///     低速投料阀的状态
        /// </summary>
        private FlagStateNotify LowSpeedFlagState;

        /// <summary>
        ///     手动吸料机1的状态
        /// </summary>
        private FlagStateNotify ManualSuction_01_FlagState;

        /// <summary>
        ///     手动吸料机2的状态
        /// </summary>
        private FlagStateNotify ManualSuction_02_FlagState;

        /// <summary>
        ///     手动吸料机3状态
        /// </summary>
        private FlagStateNotify ManualSuction_03_FlagState;

        /// <summary>
        /// 标识是否是风机供风系统，若是，隐藏吸料阀、吸尘阀
        /// </summary>
        private bool FanSupplySystem { get; set; }
        #endregion



        /// <summary>
        ///     构造函数
        /// </summary>
        public ucManualPS(Dictionary<string, string> sysConfig, ScaleAttribute ScaleProperty, IOpcuaConfig OpcuaConfig, ScaleChannel ScaleChannelController) 
            :base(sysConfig,ScaleProperty, OpcuaConfig, ScaleChannelController)
        {
            // InitializeComponent must run first because it creates the named XAML elements
            // (BucketGrid, FanGrid, BGImag and the rest) that the remaining constructor code
            // binds, resizes and hides.
            InitializeComponent();

            // Any exception in the setup below is only logged, so a failure part-way leaves the
            // later bindings and visibility changes unapplied while the control is still
            // constructed.
            try
            {
                #region 实时数据

                // One BucketRealValueNotify holds the twelve per-bucket state objects. The
                // subscription callback writes into it, the click handlers read it to compute
                // toggles, and the interlock checks enumerate its public properties by reflection,
                // casting each one to BucketRealTimeValueNotify.
                BucketRealValue = new BucketRealValueNotify();
                //绑定到铲斗层的UI
                BucketGrid.DataContext = BucketRealValue;

                // Each FlagStateNotify caches one boolean fed by a single client handle: discharge
                // 14, middle-scale discharge 15 and low-speed valve 13. Of these, only the
                // low-speed and discharge states are bound to grids here.
                DischargeFlagState = new FlagStateNotify();
                MiddleScaleDischargeFlagState = new FlagStateNotify();
                LowSpeedFlagState = new FlagStateNotify();
                GridLowSpeed.DataContext = LowSpeedFlagState;
                OtherBlowdownWeighingTank.DataContext = DischargeFlagState;

                // The three manual suction states follow handles 37, 38 and 39, and each one is
                // bound to its own grid.
                ManualSuction_01_FlagState = new FlagStateNotify();
                ManualSuction_01Grid.DataContext = ManualSuction_01_FlagState;
                ManualSuction_02_FlagState = new FlagStateNotify();
                ManualSuction_02Grid.DataContext = ManualSuction_02_FlagState;
                ManualSuction_03_FlagState = new FlagStateNotify();
                ManualSuction_03Grid.DataContext = ManualSuction_03_FlagState;

                // Both line-valve grids share the inherited OtherValveNotify, whose ValveToA_P and
                // ValveToB_P are set from handles 73 and 74.
                gValveToB_P.DataContext = OtherValveNotify;
                gValveToA_P.DataContext = OtherValveNotify;

                // The weight display binds to the ScaleAttribute passed in, and the callback
                // writes ScaleValue and MiddleScaleValue on that same object for handles 998 and
                // 999.
                ScaleValue.DataContext = ScaleProperty;
                
                // Only the exact value "Y" turns fan-supply mode on. A missing key, "y", "N" or
                // any other text leaves it off, because the string comparison is case-sensitive.
                if (sysConfig.ContainsKey("FanSupplySystem"))
                {
                    FanSupplySystem = sysConfig["FanSupplySystem"]=="Y" ? true : false;
                }
                else
                {
                    FanSupplySystem = false;
                }
                //非风机供风系统，隐藏吸料阀，吸尘阀
                if (!FanSupplySystem)
                {
                    // With fan supply off, the fan grid and the ten absorbing grids are set to
                    // Hidden rather than Collapsed, so they keep their layout space. Row 2 of
                    // ButtonRemark is shrunk to zero height instead.
                    FanGrid.Visibility = Visibility.Hidden;
                    ButtonRemark.RowDefinitions[2].Height = new GridLength(0);
                    AbsorbingGrid1.Visibility = Visibility.Hidden;
                    AbsorbingGrid2.Visibility = Visibility.Hidden;
                    AbsorbingGrid3.Visibility = Visibility.Hidden;
                    AbsorbingGrid4.Visibility = Visibility.Hidden;
                    AbsorbingGrid5.Visibility = Visibility.Hidden;
                    AbsorbingGrid6.Visibility = Visibility.Hidden;
                    AbsorbingGrid7.Visibility = Visibility.Hidden;
                    AbsorbingGrid8.Visibility = Visibility.Hidden;
                    AbsorbingGrid9.Visibility = Visibility.Hidden;
                    AbsorbingGrid10.Visibility = Visibility.Hidden;
                }
                
                // More than one production line selects the P8 background and makes the A/B
                // line-valve grids visible. One line, or none, selects the P7 image and leaves
                // those grids at their XAML visibility.
                if (MachineAttribute.Lines.Count() > 1)
                {
                    BGImag.SetResourceReference(Image.SourceProperty, "AWS_ManualInterface_P8");
                    gValveToB_P.Visibility = Visibility.Visible;
                    gValveToA_P.Visibility = Visibility.Visible;
                }
                else
                {
                    BGImag.SetResourceReference(Image.SourceProperty, "AWS_ManualInterface_P7");
                }
                #endregion

            }
            catch (Exception ex)
            {
                // The error is logged under the OpcUa log type, and nothing is shown to the user
                // from the constructor.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.OpcUa);
            }
        }

        #region 订阅事件

        /// <summary>
        ///     订阅地址。值的改变会引起相应的订阅事件，如果当前页面触发了修改数据源的方法，那么同时也会触发该方法，但该方法会根据请求ID判断是否是当前页面的操作
        ///     如OPC时间，用来进行一些UI界面的更新、操作记录保存等等相关记录
        /// </summary>
        protected override void InitHandshakeSubscription()
        {
            // This overrides the base-class subscription hook. In this file OpcGroup is assigned
            // only here, and every click handler iterates OpcGroup.Items, so the handlers depend
            // on this method having found the group.
            try
            {
                // With no server, nothing is subscribed and this method leaves OpcGroup untouched.
                if (OpcServer != null)
                {
                    // Only the first group named "HelixManualMode" is used. If none exists or it
                    // has no items, no subscription or write group is created and the method
                    // returns quietly.
                    var group_H = OpcServer.Groups.Where(n => n.Name == "HelixManualMode").FirstOrDefault();
                    if (group_H != null && group_H.Items != null)
                    {
                        //10000 == CommType ，视为西门子开发包
                        if (OpcServer.CommType == CommTypeEnum.WcfClient || OpcServer.CommType > CommTypeEnum.OpcuaClient)
                        {
                            // WCF clients, and any CommType numerically above OpcuaClient, get a
                            // ZJSubscription; all others get an OpcuaSubscription. Both receive
                            // the same items, a name formed from the scale type followed by
                            // "Manual", and the same change callback.
                            OpcuaHandshakeScalesSubscription = new ZJSubscription(OpcuaSession, group_H.Items,
                                    ScaleProperty.ScaleType.ToString() + "Manual",
                                    DataChangeHandshakeSubscription);
                        }
                        else
                        {
                            OpcuaHandshakeScalesSubscription = new OpcuaSubscription(OpcuaSession, group_H.Items,
                                ScaleProperty.ScaleType.ToString() + "Manual",
                                DataChangeHandshakeSubscription);
                        }
                        // The write group is built from the same group definition as the
                        // subscription, so the handles read in the callback and the handles
                        // written by the click handlers come from one item list.
                        // AsyncWriteComplete is hooked so that write results reach
                        // OpcGroup_AsyncWriteComplete.
                        OpcGroup = OpcuaSession.CreateGroup(group_H);
                        OpcGroup.AsyncWriteComplete += OpcGroup_AsyncWriteComplete;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.OpcUa);
            }
        }
        /// <summary>
        ///     值修改后触发该方法
        /// </summary>
        /// <param name="values"></param>
        /// <param name="requestHandle"></param>
        protected override void DataChangeHandshakeSubscription(Item[] values, object requestHandle)
        {
            // Receives batches of changed items and routes each one by ClientHandle into the
            // cached state objects. Handle ranges are 1–12 bucket high speed, 13 low-speed valve,
            // 14/15 discharge valves, 21–32 bucket feed valves, 37–39 manual suction, 51–62
            // vibrators, 73/74 line valves and 998/999 weights. The try wraps the whole loop, so
            // one failing item (for example a value that is not a boxed bool) stops the remaining
            // items of that batch, and the error is only logged.
            try
            {
                foreach (var item in values)
                {
                    // Unknown handles fall through to default and are ignored, so items such as 71
                    // and 72, which the feed-valve handler writes, keep no cached state here.
                    switch (item.ClientHandle)
                    {
                        // Bucket n's high-speed state arrives on handle n, the same handle that
                        // HighSpeed_ccClick writes.
                        case 1: //1#铲斗高速状态
                            BucketRealValue.BucketRealTimeValueNotify_NO_01.HighSpeed = (bool)item.Value;
                            break;
                        case 2: //2#铲斗高速状态
                            BucketRealValue.BucketRealTimeValueNotify_NO_02.HighSpeed = (bool)item.Value;
                            break;
                        case 3://3#铲斗高速状态
                            BucketRealValue.BucketRealTimeValueNotify_NO_03.HighSpeed = (bool)item.Value;
                            break;
                        case 4://4#铲斗高速状态
                            BucketRealValue.BucketRealTimeValueNotify_NO_04.HighSpeed = (bool)item.Value;
                            break;
                        case 5://5#铲斗高速状态
                            BucketRealValue.BucketRealTimeValueNotify_NO_05.HighSpeed = (bool)item.Value;
                            break;
                        case 6://6#铲斗高速状态
                            BucketRealValue.BucketRealTimeValueNotify_NO_06.HighSpeed = (bool)item.Value;
                            break;
                        case 7://7#铲斗高速状态
                            BucketRealValue.BucketRealTimeValueNotify_NO_07.HighSpeed = (bool)item.Value;
                            break;
                        case 8://8#铲斗高速状态
                            BucketRealValue.BucketRealTimeValueNotify_NO_08.HighSpeed = (bool)item.Value;
                            break;
                        case 9://9#铲斗高速状态
                            BucketRealValue.BucketRealTimeValueNotify_NO_09.HighSpeed = (bool)item.Value; ;
                            break;
                        case 10://10#铲斗高速状态
                            BucketRealValue.BucketRealTimeValueNotify_NO_10.HighSpeed = (bool)item.Value;
                            break;
                        case 11://11#铲斗高速状态
                            BucketRealValue.BucketRealTimeValueNotify_NO_11.HighSpeed = (bool)item.Value;
                            break;
                        case 12://12#铲斗高速状态
                            BucketRealValue.BucketRealTimeValueNotify_NO_12.HighSpeed = (bool)item.Value;
                            break;
                        // Handle 13 is also the one imgOtherValve_ccClick toggles from this cached
                        // low-speed value.
                        case 13://低速投料阀状态
                            LowSpeedFlagState.Value = (bool)item.Value;
                            break;
                        // Vibrator states use handle 50 + n for bucket n, matching the handle
                        // Vibration_ccClick writes; for example, bucket 4 uses handle 54.
                        case 51://1#铲斗振动器状态
                            BucketRealValue.BucketRealTimeValueNotify_NO_01.Vibration = (bool)item.Value;
                            break;
                        case 52://2#铲斗振动器状态
                            BucketRealValue.BucketRealTimeValueNotify_NO_02.Vibration = (bool)item.Value;
                            break;
                        case 53://3#铲斗振动器状态
                            BucketRealValue.BucketRealTimeValueNotify_NO_03.Vibration = (bool)item.Value;
                            break;
                        case 54://4#铲斗振动器状态
                            BucketRealValue.BucketRealTimeValueNotify_NO_04.Vibration = (bool)item.Value;
                            break;
                        case 55://5#铲斗振动器状态
                            BucketRealValue.BucketRealTimeValueNotify_NO_05.Vibration = (bool)item.Value;
                            break;
                        case 56://6#铲斗振动器状态
                            BucketRealValue.BucketRealTimeValueNotify_NO_06.Vibration = (bool)item.Value;
                            break;
                        case 57://7#铲斗振动器状态
                            BucketRealValue.BucketRealTimeValueNotify_NO_07.Vibration = (bool)item.Value;
                            break;
                        case 58://8#铲斗振动器状态
                            BucketRealValue.BucketRealTimeValueNotify_NO_08.Vibration = (bool)item.Value;
                            break;
                        case 59://9#铲斗振动器状态
                            BucketRealValue.BucketRealTimeValueNotify_NO_09.Vibration = (bool)item.Value;
                            break;
                        case 60://10#铲斗振动器状态
                            BucketRealValue.BucketRealTimeValueNotify_NO_10.Vibration = (bool)item.Value;
                            break;
                        case 61://11#铲斗振动器状态
                            BucketRealValue.BucketRealTimeValueNotify_NO_11.Vibration = (bool)item.Value;
                            break;
                        case 62://12#铲斗振动器状态
                            BucketRealValue.BucketRealTimeValueNotify_NO_12.Vibration = (bool)item.Value;
                            break;



                        // Manual suction machines 1 to 3 report on handles 37 to 39, and
                        // imgOtherValve_ccClick writes to the same handles.
                        case 37:
                            ManualSuction_01_FlagState.Value = (bool)item.Value;  
                            break;
                        case 38:
                            ManualSuction_02_FlagState.Value = (bool)item.Value;
                            break;
                        case 39:
                            ManualSuction_03_FlagState.Value = (bool)item.Value;
                            break;


                        case 14://放料阀状态
                            DischargeFlagState.Value = (bool)item.Value;
                            break;
                        // Handle 15 feeds MiddleScaleDischargeFlagState, which
                        // imgOtherValve_ccClick reads to toggle the middle-scale discharge valve.
                        case 15://中间磅放料阀状态
                                MiddleScaleDischargeFlagState.Value = (bool)item.Value;     //放料状态
                            break;
                        // The line-valve updates are skipped while OtherValveNotify is null;
                        // otherwise they set the flags that the A/B line grids are bound to.
                        case 73://加料管道到A线
                            if(OtherValveNotify!=null) OtherValveNotify.ValveToA_P = (bool)item.Value;
                            break;
                        case 74://加料管到道B线
                            if (OtherValveNotify != null) OtherValveNotify.ValveToB_P = (bool)item.Value;
                            break;

                        // The feed-valve state for bucket n arrives on handle 20 + n, the same
                        // handle that Absorbing_ccClick writes.
                        case 21://1#铲斗进料阀状态
                            BucketRealValue.BucketRealTimeValueNotify_NO_01.AbsorbingMaterialValve = (bool)item.Value;
                            break;
                        case 22://2#铲斗进料阀状态
                            BucketRealValue.BucketRealTimeValueNotify_NO_02.AbsorbingMaterialValve = (bool)item.Value;
                            break;
                        case 23://3#铲斗进料阀状态
                            BucketRealValue.BucketRealTimeValueNotify_NO_03.AbsorbingMaterialValve = (bool)item.Value;
                            break;
                        case 24://4#铲斗进料阀状态
                            BucketRealValue.BucketRealTimeValueNotify_NO_04.AbsorbingMaterialValve = (bool)item.Value;
                            break;
                        case 25://5#铲斗进料阀状态
                            BucketRealValue.BucketRealTimeValueNotify_NO_05.AbsorbingMaterialValve = (bool)item.Value;
                            break;
                        case 26://6#铲斗进料阀状态
                            BucketRealValue.BucketRealTimeValueNotify_NO_06.AbsorbingMaterialValve = (bool)item.Value;
                            break;
                        case 27://7#铲斗进料阀状态
                            BucketRealValue.BucketRealTimeValueNotify_NO_07.AbsorbingMaterialValve = (bool)item.Value;
                            break;
                        case 28://8#铲斗进料阀状态
                            BucketRealValue.BucketRealTimeValueNotify_NO_08.AbsorbingMaterialValve = (bool)item.Value;
                            break;
                        case 29://9#铲斗进料阀状态
                            BucketRealValue.BucketRealTimeValueNotify_NO_09.AbsorbingMaterialValve = (bool)item.Value;
                            break;
                        case 30://10#铲斗进料阀状态
                            BucketRealValue.BucketRealTimeValueNotify_NO_10.AbsorbingMaterialValve = (bool)item.Value;
                            break;
                        case 31://11#铲斗进料阀状态
                            BucketRealValue.BucketRealTimeValueNotify_NO_11.AbsorbingMaterialValve = (bool)item.Value;
                            break;
                        case 32://12#铲斗进料阀状态
                            BucketRealValue.BucketRealTimeValueNotify_NO_12.AbsorbingMaterialValve = (bool)item.Value;
                            break;

                        case 998:
                            // The raw integer is scaled by its DecimalDigit count: a value of
                            // 12345 with DecimalDigit 2 gives 12345 / 100 = 123.45. The value must
                            // be a boxed int, otherwise the cast throws and the rest of the batch
                            // is skipped.
                            ScaleProperty.ScaleValue = double.Parse((((int)item.Value) / (Math.Pow(10, item.DecimalDigit))).ToString());
                            break;
                        case 999:
                            // The middle-scale weight uses the same scaling; for example, 500 with
                            // DecimalDigit 1 becomes 50.
                            ScaleProperty.MiddleScaleValue = double.Parse((((int)item.Value) / (Math.Pow(10, item.DecimalDigit))).ToString());
                            break;
                        default:
                            break;

                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.OpcUa);
            }
        }

        #endregion

        #region 点击事件处理

        /// <summary>
        ///     高速的操作
        /// </summary>
        /// <param name="ValveFlag">铲斗标识</param>
        private void HighSpeed_ccClick(int ValveFlag)
        {
            // Toggles bucket ValveFlag's high-speed spiral. The target value is the inverse of the
            // cached state, so the same button switches it on and off. Switching on is refused
            // while any bucket's spiral is already on, which keeps at most one spiral running from
            // this panel; switching off is never blocked.
            try
            {
                //判断状态
                var BITRealValue = false;
                var Items = new List<Item>();
                // A flag outside 1–12 leaves the target false, so such a call can only write false
                // to whatever item has that handle.
                switch (ValveFlag)
                {
                    case 1:
                        BITRealValue = !BucketRealValue.BucketRealTimeValueNotify_NO_01.HighSpeed;
                        break;
                    case 2:
                        BITRealValue = !BucketRealValue.BucketRealTimeValueNotify_NO_02.HighSpeed;
                        break;
                    case 3:
                        BITRealValue = !BucketRealValue.BucketRealTimeValueNotify_NO_03.HighSpeed;
                        break;
                    case 4:
                        BITRealValue = !BucketRealValue.BucketRealTimeValueNotify_NO_04.HighSpeed;
                        break;
                    case 5:
                        BITRealValue = !BucketRealValue.BucketRealTimeValueNotify_NO_05.HighSpeed;
                        break;
                    case 6:
                        BITRealValue = !BucketRealValue.BucketRealTimeValueNotify_NO_06.HighSpeed;
                        break;
                    case 7:
                        BITRealValue = !BucketRealValue.BucketRealTimeValueNotify_NO_07.HighSpeed;
                        break;
                    case 8:
                        BITRealValue = !BucketRealValue.BucketRealTimeValueNotify_NO_08.HighSpeed;
                        break;
                    case 9:
                        BITRealValue = !BucketRealValue.BucketRealTimeValueNotify_NO_09.HighSpeed;
                        break;
                    case 10:
                        BITRealValue = !BucketRealValue.BucketRealTimeValueNotify_NO_10.HighSpeed;
                        break;
                    case 11:
                        BITRealValue = !BucketRealValue.BucketRealTimeValueNotify_NO_11.HighSpeed;
                        break;
                    case 12:
                        BITRealValue = !BucketRealValue.BucketRealTimeValueNotify_NO_12.HighSpeed;
                        break;
                }

                // The write targets every group item whose handle equals the bucket number. The
                // list is built before the interlock check but is sent only if that check passes.
                foreach (var item in OpcGroup.Items)
                {
                    if (item.ClientHandle == ValveFlag)
                    {
                        Items.Add(new Item
                        {
                            NodeId = item.NodeId,
                            ClientHandle = item.ClientHandle,
                            Value = BITRealValue
                        });
                    }
                }

                if (BITRealValue)
                {
                    //当其他高速中有一个为true时，则退出操作
                    Type type = BucketRealValue.GetType();
                    var PInfos = type.GetProperties();
                    // Reads HighSpeed from every public property of BucketRealValue via
                    // reflection. The target is being switched on, so its own cached HighSpeed is
                    // false and only other buckets are counted. For example, if bucket 3 is on and
                    // bucket 5 is requested, the count is 1 and the request is refused.
                    var ValveHighSpeed = PInfos.Where(c =>
                            ((BucketRealTimeValueNotify)c.GetValue(BucketRealValue, null)).HighSpeed==true).Count();
                    if (ValveHighSpeed > 0)
                    {
                        // The message text comes from resource key A594 when it exists, otherwise
                        // from the built-in Chinese fallback. Keys A591, A592 and A593 below use
                        // the same lookup pattern.
                        var HighSpeedMsg = Application.Current.TryFindResource("A594") == null
                            ? "请先关闭其他启动的螺旋"
                            : Application.Current.FindResource("A594").ToString();
                        MessageBox.Show(HighSpeedMsg);
                        return;
                    }
                }

                if (Items.Count > 0)
                {
                    // Sent as one asynchronous write, with completion reported through
                    // OpcGroup_AsyncWriteComplete. The cached state changes only when the new
                    // value comes back through the subscription.
                    OpcGroup.AsyncWrite(Items.ToArray(),0);
                }
               // The operation log entry is written after the write is issued, whether or not a
               // matching item was found, and passes the bucket number and EnumHighSpeed as the
               // component.
               GenerateOperatingLog(true, BITRealValue, ValveFlag, true,(int)EnumComponentDesc.EnumHighSpeed);

            }
            catch (Exception ex)
            {
                // Any failure, including an unassigned OpcGroup, is shown to the operator and also
                // logged.
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.OpcUa);
            }
        }


        /// <summary>
        ///     吸料操作
        /// </summary>
        /// <param name="ValveFlag">铲斗标识</param>
        private void Absorbing_ccClick(int ValveFlag)
        {
            // Toggles the feed valve of bucket ValveFlag. Closing writes false to handle 20 + n
            // only. Opening is refused while any feed valve is already open; it then looks up
            // which material area and PLC bucket belong to this bucket and sends the valve state
            // together with handles 71 and 72 in a single write request.
            try
            {
                var BITRealValue = false;
                switch (ValveFlag)
                {
                    case 1:
                        BITRealValue = !BucketRealValue.BucketRealTimeValueNotify_NO_01.AbsorbingMaterialValve;
                        break;
                    case 2:
                        BITRealValue = !BucketRealValue.BucketRealTimeValueNotify_NO_02.AbsorbingMaterialValve;
                        break;
                    case 3:
                        BITRealValue = !BucketRealValue.BucketRealTimeValueNotify_NO_03.AbsorbingMaterialValve;
                        break;
                    case 4:
                        BITRealValue = !BucketRealValue.BucketRealTimeValueNotify_NO_04.AbsorbingMaterialValve;
                        break;
                    case 5:
                        BITRealValue = !BucketRealValue.BucketRealTimeValueNotify_NO_05.AbsorbingMaterialValve;
                        break;
                    case 6:
                        BITRealValue = !BucketRealValue.BucketRealTimeValueNotify_NO_06.AbsorbingMaterialValve;
                        break;
                    case 7:
                        BITRealValue = !BucketRealValue.BucketRealTimeValueNotify_NO_07.AbsorbingMaterialValve;
                        break;
                    case 8:
                        BITRealValue = !BucketRealValue.BucketRealTimeValueNotify_NO_08.AbsorbingMaterialValve;
                        break;
                    case 9:
                        BITRealValue = !BucketRealValue.BucketRealTimeValueNotify_NO_09.AbsorbingMaterialValve;
                        break;
                    case 10:
                        BITRealValue = !BucketRealValue.BucketRealTimeValueNotify_NO_10.AbsorbingMaterialValve;
                        break;
                    case 11:
                        BITRealValue = !BucketRealValue.BucketRealTimeValueNotify_NO_11.AbsorbingMaterialValve;
                        break;
                    case 12:
                        BITRealValue = !BucketRealValue.BucketRealTimeValueNotify_NO_12.AbsorbingMaterialValve;
                        break;
                }

                var Items = new List<Item>();
                // Only an opening request goes through the interlock and the database lookup;
                // closing skips both.
                if (BITRealValue)
                {
                    //当其他进料阀中有一个为true时，则退出操作
                    Type type = BucketRealValue.GetType();
                    var PInfos = type.GetProperties();
                    // This is the same reflection interlock as for high speed, but it checks
                    // AbsorbingMaterialValve, so at most one feed valve can be opened from this
                    // panel at a time.
                    var openValveCount = PInfos.Where(c =>
                            ((BucketRealTimeValueNotify)c.GetValue(BucketRealValue, null)).AbsorbingMaterialValve==true).Count();
                    if (openValveCount > 0)
                    {
                        var message = Application.Current.TryFindResource("A591") == null
                            ? "请先关闭其他打开的进料阀"
                            : Application.Current.FindResource("A591").ToString();
                        MessageBox.Show(message);
                        return;
                    }
                } 
               
                
                //对风机供风系统的加料阀进行处理
                short nPLCAreaNo = 0;
                // Both routing numbers start at 0 and are filled only when opening; the closing
                // branch never reads them.
                short nPLCBucketNo = 0;

                if (!BITRealValue)
                {
                    // Closing needs no database lookup: only the valve item for bucket n (handle
                    // 20 + n) is written.
                    foreach (var item in OpcGroup.Items)
                    {
                        if (item.ClientHandle == ValveFlag + 20) //20_33
                        {
                            Items.Add(new Item
                            {
                                NodeId = item.NodeId,
                                ClientHandle = item.ClientHandle,
                                Value = BITRealValue
                            });
                        }
                    }
                }
                else
                {
                    // Queries the database for the bucket row mapped to this machine, scale type
                    // and bucket number. Anything other than exactly one row, whether none or
                    // duplicates, is reported with A592, and nothing is written.
                    var newDataTable = materialAndBucket.GetBucketNoForManualMode(MachineID, (int)ScaleProperty.ScaleType, ValveFlag); //计量斗ID
                    if (newDataTable.Rows.Count != 1)
                    {
                        var NullMsg = Application.Current.TryFindResource("A592") == null
                                  ? "进料管道与料桶匹配出错"
                                  : Application.Current.FindResource("A592").ToString();
                        MessageBox.Show(NullMsg);
                        return;
                       
                    }
                    else
                    {
                        // Both columns are parsed from their text form into short. A non-numeric
                        // or out-of-range value throws and is handled by the catch below, which
                        // shows the message and logs it.
                        nPLCAreaNo = short.Parse(newDataTable.Rows[0]["AreaNo"].ToString());
                        nPLCBucketNo = short.Parse(newDataTable.Rows[0]["PlcBucketNo"].ToString());
                    }


                    // Area 0 is accepted, but bucket numbers must start at 1. For example, AreaNo
                    // 2 with PlcBucketNo 0 is rejected, while AreaNo 0 with PlcBucketNo 3 passes.
                    if (nPLCAreaNo < 0 || nPLCBucketNo < 1)
                    {
                        var NullMsg = Application.Current.TryFindResource("A592") == null
                                  ? "进料管道与料桶匹配出错"
                                  : Application.Current.FindResource("A592").ToString();
                        MessageBox.Show(NullMsg);
                        return;
                    }
                    //操作加料阀
                    foreach (var item in OpcGroup.Items)
                    {
                        // The valve item receives true here, because this branch runs only when
                        // opening.
                        if (item.ClientHandle == ValveFlag + 20) //20_33 :无此值，客户端设置一个值，与数据库对应吻合
                        {
                                Items.Add(new Item
                                {
                                    NodeId = item.NodeId,
                                    ClientHandle = item.ClientHandle,
                                    Value = BITRealValue
                                });
                            
                        }
                        // Handle 71 receives the PLC bucket number. When the item's Byte is 2 the
                        // value is boxed as int, otherwise as short, so the boxed type follows
                        // item.Byte; for example, PlcBucketNo 5 is sent as (int)5 or (short)5.
                        if (item.ClientHandle == 71) //1#加料管道连接至料桶顺序编号 
                        {
                            if (item.Byte == 2) //适用于2个加料管道，一个料仓管3件物料的情况下
                            {
                                 Items.Add(new Item
                                {
                                    NodeId = item.NodeId,
                                    ClientHandle = item.ClientHandle,
                                    Value = (int)nPLCBucketNo
                                });
                            }
                            else
                            {
                                Items.Add(new Item
                                {
                                    NodeId = item.NodeId,
                                    ClientHandle = item.ClientHandle,
                                    Value = nPLCBucketNo
                                });
                            }
                
                        }
                        // Handle 72 receives the area number with the same int/short choice. For
                        // example, opening bucket 1 with AreaNo 2 and PlcBucketNo 5 queues handle
                        // 21 = true, 71 = 5 and 72 = 2, in the order of OpcGroup.Items.
                        if (item.ClientHandle == 72)     //1#加料管道来自料仓编号
                        {
                            if (item.Byte == 2)     //适用于2个加料管道，一个料仓管3件物料的情况下
                            {
                                Items.Add(new Item
                                {
                                    NodeId = item.NodeId,
                                    ClientHandle = item.ClientHandle,
                                    Value = (int)nPLCAreaNo
                                });
                            }
                            else
                            {
                                Items.Add(new Item
                                {
                                    NodeId = item.NodeId,
                                    ClientHandle = item.ClientHandle,
                                    Value = nPLCAreaNo
                                });
                            }
                        }
                    }
                }
              
                
                // All queued items go out in one AsyncWrite. If the group lacks every matching
                // item, nothing is sent, but the operation is still logged below.
                if (Items.Count > 0)
                {
                    OpcGroup.AsyncWrite(Items.ToArray(), 0);
                }

                
                //添加操作日志
                GenerateOperatingLog(true, BITRealValue, ValveFlag, true, (int)EnumComponentDesc.EnumAbsorbingValve);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.OpcUa);
            }
        }


        /// <summary>
        ///     振动操作
        /// </summary>
        /// <param name="ValveFlag">铲斗标识</param>
        private void Vibration_ccClick(int ValveFlag)
        {
            // Toggles bucket ValveFlag's vibrator on handle 50 + n. Switching on requires that
            // bucket's own high-speed spiral to be on according to the cached state; otherwise
            // A593 is shown and nothing is written. Switching off is always allowed, and no other
            // bucket's vibrator is checked.
            try
            {
                var BITRealValue = false;
                // The spiral state is captured together with the vibration state so the interlock
                // checks the same bucket. For a flag outside 1–12 both stay false, and the call
                // becomes a write of false.
                var HighSpeedValue = false;
                switch (ValveFlag)
                {
                    case 1:
                        BITRealValue = !BucketRealValue.BucketRealTimeValueNotify_NO_01.Vibration;
                        HighSpeedValue = BucketRealValue.BucketRealTimeValueNotify_NO_01.HighSpeed;
                        break;
                    case 2:
                        BITRealValue = !BucketRealValue.BucketRealTimeValueNotify_NO_02.Vibration;
                        HighSpeedValue = BucketRealValue.BucketRealTimeValueNotify_NO_02.HighSpeed;
                        break;
                    case 3:
                        BITRealValue = !BucketRealValue.BucketRealTimeValueNotify_NO_03.Vibration;
                        HighSpeedValue = BucketRealValue.BucketRealTimeValueNotify_NO_03.HighSpeed;
                        break;
                    case 4:
                        BITRealValue = !BucketRealValue.BucketRealTimeValueNotify_NO_04.Vibration;
                        HighSpeedValue = BucketRealValue.BucketRealTimeValueNotify_NO_04.HighSpeed;
                        break;
                    case 5:
                        BITRealValue = !BucketRealValue.BucketRealTimeValueNotify_NO_05.Vibration;
                        HighSpeedValue = BucketRealValue.BucketRealTimeValueNotify_NO_05.HighSpeed;
                        break;
                    case 6:
                        BITRealValue = !BucketRealValue.BucketRealTimeValueNotify_NO_06.Vibration;
                        HighSpeedValue = BucketRealValue.BucketRealTimeValueNotify_NO_06.HighSpeed;
                        break;
                    case 7:
                        BITRealValue = !BucketRealValue.BucketRealTimeValueNotify_NO_07.Vibration;
                        HighSpeedValue = BucketRealValue.BucketRealTimeValueNotify_NO_07.HighSpeed;
                        break;
                    case 8:
                        BITRealValue = !BucketRealValue.BucketRealTimeValueNotify_NO_08.Vibration;
                        HighSpeedValue = BucketRealValue.BucketRealTimeValueNotify_NO_08.HighSpeed;
                        break;
                    case 9:
                        BITRealValue = !BucketRealValue.BucketRealTimeValueNotify_NO_09.Vibration;
                        HighSpeedValue = BucketRealValue.BucketRealTimeValueNotify_NO_09.HighSpeed;
                        break;
                    case 10:
                        BITRealValue = !BucketRealValue.BucketRealTimeValueNotify_NO_10.Vibration;
                        HighSpeedValue = BucketRealValue.BucketRealTimeValueNotify_NO_10.HighSpeed;
                        break;
                    case 11:
                        BITRealValue = !BucketRealValue.BucketRealTimeValueNotify_NO_11.Vibration;
                        HighSpeedValue = BucketRealValue.BucketRealTimeValueNotify_NO_11.HighSpeed;
                        break;
                    case 12:
                        BITRealValue = !BucketRealValue.BucketRealTimeValueNotify_NO_12.Vibration;
                        HighSpeedValue = BucketRealValue.BucketRealTimeValueNotify_NO_12.HighSpeed;
                        break;
                }

                if (BITRealValue)
                {
                    if (!HighSpeedValue)
                    {
                        var HighSpeedMsg = Application.Current.TryFindResource("A593") == null
                                 ? "请选启动螺旋"
                                 : Application.Current.FindResource("A593").ToString();
                        MessageBox.Show(HighSpeedMsg);
                        return;
                    }
                } 

                // Every group item with handle 50 + n is collected; for example, bucket 4 maps to
                // handle 54.
                var Items = new List<Item>();
                foreach (var item in OpcGroup.Items)
                {
                    if (item.ClientHandle == ValveFlag + 50) //51_63
                    {
                        Items.Add(new Item
                        {
                            NodeId = item.NodeId,
                            ClientHandle = item.ClientHandle,
                            Value = BITRealValue
                        });
                    }
                }
               
                if (Items.Count > 0)
                {
                    OpcGroup.AsyncWrite(Items.ToArray(), 0);
                }
                //添加操作日志
                GenerateOperatingLog(true, BITRealValue, ValveFlag, true, (int)EnumComponentDesc.EnumVibration);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.OpcUa);
            }
        }

        /// <summary>
        ///     其它状态操作
        /// </summary>
        /// <param name="ValveFlag">阀门标识</param>
        private void imgOtherValve_ccClick(int ValveFlag)
        {
            // Toggles one of the single valves that are addressed directly by handle: 13
            // low-speed, 14 discharge, 15 middle-scale discharge, 37–39 manual suction and 73/74
            // line valves. Any other flag leaves the target false. The loop stops at the first
            // matching item, so at most one item is written even if several share the handle.
            try
            {
                var Items = new List<Item>();
                var BITRealValue = false;
                switch (ValveFlag)
                {
                    case 13:
                        BITRealValue = !LowSpeedFlagState.Value;
                        break;
                    case 14:
                        BITRealValue = !DischargeFlagState.Value;
                        break;
                    case 15:
                        BITRealValue = !MiddleScaleDischargeFlagState.Value;
                        break;
                    case 37:
                        BITRealValue = !ManualSuction_01_FlagState.Value;
                        break;
                    case 38:
                        BITRealValue = !ManualSuction_02_FlagState.Value;
                        break;
                    case 39:
                         BITRealValue = !ManualSuction_03_FlagState.Value;
                        break;
                    case 73:
                        BITRealValue = !OtherValveNotify.ValveToA_P;
                        break;
                    case 74:
                        BITRealValue = !OtherValveNotify.ValveToB_P;
                        break;
                }
                foreach (var item in OpcGroup.Items)
                {
                    if (item.ClientHandle == ValveFlag)
                    {
                        Items.Add(new Item
                        {
                            NodeId = item.NodeId,
                            ClientHandle = item.ClientHandle,
                            Value = BITRealValue
                        });
                        break;
                    }
                }
                
                if (Items.Count > 0)
                {
                    OpcGroup.AsyncWrite(Items.ToArray(), 0);
                }
                // For the suction machines the log receives their index 1 to 3, and every other
                // valve is logged with -1. In all cases the handle itself is passed as the last
                // argument in place of an EnumComponentDesc value.
                int Desc = -1;
                switch (ValveFlag)
                {
                    case 37:
                        Desc = 1;
                        break;
                    case 38:
                        Desc = 2;
                        break;
                    case 39:
                        Desc = 3;
                        break;
                    default:
                        break;
                }
                GenerateOperatingLog(true, BITRealValue, Desc, true, ValveFlag);

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.OpcUa);
            }
        }
        #endregion


    }
}
