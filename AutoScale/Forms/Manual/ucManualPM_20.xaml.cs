/*
 * Code-behind for a WPF manual-operation control. It binds the intake-valve grids, the other-valve
 * grids and two scale readouts to notifier objects held by ucBaseManual, then picks a background
 * image from the number of machine lines. ValveChanel_Click reads the clicked intake valve's state
 * by reflection. It closes an open valve; a closed one opens only when no other is open and
 * exactly one valid bucket row is found through materialAndBucket, going either to BucketJudgment
 * for shared pipelines or to ChannelValve. OtherValve_Click flips one OPC item through
 * OpcGroup.AsyncWrite. Both handlers log through GenerateOperatingLog and report exceptions in a
 * message box and the error log.
 */
using AutoScale.Components;
using AutoScale.Components.Trans;
using Common;
using CommonControl;
using ControllerDAL.Device;
using ControllerLib.Business;
using ControllerLib.Business.Component;
using ControllerLib.Business.Scales;
using Opc.Ua.Reference.Client;
using Opc.Ua.Reference.Client.Base;
using Opc.Ua.Reference.Client.Device;
using Opc.Ua.Reference.Client.Log;
using Opc.Ua.Reference.Client.Peripheral.Device;
using Opc.Ua.Reference.Client.PLC;
using SystemSettings.CmpScrollbox;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Effects;
using ControllerModel;
using ScreenMonitor;

