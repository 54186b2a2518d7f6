/*
 * Runs a manual-control panel for one scale. It binds per-bucket and per-valve notify objects to
 * XAML elements, keeps them updated from an OPC group named "HelixManualMode", and turns operator
 * clicks into asynchronous writes to that same group. The constructor sets bindings and layout
 * from sysConfig and the line count, InitHandshakeSubscription creates the subscription and the
 * writable OpcGroup, and DataChangeHandshakeSubscription copies incoming values onto the notify
 * objects by client handle. The click handlers read those objects to get the toggled value, look
 * up node ids in OpcGroup.Items by the same client handles, and so depend on OpcGroup having been
 * created first.
 */
using ControllerLib.Business;
using ControllerLib.Business.Component;
using ControllerLib.Business.Scales;
using Opc.Ua.Reference.Client;
using Opc.Ua.Reference.Client.Device;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ControllerLib.Business.Enum;

namespace AutoScale.Forms.Manual
{
    /// <summary>
    /// Interaction logic for ucManualPSM.xaml
    /// </summary>
    public partial class ucManualPSM : ucBaseManual
    {
        /// <summary>
        /// Holds one notify object per bucket (NO_01 to NO_12) and is bound to BucketGrid. The
        /// click handlers enumerate its public properties by reflection and cast each one to
        /// BucketRealTimeValueNotify, so every public property of this type must be of that type or
        /// those casts throw.
        /// </summary>
        private BucketRealValueNotify BucketRealValue;
        /// <summary>
        /// Discharge state from handle 14, bound to OtherBlowdownWeighingTank; 22 gets handle 15
        /// for the middle scale and 23 gets handle 13 for low speed.
        /// </summary>
        private FlagStateNotify DischargeFlagState;
        private FlagStateNotify MiddleScaleDischargeFlagState;
        private FlagStateNotify LowSpeedFlagState;
        /// <summary>
        /// Set only in the constructor; when false the fan row and all ten absorbing grids are
        /// hidden.
        /// </summary>
        private bool FanSupplySystem { get; set; }

        /// <summary>
        /// State of the three manual suction outputs, fed by handles 37, 38 and 39 and toggled
        /// through imgOtherValve_ccClick.
        /// </summary>
        private FlagStateNotify ManualSuction_01_FlagState;
        private FlagStateNotify ManualSuction_02_FlagState;
        private FlagStateNotify ManualSuction_03_FlagState;

