/*
 * Backs a manual-control panel that turns intake valves and auxiliary valves on or off through the
 * inherited OPC UA group and notify objects. The constructor binds the valve grids to ValveNotify
 * and OtherValveNotify and picks a background from the production line count. An intake click
 * reads the valve's current flag by reflection. Opening requires that no flag is set and that
 * exactly one valid bucket row exists, then goes to BucketJudgment or ChannelValve; closing calls
 * ChannelValve with false, clearing the bucket channel first on shared-pipeline scales. An
 * auxiliary click inverts one flag and writes it asynchronously to the matching OPC item. Both
 * handlers then call GenerateOperatingLog.
 */
using Opc.Ua.Reference.Client;
using Opc.Ua.Reference.Client.Device;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace AutoScale.Forms.Manual
{
    /// <summary>
    ///ucManualP.xaml 的交互逻辑
    /// </summary>
    public partial class ucManualP : ucBaseManual
    {
        /// <summary>
        /// ucManualP
        /// </summary>
        /// <param name="sysConfig">配置信息</param>
        /// <param name="ScaleProperty">属性信息</param>
        /// <param name="OpcuaConfig">通讯设备</param>
        public ucManualP(Dictionary<string, string> sysConfig,
            ControllerLib.Business.Scales.ScaleAttribute ScaleProperty,
            IOpcuaConfig OpcuaConfig,
            ControllerLib.Business.Scales.ScaleChannel ScaleChannelController)
            : base(sysConfig, ScaleProperty, OpcuaConfig, ScaleChannelController)
        {
            // InitializeComponent must run first, because the named elements used below are
            // created by it and are null until then.
            InitializeComponent();
            //界面赋值
            try
            {
                // Both intake grids share one ValveNotify instance, so their bindings show the
                // same valve state.
                gdIntakeValve1.DataContext = ValveNotify;
                gdIntakeValve2.DataContext = ValveNotify;
                gOtherValve.DataContext = OtherValveNotify;
                gValveToB_P.DataContext = OtherValveNotify;
                gValveToA_P.DataContext = OtherValveNotify;
                ScaleValue.DataContext = this.ScaleProperty;
                // With more than one production line, the P3 background is used and the A/B
                // transfer valve grids are made visible. Otherwise P2 is used and those grids keep
                // the visibility set in XAML.
                if (ControllerLib.Business.Component.MachineAttribute.Lines.Count() > 1)
                {
                    BGImag.SetResourceReference(Image.SourceProperty, "AWS_ManualInterface_P3");
                    gValveToB_P.Visibility = Visibility.Visible;
                    gValveToA_P.Visibility = Visibility.Visible;
                }
                else
                {
                    BGImag.SetResourceReference(Image.SourceProperty, "AWS_ManualInterface_P2");
                }

            }
            catch (Exception ex)
            {
                // A setup failure is only logged, so the control still constructs, possibly with
                // some bindings unset.
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        #region 阀门事件
        /// <summary>
        /// 进料阀门
        /// </summary>
        /// <param name="ValveFlag"></param>
        private void ValveChanel_Click(int ValveFlag)
        {
            try
            {
                //数据改变
                Type type = ValveNotify.GetType();
                System.Reflection.PropertyInfo[] properties = type.GetProperties();
                // The property name is "Valve_" plus the flag padded to two digits: flag 3 gives
                // "Valve_03" and flag 12 gives "Valve_12". If no property has that name,
                // FirstOrDefault yields null, GetValue throws, and the catch block handles it.
                System.Reflection.PropertyInfo propertyInfo = properties.FirstOrDefault(x => x.Name == string.Format("Valve_{0:00}", ValveFlag));
                bool current = (bool)propertyInfo.GetValue(ValveNotify, null);

                // A false flag means the valve is closed, so this click opens it.
                if (!current)
                {
                    #region 进料 PLC操作
                    // Counts every public property of ValveNotify whose value is true. Any count
                    // of 1 or more blocks the open, so only one intake valve can be opened from
                    // here at a time.
                    int OpenValve = properties.Where(v => (bool)v.GetValue(ValveNotify, null) == true).Count();
                    if (OpenValve >= 1)
                    {
                        string message = (System.Windows.Application.Current.TryFindResource("A591") == null ? "请先关闭其他打开的进料阀" : System.Windows.Application.Current.FindResource("A591").ToString());
                        MessageBox.Show(message);
                        // The early returns in this branch skip the operating log.
                        return;
                    }
                    short AreaNo = 0, BucketNo = 0;
                    bool SharedPipeline = false;
                    // The bucket row is looked up by machine, scale type (as an int) and the
                    // clicked valve number.
                    System.Data.DataTable dt = materialAndBucket.GetBucketNoForManualMode(MachineID, (int)ScaleProperty.ScaleType, ValveFlag);

                    // Both an empty result and an ambiguous one with several rows are rejected.
                    if (dt.Rows.Count != 1)
                    {
                        string message = (System.Windows.Application.Current.TryFindResource("A592") == null ? "进料管道与料桶匹配出错" : System.Windows.Application.Current.FindResource("A592").ToString());
                        MessageBox.Show(message);
                        return;
                    }
                    // Column values are parsed from their string form. A malformed value throws
                    // and ends in the catch block.
                    AreaNo = (short.Parse(dt.Rows[0]["AreaNo"].ToString()));
                    BucketNo = (short.Parse(dt.Rows[0]["PlcBucketNo"].ToString()));
                    SharedPipeline = bool.Parse(dt.Rows[0]["SharedPipeline"].ToString());

                    // Area 0 is accepted, but the bucket number must be at least 1. For example,
                    // area 0 with bucket 0 is rejected.
                    if (AreaNo < 0 || BucketNo < 1)
                    {
                        string message = (System.Windows.Application.Current.TryFindResource("A592") == null ? "进料管道与料桶匹配出错" : System.Windows.Application.Current.FindResource("A592").ToString());
                        MessageBox.Show(message);
                        return;
                    }

                    if (ScaleProperty.SharedPipeline && SharedPipeline)
                    {
                        // The model carries the area, PLC bucket, valve number and the row's
                        // BucketChannel text into BucketJudgment.
                        ControllerModel.BucketChannelModel bucketChannel = new ControllerModel.BucketChannelModel();
                        bucketChannel.AreaNo = AreaNo;
                        bucketChannel.PlcBucketNo = BucketNo;
                        bucketChannel.ChannelNo = ValveFlag;
                        bucketChannel.BucketChannel = dt.Rows[0]["BucketChannel"].ToString();
                        BucketJudgment(bucketChannel);
                    }
                    else
                    {
                        ChannelValve(ValveFlag, true, AreaNo, BucketNo);
                    }
                    #endregion
                }
                else
                {
                    // On close, a shared-pipeline scale clears its bucket channel before the valve
                    // is shut.
                    if (ScaleProperty.SharedPipeline)
                    {
                        OnClearBucketChannel();
                    }
                    // Area and bucket are passed as 0 because they are only needed when opening.
                    ChannelValve(ValveFlag, false, 0, 0);
                }

                //生成操作日志
                GenerateOperatingLog(true, current, ValveFlag);
            }
            catch (Exception ex)
            {
                // The user sees the exception text, and the full exception is written to the error
                // log.
                MessageBox.Show(ex.Message);
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 其他阀门修改
        /// </summary>
        /// <param name="ValveFlag"></param>
        private void OtherValve_Click(int ValveFlag)
        {
            try
            {
                List<Opc.Ua.Reference.Client.Device.Item> lstValue = new List<Opc.Ua.Reference.Client.Device.Item>();
                bool changeValue = false;
                // A flag not listed here leaves changeValue false, so a matching item would be
                // written false.
                switch (ValveFlag)
                {
                    case 113:
                        changeValue = !OtherValveNotify.AirMachine;
                        break;
                    case 114:
                        changeValue = !OtherValveNotify.BlowdownValve;
                        break;
                    case 115:
                        changeValue = !OtherValveNotify.RelayTankBlowdownValve;
                        break;

                    case 119:
                        changeValue = !OtherValveNotify.ValveToA_P;
                        break;

                    case 121:
                        changeValue = !OtherValveNotify.ValveToB_P;
                        break;
                }

                // Only the first item whose ClientHandle equals the flag is used. The loop breaks
                // after it.
                foreach (Opc.Ua.Reference.Client.Device.Item item in OpcGroup.Items)
                {

                    if (item.ClientHandle == ValveFlag)
                    {
                        // The new item copies the NodeId and handle and carries only the inverted
                        // value.
                        lstValue.Add(new Opc.Ua.Reference.Client.Device.Item()
                        {
                            NodeId = item.NodeId,
                            ClientHandle = item.ClientHandle,
                            Value = changeValue
                        });

                        break;

                    }
                }

                // If no item matches, nothing is written, but the operating log is still
                // generated.
                if (lstValue.Count > 0)
                {
                    // The write is asynchronous. The completion override below is empty, so this
                    // control does not react to the write result.
                    OpcGroup.AsyncWrite(lstValue.ToArray(), 0);
                }

                //生成操作日志
                GenerateOperatingLog(true, changeValue, ValveFlag);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// PLC回复朝入料阀门
        /// </summary>
        /// <param name="ItemValues"></param>
        /// <param name="requestHandle"></param>
        protected override void OpcGroup_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {

        }
        #endregion 阀门事件
    }
}