namespace AutoScale.Forms.Manual
{
    /// <summary>
    /// ucManualPM_20.xaml 的交互逻辑
    /// </summary>
    public partial class ucManualPM_20 : ucBaseManual
    {
        /// <summary>
        /// InitializeComponent runs before the try so the XAML-named elements exist when their
        /// DataContext is set. A later failure is only written to the error log and leaves whatever
        /// was already set in place.
        /// </summary>
        public ucManualPM_20(Dictionary<string, string> sysConfig, ScaleAttribute ScaleProperty, IOpcuaConfig OpcuaConfig, ScaleChannel ScaleChannelController) : base(sysConfig, ScaleProperty, OpcuaConfig, ScaleChannelController)
        {
            InitializeComponent();
            try
            {
                gdIntakeValve1.DataContext = this.ValveNotify;
                gdIntakeValve2.DataContext = this.ValveNotify;
                gOtherValve.DataContext = this.OtherValveNotify;
                gValveToB_P.DataContext = this.OtherValveNotify;
                gValveToA_P.DataContext = this.OtherValveNotify;
                ScaleValue.DataContext = this.ScaleProperty;
                middleScaleValue.DataContext = this.ScaleProperty;
                // With more than one line, a different background is used and both buffer-valve
                // grids are made visible; with one line they keep the visibility the XAML gives
                // them.
                if (MachineAttribute.Lines.Count() > 1)
                {
                    BGImag.SetResourceReference(Image.SourceProperty, "AWS_ManualInterface_P5_20");
                    gValveToB_P.Visibility = Visibility.Visible;
                    gValveToA_P.Visibility = Visibility.Visible;
                }
                else
                {
                    BGImag.SetResourceReference(Image.SourceProperty, "AWS_ManualInterface_P1_20");
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// Toggles intake valve ValveFlag. A refused open returns early, so only successful closes
        /// and opens reach the operating log.
        /// </summary>
        private void ValveChanel_Click(int ValveFlag)//Valve_01
        {
            try
            {
                Type type = this.ValveNotify.GetType();
                var nProps = type.GetProperties();
                // ValveFlag is padded to two digits, so 3 looks up Valve_03 and 12 looks up
                // Valve_12. With no matching property nProp is null, GetValue throws, and the
                // catch shows the error.
                var nProp = nProps.FirstOrDefault(x => x.Name == $"Valve_{ValveFlag.ToString("00")}");
                bool oldValue = (bool)nProp.GetValue(this.ValveNotify, null);//旧值
                if (oldValue)//操作阀关闭
                {
                    // On close, the shared-pipeline channel is cleared before the close command is
                    // sent, and area and bucket are passed as 0.
                    if (this.ScaleProperty.SharedPipeline)
                    {
                        OnClearBucketChannel();
                    }
                    ChannelValve(ValveFlag, false, 0, 0);
                }
                else
                {
                    // Every public property of ValveNotify is read as bool. The clicked valve is
                    // closed in this branch, so any true value is another valve and the open is
                    // refused with message A591.
                    int OpenValveCount = nProps.Where(v => (bool)v.GetValue(this.ValveNotify, null)).Count();
                    if (OpenValveCount >= 1)
                    {
                        string tips = Application.Current.TryFindResource("A591") == null ? "请先关闭其他打开的进料阀" : Application.Current.FindResource("A591").ToString();
                        MessageBox.Show(tips);
                        return;
                    }
                    short AreaNo = 0, PlcBucketNo = 0;
                    bool SharedPipeline = false;
                    // The lookup must return exactly one row; zero rows and several rows both show
                    // A592 and stop.
                    var dt = materialAndBucket.GetBucketNoForManualMode(MachineID, (int)this.ScaleProperty.ScaleType, ValveFlag);
                    if (dt.Rows.Count != 1)
                    {
                        string tips = Application.Current.TryFindResource("A592") == null ? "进料管道与料桶匹配出错" : Application.Current.FindResource("A592").ToString();
                        MessageBox.Show(tips);
                        return;
                    }

                    // Column text is parsed directly; text that is not a number, or not True/False
                    // for the flag, throws and ends in the catch.
                    AreaNo = short.Parse(dt.Rows[0]["AreaNo"].ToString());
                    PlcBucketNo = short.Parse(dt.Rows[0]["PlcBucketNo"].ToString());
                    SharedPipeline = bool.Parse(dt.Rows[0]["SharedPipeline"].ToString());

                    // Example: AreaNo 0 with PlcBucketNo 1 passes, while AreaNo -1 or PlcBucketNo
                    // 0 is refused with A592.
                    if (AreaNo < 0 || PlcBucketNo < 1)
                    {
                        string tips = Application.Current.TryFindResource("A592") == null ? "进料管道与料桶匹配出错" : Application.Current.FindResource("A592").ToString();
                        MessageBox.Show(tips);
                        return;
                    }
                    // As in ucManualP_20, the shared-pipeline path runs only when the scale and
                    // this bucket's row both have the flag set.
                    if (this.ScaleProperty.SharedPipeline && SharedPipeline)//公用管道时使用
                    {
                        BucketChannelModel bucketChannel = new BucketChannelModel();
                        bucketChannel.AreaNo = AreaNo;
                        bucketChannel.PlcBucketNo = PlcBucketNo;
                        bucketChannel.ChannelNo = ValveFlag;
                        bucketChannel.BucketChannel = dt.Rows[0]["BucketChannel"].ToString();

                        BucketJudgment(bucketChannel);
                    }
                    else
                    {
                        ChannelValve(ValveFlag, true, AreaNo, PlcBucketNo);
                    }
                }
                // Logs oldValue, the state before the click, rather than the new state.
                GenerateOperatingLog(true, oldValue, ValveFlag, false);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }
        /// <summary>
        /// Writes the negation of the selected notifier flag to the OPC item whose ClientHandle
        /// equals ValveFlag.
        /// </summary>
        private void OtherValve_Click(int ValveFlag)//OtherValve_01
        {
            try
            {
                List<Item> items = new List<Item>();
                bool val = false;
                // Any handle other than 113, 114, 115, 119 or 121 leaves val false, so false is
                // written.
                switch (ValveFlag)
                {
                    case 113://空压机
                        val = !OtherValveNotify.AirMachine;
                        break;
                    case 114:
                        val = !OtherValveNotify.BlowdownValve;//排料阀
                        break;
                    case 115:
                        val = !OtherValveNotify.RelayTankBlowdownValve;//称体称斗排料阀
                        break;
                    case 119:
                        val = !OtherValveNotify.ValveToA_P;//进料阀到缓冲罐A
                        break;
                    case 121:
                        val = !OtherValveNotify.ValveToB_P;
                        break;
                }
                // Only the first item with a matching handle is copied, keeping its NodeId and
                // handle with the new value. If none matches, nothing is written but the click is
                // still logged.
                foreach (Item item in this.OpcGroup.Items)
                {
                    if (item.ClientHandle == ValveFlag)
                    {
                        items.Add(new Item()
                        {
                            NodeId = item.NodeId,
                            ClientHandle = item.ClientHandle,
                            Value = val
                        });
                        break;
                    }
                }
                if (items.Count > 0)
                {
                    OpcGroup.AsyncWrite(items.ToArray(), 0);
                }
                // Here the logged value is val, the new state.
                GenerateOperatingLog(true, val, ValveFlag, false);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// The override's body is empty, so completion of the asynchronous writes triggers no
        /// action in this control.
        /// </summary>
        protected override void OpcGroup_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
        }
    }
}