        #region Constructor
        /// <summary>
        /// Builds the bindings and the layout, then leaves the OPC wiring to
        /// InitHandshakeSubscription.
        /// </summary>
        public ucManualPSM(Dictionary<string, string> sysConfig, ScaleAttribute ScaleProperty, IOpcuaConfig OpcuaConfig, ScaleChannel ScaleChannelController) : base(sysConfig, ScaleProperty, OpcuaConfig, ScaleChannelController)
        {
            // Must run first, because every named element used below (BucketGrid, FanGrid, BGImag
            // and so on) is created by it.
            InitializeComponent();
            try
            {

                BucketRealValue = new BucketRealValueNotify();
                BucketGrid.DataContext = BucketRealValue;

                DischargeFlagState = new FlagStateNotify();
                MiddleScaleDischargeFlagState = new FlagStateNotify();
                LowSpeedFlagState = new FlagStateNotify();

                GridLowSpeed.DataContext = LowSpeedFlagState;
                OtherBlowdownRelayTank.DataContext = MiddleScaleDischargeFlagState;
                OtherBlowdownWeighingTank.DataContext = DischargeFlagState;

                ManualSuction_01_FlagState = new FlagStateNotify();
                ManualSuction_01Grid.DataContext = ManualSuction_01_FlagState;
                ManualSuction_02_FlagState = new FlagStateNotify();
                ManualSuction_02Grid.DataContext = ManualSuction_02_FlagState;
                ManualSuction_03_FlagState = new FlagStateNotify();
                ManualSuction_03Grid.DataContext = ManualSuction_03_FlagState;
                // Both valve grids share the base class's OtherValveNotify, which handles 73 and
                // 74 update.
                gValveToB_P.DataContext = OtherValveNotify;
                gValveToA_P.DataContext = OtherValveNotify;
                // Both scale readouts bind to ScaleProperty, whose ScaleValue and MiddleScaleValue
                // are filled from handles 998 and 999.
                ScaleValue.DataContext = ScaleProperty;
                middleScaleValue.DataContext = ScaleProperty;
                // The match is exact and case-sensitive: only "Y" turns the fan system on, and a
                // missing key, "y" or any other value leaves it off.
                if (sysConfig.ContainsKey("FanSupplySystem"))
                {
                    FanSupplySystem = sysConfig["FanSupplySystem"] == "Y";
                }
                else
                {
                    FanSupplySystem = false;
                }
                if (!FanSupplySystem)
                {
                    FanGrid.Visibility = Visibility.Collapsed;
                    // Collapsing FanGrid alone would leave its row's height in place, so row 2 of
                    // ButtonRemark is also set to zero height.
                    ButtonRemark.RowDefinitions[2].Height = new GridLength(0);

                    AbsorbingGrid1.Visibility = Visibility.Collapsed;
                    AbsorbingGrid2.Visibility = Visibility.Collapsed;
                    AbsorbingGrid3.Visibility = Visibility.Collapsed;
                    AbsorbingGrid4.Visibility = Visibility.Collapsed;
                    AbsorbingGrid5.Visibility = Visibility.Collapsed;
                    AbsorbingGrid6.Visibility = Visibility.Collapsed;
                    AbsorbingGrid7.Visibility = Visibility.Collapsed;
                    AbsorbingGrid8.Visibility = Visibility.Collapsed;
                    AbsorbingGrid9.Visibility = Visibility.Collapsed;
                    AbsorbingGrid10.Visibility = Visibility.Collapsed;
                }

                // With more than one production line the P6 background is used and the A/B valve
                // grids are shown. Otherwise the P4 background is used and those grids keep the
                // visibility set in the XAML.
                if (MachineAttribute.Lines.Count() > 1)
                {
                    BGImag.SetResourceReference(System.Windows.Controls.Image.SourceProperty, "AWS_ManualInterface_P6");
                    gValveToB_P.Visibility = Visibility.Visible;
                    gValveToA_P.Visibility = Visibility.Visible;
                }
                else
                {
                    BGImag.SetResourceReference(System.Windows.Controls.Image.SourceProperty, "AWS_ManualInterface_P4");
                }
            }
            catch (Exception ex)
            {
                // An exception here is only logged, so the control is still created, with every
                // binding made before the failing step in place.
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.DEBUG);
            }
        }
        /// <summary>
        /// Sets up both directions of OPC traffic for this panel. The subscription delivers value
        /// changes to DataChangeHandshakeSubscription, and OpcGroup is the target of every write
        /// the click handlers make. If there is no server or no group named "HelixManualMode" with
        /// items, neither is created here.
        /// </summary>
        protected override void InitHandshakeSubscription()
        {
            try
            {
                if (OpcServer != null)
                {
                    Group OpcuaGroup = OpcServer.Groups.Where(n => n.Name == "HelixManualMode").FirstOrDefault();
                    if (OpcuaGroup != null && OpcuaGroup.Items != null)
                    {
                        // Relies on the enum's numeric order: WcfClient or any value ordered after
                        // OpcuaClient gets ZJSubscription, and every other value gets
                        // OpcuaSubscription. Both are named ScaleType + "Manual".
                        if (OpcServer.CommType == CommTypeEnum.WcfClient || OpcServer.CommType > CommTypeEnum.OpcuaClient)
                            OpcuaHandshakeScalesSubscription = new ZJSubscription(OpcuaSession, OpcuaGroup.Items, ScaleProperty.ScaleType + "Manual", DataChangeHandshakeSubscription);
                        else
                            OpcuaHandshakeScalesSubscription = new OpcuaSubscription(OpcuaSession, OpcuaGroup.Items, ScaleProperty.ScaleType + "Manual", DataChangeHandshakeSubscription);

                        // The click handlers read NodeId from this group's Items, so no writes can
                        // be built until this assignment has succeeded.
                        OpcGroup = OpcuaSession.CreateGroup(OpcuaGroup);
                        OpcGroup.AsyncWriteComplete += OpcGroup_AsyncWriteComplete;
                    }
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.DEBUG);
            }
        }
        /// <summary>
        /// Copies each changed item onto the matching notify object by its ClientHandle, and the
        /// bindings then refresh the UI. Every handled value except 998 and 999 is cast to bool.
        /// The try block wraps the whole loop, so an exception on one row (for example a failed
        /// cast) leaves the later rows of that batch unapplied.
        /// </summary>
        protected override void DataChangeHandshakeSubscription(Item[] values, Object requestHandle)
        {
            try
            {
                foreach (var row in values)
                {
                    switch (row.ClientHandle)
                    {
                        // Handles 1 to 12 are the high-speed state of buckets 1 to 12, the same
                        // numbers HighSpeed_ccClick uses as ValveFlag.
                        case 1:
                            BucketRealValue.BucketRealTimeValueNotify_NO_01.HighSpeed = (bool)row.Value;
                            break;
                        case 2:
                            BucketRealValue.BucketRealTimeValueNotify_NO_02.HighSpeed = (bool)row.Value;
                            break;
                        case 3:
                            BucketRealValue.BucketRealTimeValueNotify_NO_03.HighSpeed = (bool)row.Value;
                            break;
                        case 4:
                            BucketRealValue.BucketRealTimeValueNotify_NO_04.HighSpeed = (bool)row.Value;
                            break;
                        case 5:
                            BucketRealValue.BucketRealTimeValueNotify_NO_05.HighSpeed = (bool)row.Value;
                            break;
                        case 6:
                            BucketRealValue.BucketRealTimeValueNotify_NO_06.HighSpeed =(bool)row.Value;
                            break;
                        case 7:
                            BucketRealValue.BucketRealTimeValueNotify_NO_07.HighSpeed = (bool)row.Value;
                            break;
                        case 8:
                            BucketRealValue.BucketRealTimeValueNotify_NO_08.HighSpeed = (bool)row.Value;
                            break;
                        case 9:
                            BucketRealValue.BucketRealTimeValueNotify_NO_09.HighSpeed = (bool)row.Value;
                            break;
                        case 10:
                            BucketRealValue.BucketRealTimeValueNotify_NO_10.HighSpeed = (bool)row.Value;
                            break;
                        case 11:
                            BucketRealValue.BucketRealTimeValueNotify_NO_11.HighSpeed = (bool)row.Value;
                            break;
                        case 12:
                            BucketRealValue.BucketRealTimeValueNotify_NO_12.HighSpeed = (bool)row.Value;
                            break;
                        case 13:
                            // Handle 13 is a single low-speed flag for the whole panel, not a
                            // bucket.
                            LowSpeedFlagState.Value = (bool)row.Value;
                            break;
                        // Handles 51 to 62 carry vibration state, offset by 50 from the bucket
                        // number, matching the ValveFlag + 50 lookup in Vibration_ccClick.
                        case 51:
                            BucketRealValue.BucketRealTimeValueNotify_NO_01.Vibration = (bool)row.Value;
                            break;
                        case 52:
                            BucketRealValue.BucketRealTimeValueNotify_NO_02.Vibration = (bool)row.Value;
                            break;
                        case 53:
                            BucketRealValue.BucketRealTimeValueNotify_NO_03.Vibration = (bool)row.Value;
                            break;
                        case 54:
                            BucketRealValue.BucketRealTimeValueNotify_NO_04.Vibration = (bool)row.Value;
                            break;
                        case 55:
                            BucketRealValue.BucketRealTimeValueNotify_NO_05.Vibration = (bool)row.Value;
                            break;
                        case 56:
                            BucketRealValue.BucketRealTimeValueNotify_NO_06.Vibration = (bool)row.Value;
                            break;
                        case 57:
                            BucketRealValue.BucketRealTimeValueNotify_NO_07.Vibration = (bool)row.Value;
                            break;
                        case 58:
                            BucketRealValue.BucketRealTimeValueNotify_NO_08.Vibration = (bool)row.Value;
                            break;
                        case 59:
                            BucketRealValue.BucketRealTimeValueNotify_NO_09.Vibration = (bool)row.Value;
                            break;
                        case 60:
                            BucketRealValue.BucketRealTimeValueNotify_NO_10.Vibration = (bool)row.Value;
                            break;
                        case 61:
                            BucketRealValue.BucketRealTimeValueNotify_NO_11.Vibration = (bool)row.Value;
                            break;
                        case 62:
                            BucketRealValue.BucketRealTimeValueNotify_NO_12.Vibration = (bool)row.Value;
                            break;
                        // Handles 37 to 39 update the three manual suction flags that
                        // imgOtherValve_ccClick toggles.
                        case 37:
                            ManualSuction_01_FlagState.Value = (bool)row.Value;
                            break;
                        case 38:
                            ManualSuction_02_FlagState.Value = (bool)row.Value;
                            break;
                        case 39:
                            ManualSuction_03_FlagState.Value = (bool)row.Value;
                            break;
                        case 14:
                            DischargeFlagState.Value = (bool)row.Value;
                            break;
                        case 15:
                            MiddleScaleDischargeFlagState.Value = (bool)row.Value;
                            break;
                        // OtherValveNotify comes from the base class and is null-checked here
                        // before either A/B valve flag is set.
                        case 73:
                            if (OtherValveNotify != null) OtherValveNotify.ValveToA_P = (bool)row.Value;
                            break;
                        case 74:
                            if (OtherValveNotify != null) OtherValveNotify.ValveToB_P = (bool)row.Value;
                            break;
                        // Handles 21 to 32 carry feed-valve state, offset by 20 from the bucket
                        // number, matching the ValveFlag + 20 lookup in Absorbing_ccClick.
                        case 21:
                            BucketRealValue.BucketRealTimeValueNotify_NO_01.AbsorbingMaterialValve = (bool)row.Value;
                            break;
                        case 22:
                            BucketRealValue.BucketRealTimeValueNotify_NO_02.AbsorbingMaterialValve = (bool)row.Value;
                            break;
                        case 23:
                            BucketRealValue.BucketRealTimeValueNotify_NO_03.AbsorbingMaterialValve = (bool)row.Value;
                            break;
                        case 24:
                            BucketRealValue.BucketRealTimeValueNotify_NO_04.AbsorbingMaterialValve = (bool)row.Value;
                            break;
                        case 25:
                            BucketRealValue.BucketRealTimeValueNotify_NO_05.AbsorbingMaterialValve = (bool)row.Value;
                            break;
                        case 26:
                            BucketRealValue.BucketRealTimeValueNotify_NO_06.AbsorbingMaterialValve = (bool)row.Value;
                            break;
                        case 27:
                            BucketRealValue.BucketRealTimeValueNotify_NO_07.AbsorbingMaterialValve = (bool)row.Value;
                            break;
                        case 28:
                            BucketRealValue.BucketRealTimeValueNotify_NO_08.AbsorbingMaterialValve = (bool)row.Value;
                            break;
                        case 29:
                            BucketRealValue.BucketRealTimeValueNotify_NO_09.AbsorbingMaterialValve = (bool)row.Value;
                            break;
                        case 30:
                            BucketRealValue.BucketRealTimeValueNotify_NO_10.AbsorbingMaterialValve = (bool)row.Value;
                            break;
                        case 31:
                            BucketRealValue.BucketRealTimeValueNotify_NO_11.AbsorbingMaterialValve = (bool)row.Value;
                            break;
                        case 32:
                            BucketRealValue.BucketRealTimeValueNotify_NO_12.AbsorbingMaterialValve = (bool)row.Value;
                            break;
                        // The raw integer is scaled down by DecimalDigit places. For example, raw
                        // 12345 with DecimalDigit 2 gives 12345 / 100 = 123.45, which is formatted
                        // and parsed back to a double. Handle 999 does the same for the middle
                        // scale.
                        case 998:              
                            ScaleProperty.ScaleValue = double.Parse(((int)row.Value / Math.Pow(10, ScaleProperty.DecimalDigit)).ToString());
                            break;
                        case 999:
                            ScaleProperty.MiddleScaleValue = double.Parse(((int)row.Value / Math.Pow(10, ScaleProperty.DecimalDigit)).ToString());
                            break;
                        // These handles are in the group but get no action on this panel; their
                        // changes are received and dropped.
                        case 16:
                            break;
                        case 17:
                            break;
                        case 18:
                            break;
                        case 19:
                            break;
                        case 20:
                            break;
                        case 33:
                            break;
                        case 34:
                            break;
                        case 35:
                            break;
                        case 36:
                            break;
                        case 40:
                            break;
                        case 41:
                            break;
                        case 42:
                            break;
                        case 43:
                            break;
                        case 44:
                            break;
                        case 45:
                            break;
                        case 46:
                            break;
                        case 47:
                            break;
                        case 48:
                            break;
                        case 49:
                            break;
                        case 50:
                            break;
                        case 63:
                            break;
                        case 64:
                            break;
                        case 65:
                            break;
                        case 66:
                            break;
                        case 67:
                            break;
                        case 68:
                            break;
                        case 69:
                            break;
                        case 70:
                            break;
                        case 71:
                            break;
                        case 72:
                            break;
                    }
                }

            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.DEBUG);
            }
        }
        #endregion
        #region ControlClick Event
        /// <summary>
        /// Toggles the high-speed state of bucket ValveFlag (1 to 12) and allows only one bucket to
        /// run at a time. The new value is the inverse of the last subscribed state, not a fresh
        /// read from the device.
        /// </summary>
        private void HighSpeed_ccClick(int ValveFlag)
        {
            try
            {
                bool writeValue = false;

                List<Item> itemList = new List<Item>();
                //获取动作值
                switch (ValveFlag)
                {
                    // A ValveFlag outside 1 to 12 matches no case, so writeValue stays false.
                    case 1: writeValue = !BucketRealValue.BucketRealTimeValueNotify_NO_01.HighSpeed; break;
                    case 2: writeValue = !BucketRealValue.BucketRealTimeValueNotify_NO_02.HighSpeed; break;
                    case 3: writeValue = !BucketRealValue.BucketRealTimeValueNotify_NO_03.HighSpeed; break;
                    case 4: writeValue = !BucketRealValue.BucketRealTimeValueNotify_NO_04.HighSpeed; break;
                    case 5: writeValue = !BucketRealValue.BucketRealTimeValueNotify_NO_05.HighSpeed; break;
                    case 6: writeValue = !BucketRealValue.BucketRealTimeValueNotify_NO_06.HighSpeed; break;
                    case 7: writeValue = !BucketRealValue.BucketRealTimeValueNotify_NO_07.HighSpeed; break;
                    case 8: writeValue = !BucketRealValue.BucketRealTimeValueNotify_NO_08.HighSpeed; break;
                    case 9: writeValue = !BucketRealValue.BucketRealTimeValueNotify_NO_09.HighSpeed; break;
                    case 10: writeValue = !BucketRealValue.BucketRealTimeValueNotify_NO_10.HighSpeed; break;
                    case 11: writeValue = !BucketRealValue.BucketRealTimeValueNotify_NO_11.HighSpeed; break;
                    case 12: writeValue = !BucketRealValue.BucketRealTimeValueNotify_NO_12.HighSpeed; break;
                }

                // Collects every item with the bucket's own handle, so a duplicated handle in the
                // group is written more than once.
                foreach (var row in OpcGroup.Items)
                {
                    if (row.ClientHandle == ValveFlag)//当前螺旋启动或关闭
                    {
                        itemList.Add(new Item()
                        {
                            NodeId = row.NodeId,
                            ClientHandle = row.ClientHandle,
                            Value = writeValue
                        });
                    }
                }
                //当启动此螺旋时，则检查是否存在已启动的螺旋，当存在则进行弹框提示
                if (writeValue)
                {
                    // Counts buckets already at high speed across all public properties of
                    // BucketRealValue. When writeValue is true the clicked bucket is off, so any
                    // count above zero means another bucket is running, and the start is refused
                    // before anything is written.
                    Type t = BucketRealValue.GetType();
                    System.Reflection.PropertyInfo[] ps = t.GetProperties();
                    int iCount = ps.Where(c => ((BucketRealTimeValueNotify)c.GetValue(BucketRealValue, null)).HighSpeed).Count();
                    if (iCount > 0)
                    {
                        // Looks up the text in the application resources under A594 and falls back
                        // to the built-in string when that key is missing.
                        var Msg = Application.Current.TryFindResource("A594") == null ? "请先关闭其他启动的螺旋" : Application.Current.FindResource("A594").ToString();
                        MessageBox.Show(Msg);
                        return;
                    }
                }
                // No write is sent if the group has no item for this handle.
                if (itemList.Count > 0)
                {
                    OpcGroup.AsyncWrite(itemList.ToArray(), 0);
                }

                // Reached whenever no exception occurs, including when itemList was empty and
                // nothing was written.
                GenerateOperatingLog(true, writeValue, ValveFlag, true, (int)EnumComponentDesc.EnumHighSpeed);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.DEBUG);
            }
        }

        /// <summary>
        /// Opens or closes the feed valve of bucket ValveFlag, whose handle is ValveFlag + 20.
        /// Closing writes only the valve. Opening first refuses if any feed valve is already open,
        /// then looks up the bucket number and area for this pipe, and sends the valve, bucket
        /// number (handle 71) and area (handle 72) together in one AsyncWrite.
        /// </summary>
        private void Absorbing_ccClick(int ValveFlag)
        {
            try
            {
                //获取动作值
                bool writeValue = false;
                switch (ValveFlag)
                {
                    case 1: writeValue = !BucketRealValue.BucketRealTimeValueNotify_NO_01.AbsorbingMaterialValve; break;
                    case 2: writeValue = !BucketRealValue.BucketRealTimeValueNotify_NO_02.AbsorbingMaterialValve; break;
                    case 3: writeValue = !BucketRealValue.BucketRealTimeValueNotify_NO_03.AbsorbingMaterialValve; break;
                    case 4: writeValue = !BucketRealValue.BucketRealTimeValueNotify_NO_04.AbsorbingMaterialValve; break;
                    case 5: writeValue = !BucketRealValue.BucketRealTimeValueNotify_NO_05.AbsorbingMaterialValve; break;
                    case 6: writeValue = !BucketRealValue.BucketRealTimeValueNotify_NO_06.AbsorbingMaterialValve; break;
                    case 7: writeValue = !BucketRealValue.BucketRealTimeValueNotify_NO_07.AbsorbingMaterialValve; break;
                    case 8: writeValue = !BucketRealValue.BucketRealTimeValueNotify_NO_08.AbsorbingMaterialValve; break;
                    case 9: writeValue = !BucketRealValue.BucketRealTimeValueNotify_NO_09.AbsorbingMaterialValve; break;
                    case 10: writeValue = !BucketRealValue.BucketRealTimeValueNotify_NO_10.AbsorbingMaterialValve; break;
                    case 11: writeValue = !BucketRealValue.BucketRealTimeValueNotify_NO_11.AbsorbingMaterialValve; break;
                    case 12: writeValue = !BucketRealValue.BucketRealTimeValueNotify_NO_12.AbsorbingMaterialValve; break;
                }
                List<Item> itemList = new List<Item>();
                //仅当开启进料阀时进行检查
                if (writeValue)
                {
                    // Same one-at-a-time rule as in HighSpeed_ccClick, applied to
                    // AbsorbingMaterialValve; message key A591.
                    Type t = BucketRealValue.GetType();
                    System.Reflection.PropertyInfo[] ps = t.GetProperties();
                    int iCount = ps.Where(c => ((BucketRealTimeValueNotify)c.GetValue(BucketRealValue, null)).AbsorbingMaterialValve)
                        .Count();
                    if (iCount > 0)
                    {
                        var Msg = Application.Current.TryFindResource("A591") == null ? "请先关闭其他打开的进料阀" : Application.Current.FindResource("A591").ToString();
                        MessageBox.Show(Msg);
                        return;
                    }
                }

                // These keep their zero defaults on the closing path, where they are never
                // written.
                short areaNo = 0;
                short NewPLCBucketNo = 0;
                //当前阀门动作值和打开区域，桶号
                if (!writeValue)
                {
                    // Closing needs no lookup: only the valve item for ValveFlag + 20 is written,
                    // for example handle 23 for bucket 3.
                    foreach (var row in OpcGroup.Items)
                    {
                        if (row.ClientHandle == ValveFlag + 20)//当前阀门开启或关闭
                        {
                            itemList.Add(new Item()
                            {
                                NodeId = row.NodeId,
                                ClientHandle = row.ClientHandle,
                                Value = writeValue
                            });
                        }
                    }
                }
                else
                {
                    // The lookup must return exactly one row for this machine, scale type and
                    // pipe. Zero rows or two or more rows abort with message A592 before anything
                    // is written.
                    System.Data.DataTable dt =
                    materialAndBucket.GetBucketNoForManualMode(MachineID, (int)ScaleProperty.ScaleType, ValveFlag);
                    //当前可用原料数只能是一个
                    if (dt.Rows.Count != 1)
                    {
                        var Msg = Application.Current.TryFindResource("A592") == null ? "进料管道与料桶匹配出错" : Application.Current.FindResource("A592").ToString();
                        MessageBox.Show(Msg);
                        return;
                    }
                    // short.Parse throws on an empty or non-numeric cell; the catch below then
                    // shows the exception text instead of A592.
                    areaNo = short.Parse(dt.Rows[0]["AreaNo"].ToString());
                    NewPLCBucketNo = short.Parse(dt.Rows[0]["PlcBucketNo"].ToString());
                    // Area 0 is accepted but the bucket number must be at least 1. For example,
                    // area 0 with bucket 5 proceeds, while area 2 with bucket 0 is refused.
                    if (areaNo < 0 || NewPLCBucketNo < 1)
                    {
                        var Msg = Application.Current.TryFindResource("A592") == null ? "进料管道与料桶匹配出错" : Application.Current.FindResource("A592").ToString();
                        MessageBox.Show(Msg);
                        return;
                    }

                    // One pass over the group picks up the valve item and the two parameter items,
                    // so all three go out in the same AsyncWrite.
                    foreach (var row in OpcGroup.Items)
                    {
                        if (row.ClientHandle == ValveFlag + 20)//当前阀门开启或关闭
                        {
                            itemList.Add(new Item()
                            {
                                NodeId = row.NodeId,
                                ClientHandle = row.ClientHandle,
                                Value = writeValue
                            });
                        }

                        // Handle 71 receives the PLC bucket number, and handle 72 below receives
                        // the area number.
                        if (row.ClientHandle == 71)
                        {
                            // The item's Byte setting picks the boxed type: 2 sends the number as
                            // an int, and any other value sends it as a short.
                            if (row.Byte == 2)
                            {
                                itemList.Add(new Item()
                                {
                                    NodeId = row.NodeId,
                                    ClientHandle = row.ClientHandle,
                                    Value = (int)NewPLCBucketNo
                                });
                            }
                            else
                            {
                                itemList.Add(new Item()
                                {
                                    NodeId = row.NodeId,
                                    ClientHandle = row.ClientHandle,
                                    Value = NewPLCBucketNo
                                });
                            }
                        }
                        if (row.ClientHandle == 72)
                        {
                            if (row.Byte == 2)
                            {
                                itemList.Add(new Item()
                                {
                                    NodeId = row.NodeId,
                                    ClientHandle = row.ClientHandle,
                                    Value = (int)areaNo
                                });
                            }
                            else
                            {
                                itemList.Add(new Item()
                                {
                                    NodeId = row.NodeId,
                                    ClientHandle = row.ClientHandle,
                                    Value = areaNo
                                });
                            }
                        }
                    }
                }

                if (itemList.Count > 0)
                {
                    OpcGroup.AsyncWrite(itemList.ToArray(), 0);
                }

                // Logged with writeValue, so the log records whether the valve was opened or
                // closed.
                GenerateOperatingLog(true, writeValue, ValveFlag, true, (int)EnumComponentDesc.EnumAbsorbingValve);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.DEBUG);
            }
        }

        /// <summary>
        /// Toggles vibration for bucket ValveFlag, whose handle is ValveFlag + 50. Turning
        /// vibration on is refused unless that bucket's high speed is already on. Turning it off is
        /// never blocked.
        /// </summary>
        private void Vibration_ccClick(int ValveFlag)
        {
            try
            {
                //获取动作值
                bool result = false;
                bool isHighSpeed = false;
                switch (ValveFlag)
                {
                    case 1:
                        result = !BucketRealValue.BucketRealTimeValueNotify_NO_01.Vibration; isHighSpeed = BucketRealValue.BucketRealTimeValueNotify_NO_01.HighSpeed; break;
                    case 2:
                        result = !BucketRealValue.BucketRealTimeValueNotify_NO_02.Vibration; isHighSpeed = BucketRealValue.BucketRealTimeValueNotify_NO_02.HighSpeed; break;
                    case 3:
                        result = !BucketRealValue.BucketRealTimeValueNotify_NO_03.Vibration; isHighSpeed = BucketRealValue.BucketRealTimeValueNotify_NO_03.HighSpeed; break;
                    case 4:
                        result = !BucketRealValue.BucketRealTimeValueNotify_NO_04.Vibration; isHighSpeed = BucketRealValue.BucketRealTimeValueNotify_NO_04.HighSpeed; break;
                    case 5:
                        result = !BucketRealValue.BucketRealTimeValueNotify_NO_05.Vibration; isHighSpeed = BucketRealValue.BucketRealTimeValueNotify_NO_05.HighSpeed; break;
                    case 6:
                        result = !BucketRealValue.BucketRealTimeValueNotify_NO_06.Vibration; isHighSpeed = BucketRealValue.BucketRealTimeValueNotify_NO_06.HighSpeed; break;
                    case 7:
                        result = !BucketRealValue.BucketRealTimeValueNotify_NO_07.Vibration; isHighSpeed = BucketRealValue.BucketRealTimeValueNotify_NO_07.HighSpeed; break;
                    case 8:
                        result = !BucketRealValue.BucketRealTimeValueNotify_NO_08.Vibration; isHighSpeed = BucketRealValue.BucketRealTimeValueNotify_NO_08.HighSpeed; break;
                    case 9:
                        result = !BucketRealValue.BucketRealTimeValueNotify_NO_09.Vibration; isHighSpeed = BucketRealValue.BucketRealTimeValueNotify_NO_09.HighSpeed; break;
                    case 10:
                        result = !BucketRealValue.BucketRealTimeValueNotify_NO_10.Vibration; isHighSpeed = BucketRealValue.BucketRealTimeValueNotify_NO_10.HighSpeed; break;
                    case 11:
                        result = !BucketRealValue.BucketRealTimeValueNotify_NO_11.Vibration; isHighSpeed = BucketRealValue.BucketRealTimeValueNotify_NO_11.HighSpeed; break;
                    case 12:
                        result = !BucketRealValue.BucketRealTimeValueNotify_NO_12.Vibration; isHighSpeed = BucketRealValue.BucketRealTimeValueNotify_NO_12.HighSpeed; break;
                }
                // Only the switch-on path checks high speed, so vibration can be switched off
                // after the screw has stopped.
                if (result)
                {
                    if (!isHighSpeed)
                    {
                        var Msg = Application.Current.TryFindResource("A593") == null ? "请选启动螺旋" : Application.Current.FindResource("A593").ToString();
                        MessageBox.Show(Msg);
                        return;
                    }
                }
                List<Item> itemList = new List<Item>();
                foreach (var row in OpcGroup.Items)
                {
                    // For example, bucket 4 writes handle 54, the same handle
                    // DataChangeHandshakeSubscription reads back into NO_04.Vibration.
                    if (row.ClientHandle == ValveFlag + 50)//当前阀门开启或关闭
                    {
                        itemList.Add(new Item()
                        {
                            NodeId = row.NodeId,
                            ClientHandle = row.ClientHandle,
                            Value = result
                        });
                    }
                }
                if (itemList.Count > 0)
                {
                    OpcGroup.AsyncWrite(itemList.ToArray(), 0);
                }
                GenerateOperatingLog(true, result, ValveFlag, true, (int)EnumComponentDesc.EnumVibration);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.DEBUG);
            }
        }
        /// <summary>
        /// Toggles a single non-bucket output: handle 13 low speed, 14 and 15 discharge, 37 to 39
        /// manual suction, and 73 and 74 the A/B valves. Here ValveFlag is the client handle
        /// itself, with no offset.
        /// </summary>
        private void imgOtherValve_ccClick(int ValveFlag)
        {
            try
            {
                List<Item> itemList = new List<Item>();
                bool writeValue = false;
                // No interlock applies to these outputs; the new value is simply the inverse of
                // the last subscribed state.
                switch (ValveFlag)
                {
                    case 13: writeValue = !LowSpeedFlagState.Value; break;
                    case 14: writeValue = !DischargeFlagState.Value; break;
                    case 15: writeValue = !MiddleScaleDischargeFlagState.Value; break;
                    case 37: writeValue = !ManualSuction_01_FlagState.Value; break;
                    case 38: writeValue = !ManualSuction_02_FlagState.Value; break;
                    case 39: writeValue = !ManualSuction_03_FlagState.Value; break;
                    case 73: writeValue = !OtherValveNotify.ValveToA_P; break;
                    case 74: writeValue = !OtherValveNotify.ValveToB_P; break;
                }
                foreach (var row in OpcGroup.Items)
                {
                    if (row.ClientHandle == ValveFlag)//当前阀门开启或关闭
                    {
                        itemList.Add(new Item()
                        {
                            NodeId = row.NodeId,
                            ClientHandle = row.ClientHandle,
                            Value = writeValue
                        });
                        // Stops at the first match, so unlike the bucket handlers a duplicated
                        // handle gets only one write.
                        break;
                    }
                }
                if (itemList.Count > 0)
                {
                    OpcGroup.AsyncWrite(itemList.ToArray(), 0);
                }
                // Suction handles 37 to 39 map to 1 to 3; every other handle passes -1.
                int operateType = -1;
                switch (ValveFlag)
                {
                    case 37: operateType = 1; break;
                    case 38: operateType = 2; break;
                    case 39: operateType = 3; break;
                }
                // Unlike the bucket handlers, the raw handle is passed in the last argument
                // position instead of an EnumComponentDesc value.
                GenerateOperatingLog(true, writeValue, operateType, true, ValveFlag);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.DEBUG);
            }
        }
        #endregion
    }
}
