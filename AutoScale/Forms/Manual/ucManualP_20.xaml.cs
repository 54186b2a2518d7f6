/*
 * WPF code-behind for a manual-operation control built on ucBaseManual. It binds valve grids and
 * one scale readout to the base class's notifier objects and selects a background image by how
 * many machine lines exist. An intake-valve handler uses reflection on ValveNotify to find the
 * clicked valve's state. It closes the valve if open; otherwise it opens it only when all intake
 * valves are shut and one valid bucket row is found, then calls BucketJudgment or ChannelValve. An
 * auxiliary-valve handler inverts one notifier flag and sends it with OpcGroup.AsyncWrite. Each
 * handler writes an operating log entry and reports exceptions in a message box and the error log.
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
    /// ucManualP_20.xaml 的交互逻辑
    /// </summary>
    public partial class ucManualP_20 : ucBaseManual
    {
        /// <summary>
        /// Elements are created by InitializeComponent before their DataContext is set. Exceptions
        /// in the setup are logged without any message to the user.
        /// </summary>
        public ucManualP_20(Dictionary<string, string> sysConfig, ScaleAttribute ScaleProperty, IOpcuaConfig OpcuaConfig, ScaleChannel ScaleChannelController) : base(sysConfig, ScaleProperty, OpcuaConfig, ScaleChannelController)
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

                // More than one line selects the other background and shows the A and B
                // buffer-valve grids; otherwise those grids stay as the XAML defines them.
                if (MachineAttribute.Lines.Count() > 1)
                {

                    BGImag.SetResourceReference(Image.SourceProperty, "AWS_ManualInterface_P3_20");
                    gValveToB_P.Visibility = Visibility.Visible;
                    gValveToA_P.Visibility = Visibility.Visible;
                }
                else
                {
                    BGImag.SetResourceReference(Image.SourceProperty, "AWS_ManualInterface_P2_20");
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// Opens or closes intake valve ValveFlag depending on its current notifier value. Early
        /// returns after a refusal skip the operating log.
        /// </summary>
        private void ValveChanel_Click(int ValveFlag)//Valve_01
        {
            try
            {
                Type type = this.ValveNotify.GetType();
                var nProps = type.GetProperties();
                // The property name is built from a two-digit number: ValveFlag 7 gives Valve_07.
                // If no property has that name, nProp is null and the next line throws into the
                // catch.
                var nProp = nProps.FirstOrDefault(x => x.Name == $"Valve_{ValveFlag.ToString("00")}");
                bool oldValue = (bool)nProp.GetValue(this.ValveNotify, null);//旧值
                if (oldValue)//操作阀关闭
                {
                    // When the scale uses a shared pipeline, OnClearBucketChannel runs first, then
                    // ChannelValve closes the valve with area and bucket 0.
                    if (this.ScaleProperty.SharedPipeline)
                    {
                        OnClearBucketChannel();
                    }
                    ChannelValve(ValveFlag, false, 0, 0);
                }
                else
                {
                    // All public properties of ValveNotify are read as bool and counted. Since the
                    // clicked valve is shut in this branch, a count of 1 or more means another
                    // valve is open.
                    int OpenValveCount = nProps.Where(v => (bool)v.GetValue(this.ValveNotify, null)).Count();
                    if (OpenValveCount >= 1)
                    {
                        string tips = Application.Current.TryFindResource("A591") == null ? "请先关闭其他打开的进料阀" : Application.Current.FindResource("A591").ToString();
                        MessageBox.Show(tips);
                        return;
                    }
                    short AreaNo = 0, PlcBucketNo = 0;
                    bool SharedPipeline = false;
                    // Exactly one row is required; an empty result or several matches show A592
                    // and abort.
                    var dt = materialAndBucket.GetBucketNoForManualMode(MachineID, (int)this.ScaleProperty.ScaleType, ValveFlag);
                    if (dt.Rows.Count != 1)
                    {
                        string tips = Application.Current.TryFindResource("A592") == null ? "进料管道与料桶匹配出错" : Application.Current.FindResource("A592").ToString();
                        MessageBox.Show(tips);
                        return;
                    }

                    // Parsing failures from unexpected column text throw and are caught below.
                    AreaNo = short.Parse(dt.Rows[0]["AreaNo"].ToString());
                    PlcBucketNo = short.Parse(dt.Rows[0]["PlcBucketNo"].ToString());
                    SharedPipeline = bool.Parse(dt.Rows[0]["SharedPipeline"].ToString());

                    // Valid numbers are AreaNo 0 or higher and PlcBucketNo 1 or higher; for
                    // example, area 3 with bucket 0 is refused.
                    if (AreaNo < 0 || PlcBucketNo < 1)
                    {
                        string tips = Application.Current.TryFindResource("A592") == null ? "进料管道与料桶匹配出错" : Application.Current.FindResource("A592").ToString();
                        MessageBox.Show(tips);
                        return;
                    }

                    // The shared-pipeline path runs only when both the scale and this bucket's row
                    // have the flag set; the row's BucketChannel text is passed along with the
                    // area, bucket and channel number.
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
                // Records oldValue, the valve state before this click.
                GenerateOperatingLog(true, oldValue, ValveFlag, false);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }
        /// <summary>
        /// Toggles an auxiliary device by writing the inverted flag to the OPC item with a matching
        /// client handle.
        /// </summary>
        private void OtherValve_Click(int ValveFlag)//OtherValve_01
        {
            try
            {
                List<Item> items = new List<Item>();
                bool val = false;
                // Handles not listed here leave val at false.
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
                // The loop stops at the first matching item. With no match, items stays empty,
                // nothing is written, and the log entry is still made.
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
                // Logs val, the value just written.
                GenerateOperatingLog(true, val, ValveFlag, false);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.ERROR);
            }
        }

        /// <summary>
        /// Write completions are handled by this empty override, so they cause no action here.
        /// </summary>
        protected override void OpcGroup_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
        }
    }
}
