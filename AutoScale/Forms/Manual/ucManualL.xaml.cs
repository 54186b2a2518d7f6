/*
 * Manual-mode control for a scale that shows its intake valves, auxiliary valves and the scale
 * reading, built on ucBaseManual. The constructor binds the display groups to the notify objects
 * the base class holds, then picks the background from the number of machine lines.
 * ValveChanel_Click reads an intake valve's state by reflection and either closes it, or opens it
 * only when no other flag is set and the channel maps to exactly one bucket. On a shared pipeline,
 * openings go through BucketJudgment. OtherValve_Click inverts one auxiliary valve flag and writes
 * the result asynchronously to the matching OPC UA item, and both handlers log through the base
 * class.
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
    public partial class ucManualL : ucBaseManual
    {
        public ucManualL(Dictionary<string, string> sysConfig, ScaleAttribute ScaleProperty, IOpcuaConfig OpcuaConfig, ScaleChannel ScaleChannelController) : base(sysConfig, ScaleProperty, OpcuaConfig, ScaleChannelController)
        {
            // InitializeComponent runs outside the try, so a XAML load failure reaches the caller;
            // only the binding and background setup below is caught.
            InitializeComponent();
            try
            {
                // Both intake valve grids share one ValveNotify instance, so a change to a valve
                // flag shows in both; the auxiliary grids likewise share OtherValveNotify.
                this.gdIntakeValve1.DataContext = this.ValveNotify;
                this.gdIntakeValve2.DataContext = this.ValveNotify;
                this.gOtherValve.DataContext = this.OtherValveNotify;                
                this.gValveToB_L.DataContext = this.OtherValveNotify;
                this.gValveToA_L.DataContext = this.OtherValveNotify;
                this.ScaleValue.DataContext = this.ScaleProperty;
                // With more than one machine line the L4 background is used and the A and B line
                // valve grids are made visible; otherwise the L2 background is used and the grids
                // keep the visibility set in XAML.
                if (MachineAttribute.Lines.Count() > 1)
                {
                    BGImag.SetResourceReference(Image.SourceProperty, "AWS_ManualInterface_L4");
                    this.gValveToB_L.Visibility = Visibility.Visible;
                    this.gValveToA_L.Visibility = Visibility.Visible;
                }
                else
                    BGImag.SetResourceReference(Image.SourceProperty, "AWS_ManualInterface_L2");
            }
            catch (Exception ex)
            {
                // The error is logged and not rethrown, so the control is still created, possibly
                // with some bindings missing.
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
            // The property name is built with two-digit padding, e.g. ValveFlag 3 looks up
            // Valve_03 and ValveFlag 12 looks up Valve_12.
            try
            {
                // 获取 阀值对象
                Type ValveNotifyType = this.ValveNotify.GetType();
                // 获取反射 属性
                System.Reflection.PropertyInfo[] PropertyInfos = ValveNotifyType.GetProperties();
                // 获取与通道对应的 进料阀 device.item 对象
                System.Reflection.PropertyInfo opcItem = PropertyInfos.FirstOrDefault(x => x.Name == string.Format("Valve_{0:00}", ValveFlag));
                //判断通道 进料阀是否已经打开
                // The state before the click is kept so the log records what the operator changed
                // from. The Valve_NN property must exist and be bool, or the cast throws.
                bool current = (bool)opcItem.GetValue(this.ValveNotify, null);
                // A set flag makes this click a close; a cleared flag makes it an open attempt.
                if (current)
                {
                    if (ScaleProperty.SharedPipeline)
                    {
                        // On a shared pipeline the bucket-channel pairing is cleared before the
                        // close, and zeros are passed for area and bucket.
                        OnClearBucketChannel();
                    }
                    //关闭列表中的进料阀门
                    ChannelValve(ValveFlag, false, 0, 0);
                }
                else
                {
                    //根据 点击的ValveFlag  从 机械配置表中获取与 进料阀对应的 料桶ID
                    int openValveCount = PropertyInfos.Where(v => (bool)v.GetValue(ValveNotify, null)).Count();
                    // The count covers every public property of ValveNotify, each cast to bool.
                    // The clicked valve is false on this branch, so any other true property blocks
                    // the open.
                    if (openValveCount >= 1)
                    {
                        // The text comes from resource A591 when present, else from the built-in
                        // literal; returning here skips the operating log.
                        string txtAssert = Application.Current.TryFindResource("A591") == null ? "请先关闭其他打开的进料阀" : Application.Current.FindResource("A591").ToString();
                        MessageBox.Show(txtAssert);
                        return;
                    }
                    //没有 完全关闭 进料阀，需提示：请先关闭其他打开的进料阀。
                    short AreaNo = 0;
                    short BucketNo = 0;

                    // The lookup takes the machine ID, the scale type as an int and the channel
                    // number. Exactly one row is required, so both a missing mapping and an
                    // ambiguous one are rejected.
                    var Buckets = materialAndBucket.GetBucketNoForManualMode(MachineID, Convert.ToInt32(ScaleProperty.ScaleType), ValveFlag);
                    if (Buckets.Rows.Count != 1)
                    {
                        string txtAssert = Application.Current.TryFindResource("A592") == null ? "进料管道与料桶匹配出错" : Application.Current.FindResource("A592").ToString();
                        MessageBox.Show(txtAssert);
                        return;
                    }
                    else
                    {
                        // short.Parse throws on an empty or non-numeric cell, and the catch turns
                        // that into a message box.
                        AreaNo = short.Parse(Buckets.Rows[0]["AreaNo"].ToString());
                        BucketNo = short.Parse(Buckets.Rows[0]["PlcBucketNo"].ToString());
                    }

                    // Area 0 is accepted but bucket numbers start at 1; e.g. AreaNo 0 with
                    // PlcBucketNo 5 passes, while PlcBucketNo 0 is rejected with the A592 text.
                    if (AreaNo < 0 || BucketNo < 1)
                    {
                        string txtAssert = Application.Current.TryFindResource("A592") == null ? "进料管道与料桶匹配出错" : Application.Current.FindResource("A592").ToString();
                        MessageBox.Show(txtAssert);
                        return;
                    }

                    // A shared pipeline passes the pairing to BucketJudgment and does not open the
                    // valve directly here.
                    if (ScaleProperty.SharedPipeline)
                    {
                        // The BucketChannel column is read only on this path, so the direct-open
                        // path does not depend on it.
                        BucketChannelModel bucketChannel = new BucketChannelModel() { AreaNo = AreaNo, PlcBucketNo = BucketNo, ChannelNo = ValveFlag, BucketChannel = Buckets.Rows[0]["BucketChannel"].ToString() };
                        BucketJudgment(bucketChannel);
                    }
                    else
                    {
                        //打开列表中的进料阀
                        ChannelValve(ValveFlag, true, AreaNo, BucketNo);
                    }

                }
                // current holds the state before the click, so true records a close and false an
                // open request. The early returns above never reach this line.
                base.GenerateOperatingLog(false, current, ValveFlag, false);
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing Valve_NN property or a bad bucket cell, is shown
                // to the operator and logged as a hardware error.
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
                    // Each case takes the inverse of the displayed flag as the value to write,
                    // e.g. a blowdown flag of false gives true; an unlisted ValveFlag leaves
                    // currentValue false.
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
                // ValveFlag is matched against the OPC item client handle. Only the first matching
                // item is copied into a new Item carrying the target value, and then the loop
                // stops.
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
                // If no item matches, nothing is written but the log entry below is still made;
                // the write uses request handle 0.
                if (opcItemBuff.Count > 0)
                    //异步写入
                    OpcGroup.AsyncWrite(opcItemBuff.ToArray(), 0);
                // Unlike the intake handler, this logs the new target value rather than the state
                // before the click.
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
        /// The override has an empty body, so asynchronous write results are not inspected in this
        /// control.
        /// </summary>
        protected override void OpcGroup_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
        }
    }
}
