/*
 * Manual-mode control for a scale with a main and a middle reading, alongside intake and auxiliary
 * valves, built on ucBaseManual. The constructor binds both readings and the valve groups to the
 * base class's notify objects, then chooses the background by line count. ValveChanel_Click
 * toggles an intake valve found by reflection: a close goes straight through, while an open needs
 * every other flag clear and a single bucket mapping. Shared-pipeline openings are handed to
 * BucketJudgment. OtherValve_Click writes the inverse of one auxiliary flag to its OPC UA item,
 * and both handlers log the action through the base class.
 */
namespace AutoScale.Forms.Manual
{
    using ControllerLib.Business;
    using ControllerLib.Business.Component;
    using ControllerLib.Business.Scales;
    using ControllerModel;
    using ControllerModel.DB;
    using Common;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Opc.Ua.Reference.Client;
    using Opc.Ua.Reference.Client.Device;

    /// <summary>
    /// ucManual.xaml 的交互逻辑
    /// </summary>
    public partial class ucManualLM : ucBaseManual
    {
        public ucManualLM(Dictionary<string, string> sysConfig, ScaleAttribute ScaleProperty, IOpcuaConfig OpcuaConfig, ScaleChannel ScaleChannelController) : base(sysConfig, ScaleProperty, OpcuaConfig, ScaleChannelController)
        {
            // Only the setup after InitializeComponent is guarded; a XAML load error propagates
            // out of the constructor.
            InitializeComponent();
            try
            {
                // The two intake valve grids bind to the same ValveNotify, and the auxiliary grids
                // all bind to OtherValveNotify.
                this.gdIntakeValve1.DataContext = this.ValveNotify;
                this.gdIntakeValve2.DataContext = this.ValveNotify;
                this.gOtherValve.DataContext = this.OtherValveNotify;
                this.gValveToB_L.DataContext = this.OtherValveNotify;
                this.gValveToA_L.DataContext = this.OtherValveNotify;
                this.ScaleValue.DataContext = this.ScaleProperty;
                // The middle reading binds to the same ScaleProperty as the main reading, so both
                // refresh from one source.
                this.middleScaleValue.DataContext = this.ScaleProperty;
                // More than one line selects the L3 background and shows the A and B line valve
                // grids; one line or none selects L1 and leaves those grids as the XAML sets them.
                if (MachineAttribute.Lines.Count() > 1)
                {
                    BGImag.SetResourceReference(Image.SourceProperty, "AWS_ManualInterface_L3");
                    this.gValveToB_L.Visibility = Visibility.Visible;
                    this.gValveToA_L.Visibility = Visibility.Visible;
                }
                else
                    BGImag.SetResourceReference(Image.SourceProperty, "AWS_ManualInterface_L1");
            }
            catch (Exception ex)
            {
                // The exception is only logged, so the control still appears even if a binding
                // step failed.
                Common.Log.GetIns().WriteErrorLog(ex, Log.LogType.Hardware);
            }
        }
        #region 事件
        /// <summary>
        /// 通道阀切换
        /// </summary>
        /// <param name="ValveFlag">阀门标识</param>
        private void ValveChanel_Click(int ValveFlag)
        {
            // The reflected name pads the channel to two digits, e.g. channel 7 becomes Valve_07.
            try
            {
                // 获取 阀值对象
                Type ValveNotifyType = this.ValveNotify.GetType();
                // 获取反射 属性
                System.Reflection.PropertyInfo[] PropertyInfos = ValveNotifyType.GetProperties();
                // 获取与通道对应的 进料阀 device.item 对象
                System.Reflection.PropertyInfo opcItem = PropertyInfos.FirstOrDefault(x => x.Name == string.Format("Valve_{0:00}", ValveFlag));
                //判断通道 进料阀是否已经打开
                // The pre-click state is what gets logged. If Valve_NN is missing or not bool, the
                // cast throws into the catch.
                bool current = (bool)opcItem.GetValue(this.ValveNotify, null);
                // true means this click closes the valve; false means it tries to open it.
                if (current)
                {
                    if (ScaleProperty.SharedPipeline)
                    {
                        // The shared-pipeline pairing is cleared first, then the close is sent
                        // with zero area and bucket.
                        OnClearBucketChannel();
                    }
                    //关闭列表中的进料阀
                    ChannelValve(ValveFlag, false, 0, 0);
                }
                else
                {
                    //根据 点击的ValveFlag  从 机械配置表中获取与 进料阀对应的 料桶ID
                    int openValveCount = PropertyInfos.Where(v => (bool)v.GetValue(ValveNotify, null)).Count();
                    // Every public ValveNotify property is read as bool and counted. Because the
                    // clicked valve is false here, one other open flag is enough to refuse.
                    if (openValveCount >= 1)
                    {
                        // Resource A591 supplies the message when it exists; the return also skips
                        // the operating log.
                        string txtAssert = Application.Current.TryFindResource("A591") == null ? "请先关闭其他打开的进料阀" : Application.Current.FindResource("A591").ToString();
                        MessageBox.Show(txtAssert);
                        return;
                    }

                    //没有 完全关闭 进料阀，需提示：请先关闭其他打开的进料阀。
                    short AreaNo = 0;
                    short BucketNo = 0;

                    // Machine ID, scale type as an int and channel number select the mapping rows.
                    // Zero rows and several rows are both refused by the exact-one check.
                    var Buckets = materialAndBucket.GetBucketNoForManualMode(MachineID, Convert.ToInt32(ScaleProperty.ScaleType), ValveFlag);
                    if (Buckets.Rows.Count != 1)
                    {
                        string txtAssert = Application.Current.TryFindResource("A592") == null ? "进料管道与料桶匹配出错" : Application.Current.FindResource("A592").ToString();
                        MessageBox.Show(txtAssert);
                        return;
                    }
                    else
                    {
                        // A non-numeric or empty AreaNo or PlcBucketNo cell makes short.Parse
                        // throw into the catch.
                        AreaNo = short.Parse(Buckets.Rows[0]["AreaNo"].ToString());
                        BucketNo = short.Parse(Buckets.Rows[0]["PlcBucketNo"].ToString());
                    }

                    // AreaNo may be 0, but PlcBucketNo must be at least 1; e.g. area 2 with bucket
                    // 0 is refused.
                    if (AreaNo < 0 || BucketNo < 1)
                    {
                        string txtAssert = Application.Current.TryFindResource("A592") == null ? "进料管道与料桶匹配出错" : Application.Current.FindResource("A592").ToString();
                        MessageBox.Show(txtAssert);
                        return;
                    }

                    // On a shared pipeline the opening goes through BucketJudgment with the bucket
                    // channel string from the row.
                    if (ScaleProperty.SharedPipeline)
                    {
                        // Only this branch reads the BucketChannel column from the row.
                        BucketChannelModel bucketChannel = new BucketChannelModel() { AreaNo = AreaNo, PlcBucketNo = BucketNo, ChannelNo = ValveFlag, BucketChannel = Buckets.Rows[0]["BucketChannel"].ToString() };
                        BucketJudgment(bucketChannel);
                    }
                    else
                    {
                        //打开列表中的进料阀
                        ChannelValve(ValveFlag, true, AreaNo, BucketNo);
                    }
                }

                // The logged state is the one before the click; true means a close was requested.
                base.GenerateOperatingLog(false, current, ValveFlag, false);
            }
            catch (Exception ex)
            {
                // Exceptions from any step are shown in a message box and logged as hardware
                // errors.
                MessageBox.Show(ex.Message);
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Hardware);
            }
        }
        // <summary>
        /// 其他阀切换
        /// </summary>
        /// <param name="ValveFlag">阀门标识</param>
        private void OtherValve_Click(int ValveFlag)
        {
            try
            {
                List<Item> opcItemBuff = new List<Item>();
                bool currentValue = false;
                // 开关阀门
                switch (ValveFlag)
                {
                    // Each case inverts the bound flag to get the value to write, e.g. ValveToA_L
                    // true gives false; an unknown ValveFlag leaves false.
                    case (int)OtherValveType.Blowdown_Valve:
                        currentValue = !this.OtherValveNotify.BlowdownValve;
                        break;
                    case (int)OtherValveType.RelayTank_BlowdownValve:
                        currentValue = !this.OtherValveNotify.RelayTankBlowdownValve;
                        break;
                    case (int)OtherValveType.AirBlowing_Valve:
                        currentValue = !this.OtherValveNotify.AirBlowingValveForLiquid;
                        break;
                    case (int)OtherValveType.OtherValveA_L:
                        currentValue = !this.OtherValveNotify.ValveToA_L;
                        break;
                    case (int)OtherValveType.OtherValveB_L:
                        currentValue = !this.OtherValveNotify.ValveToB_L;
                        break;
                    default:
                        break;
                }
                // The first OPC item whose client handle equals ValveFlag is copied with the new
                // value, and the search ends there.
                foreach (Item item in OpcGroup.Items)
                {
                    if (item.ClientHandle == ValveFlag)
                    {
                        opcItemBuff.Add(new Item()
                        {
                            NodeId = item.NodeId,
                            ClientHandle = item.ClientHandle,
                            Value = currentValue
                        });
                        break;
                    }
                }
                // With no matching item the write is skipped, but the log below still runs;
                // request handle 0 is passed.
                if (opcItemBuff.Count > 0)
                    //异步写入
                    OpcGroup.AsyncWrite(opcItemBuff.ToArray(), 0);
                // This handler logs the value being written, not the previous one.
                base.GenerateOperatingLog(false, currentValue, ValveFlag, false);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Hardware);
            }
        }
        #endregion
        /// <summary>
        /// Write completions are not handled in this control, since the override is empty.
        /// </summary>
        protected override void OpcGroup_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
        }
    }
}
