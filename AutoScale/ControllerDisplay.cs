/*
 * Hosts the main production screen as a templated WPF control that ties the configured machine
 * controller to its on-screen panels. The constructor reads configuration into MachineAttribute,
 * picks one of four machine classes and subscribes to its events. When the template is applied,
 * the named parts are fetched, bound to the machine's models and resized for the configured
 * scales, rubber mode and mixer count. The template step relies on CustomMachine and opcServices
 * from construction, and it also starts the background check thread. Button handlers turn operator
 * clicks into machine calls plus operation logs, and they publish work-order snapshots into
 * GlobalParams.dicGlobalEvent for other modules. Action runs commands from outside callers on the
 * UI thread.
 */
using AutoScale.CommonClass;
using AutoScale.Controller;
using AutoScale.Forms.Manual;
using AutoScale.Forms.UcControl;
using AutoScale.SystemConfig;
using CommonControl;
using ComponentParts;
using Common;
using ControllerModel;
using FrmTemp;
using MenuRole;
using ModbusTCP.DTC;
using Opc.Ua.Reference.Client;
using Opc.Ua.Reference.Client.Device;
using RedisService;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using ControllerLib.Business.Component;
using ControllerLib.Business.Scales;
using LogType = Common.Log.LogType;

namespace AutoScale
{
    // Each TemplatePart attribute names an element that OnApplyTemplate fetches with
    // GetTemplateChild and an "as" cast. A part that is absent or of a different type becomes null
    // rather than throwing. Many steps in the binding code test for null, but some index into part
    // collections directly, so the default style must match these names and types.
    [TemplatePart(Name = "PART_Body", Type = typeof(Grid))]
    [TemplatePart(Name = "PATH_GridTanksBody", Type = typeof(Grid))]
    [TemplatePart(Name = "PATH_GridWoBatchsBody", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_Run", Type = typeof(ccSRun))]
    [TemplatePart(Name = "PART_MixerRun", Type = typeof(ccSRun))]
    [TemplatePart(Name = "PART_MixerRun1", Type = typeof(ccSRun))]
    [TemplatePart(Name = "PART_MixerRun2", Type = typeof(ccSRun))]
    [TemplatePart(Name = "PATH_Fun", Type = typeof(ccFuncButton))]
    [TemplatePart(Name = "PART_ErrorButton", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_MainSystem", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_RubberSystem", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_MixerSystem", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_MixerSystem1", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_MixerSystem2", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_AreaSystem", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_MainScale", Type = typeof(ccPLScale))]
    [TemplatePart(Name = "PART_AssistantScale", Type = typeof(ccPLScale))]
    [TemplatePart(Name = "PART_LiquidScale", Type = typeof(ccPLScale))]
    [TemplatePart(Name = "PART_Alarmlist", Type = typeof(DataGrid))]
    [TemplatePart(Name = "PART_SystemButton", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_CurrentWorker", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_HostMixer", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_SystemButtonColumn", Type = typeof(ColumnDefinition))]
    [TemplatePart(Name = "PART_RubberRealTime", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_WorkOrderlist", Type = typeof(DataGrid))]
    [TemplatePart(Name = "PART_ScaleList", Type = typeof(DataGrid))]
    [TemplatePart(Name = "PART_Rubberlist", Type = typeof(DataGrid))]
    [TemplatePart(Name = "PART_BucketStock", Type = typeof(DataGrid))]
    [TemplatePart(Name = "PART_Processlist", Type = typeof(DataGrid))]
    [TemplatePart(Name = "PART_Processlist1", Type = typeof(DataGrid))]
    [TemplatePart(Name = "PART_Processlist2", Type = typeof(DataGrid))]
    [TemplatePart(Name = "PART_RubberCurrentMaterial", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_IBReset", Type = typeof(ccImageButton))]
    [TemplatePart(Name = "PART_IBAM", Type = typeof(ccImageButton))]
    [TemplatePart(Name = "PART_IBChaDan", Type = typeof(ccImageButton))]
    [TemplatePart(Name = "PART_IBZhongZhi", Type = typeof(ccImageButton))]
    [TemplatePart(Name = "PART_MixerReset", Type = typeof(ccImageButton))]
    [TemplatePart(Name = "PART_MixerReset1", Type = typeof(ccImageButton))]
    [TemplatePart(Name = "PART_MixerReset2", Type = typeof(ccImageButton))]
    [TemplatePart(Name = "PART_CurrentWorkerTitle", Type = typeof(ccCurrentWorkOrder))]
    [TemplatePart(Name = "PART_MainCurrentWorker", Type = typeof(ccCurrentWorkOrder))]
    [TemplatePart(Name = "PART_RubberCurrentWorker", Type = typeof(ccCurrentWorkOrder))]
    [TemplatePart(Name = "PART_MixerCurrentWorker", Type = typeof(ccCurrentWorkOrder))]
    [TemplatePart(Name = "PART_MixerCurrentWorker1", Type = typeof(ccCurrentWorkOrder))]
    [TemplatePart(Name = "PART_MixerCurrentWorker2", Type = typeof(ccCurrentWorkOrder))]
    [TemplatePart(Name = "PART_MixerRealTime", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_MixerValveState", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_MixerRealTime1", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_MixerValveState1", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_MixerRealTime2", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_MixerValveState2", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_Alarm", Type = typeof(ccAlarmMsg))]
    [TemplatePart(Name = "PART_UserName", Type = typeof(System.Windows.Documents.Run))]
    [TemplatePart(Name = "tabiCurves1", Type = typeof(TabItem))]
    [TemplatePart(Name = "tabiCurves2", Type = typeof(TabItem))]
    [TemplatePart(Name = "tabiWOProcess", Type = typeof(TabItem))]
    [TemplatePart(Name = "tabiRubber", Type = typeof(TabItem))]
    [TemplatePart(Name = "tabiBucketStock", Type = typeof(TabItem))]
    [TemplatePart(Name = "PART_FactoryDog", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_RubberScanRealTime", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_ManualScaleRealTime", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_Mixer", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_MixerTitle", Type = typeof(TextBlock))]
    [TemplatePart(Name = "tabiCurves3", Type = typeof(TabItem))]
    [TemplatePart(Name = "tabiWOProcess1", Type = typeof(TabItem))]
    [TemplatePart(Name = "tabiWOProcess2", Type = typeof(TabItem))]
    [TemplatePart(Name = "tabiCurves4", Type = typeof(TabItem))]
    [TemplatePart(Name = "tabiCurves5", Type = typeof(TabItem))]
    [TemplatePart(Name = "PART_Belting", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_Mixer1", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_Mixer2", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_TopCenter", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_QRCode", Type = typeof(ccQRCode))]
    [TemplatePart(Name = "PART_LOGO", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_Head", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_QRCode1", Type = typeof(System.Windows.Controls.Image))]
    [TemplatePart(Name = "PART_Code", Type = typeof(Grid))]
    public class ControllerDisplay : ControllerCompose
    {

        #region DependencyProperty Registers

        // This is the default station count. Nothing shown in this class reads it.
        public static readonly DependencyProperty StationNumberProperty = DependencyProperty.Register("StationNumber",
            typeof(int), typeof(ControllerDisplay), new UIPropertyMetadata(6));

        // This is a plain CLR wrapper over the dependency property. Bindings and styles go through
        // StationNumberProperty, so the wrapper carries no extra logic.
        public int StationNumber
        {
            get { return (int)GetValue(StationNumberProperty); }
            set { SetValue(StationNumberProperty, value); }
        }

        // This registers an integer dependency property with a default of 2. As with
        // StationNumber, nothing in the code shown here reads or writes it.
        public static readonly DependencyProperty EachProperty = DependencyProperty.Register("Each",
            typeof(int), typeof(ControllerDisplay), new UIPropertyMetadata(2));

        public int Each
        {
            get { return (int)GetValue(EachProperty); }
            set { SetValue(EachProperty, value); }
        }

        // This defaults to "#1". InitSystemSetting overwrites it with "#" plus the raw MachineID
        // text whenever that key is configured, so the template can show the line number.
        public static readonly DependencyProperty LineNoProperty = DependencyProperty.Register("LineNo",
            typeof(string), typeof(ControllerDisplay), new UIPropertyMetadata("#1"));

        public string LineNo
        {
            get { return (string)GetValue(LineNoProperty); }
            set { SetValue(LineNoProperty, value); }
        }

        // The visibility starts collapsed. ReadThread sets the machine's own FactoryDog flag, not
        // this property.
        public static readonly DependencyProperty FactoryDogProperty = DependencyProperty.Register("FactoryDog",
            typeof(Visibility), typeof(ControllerDisplay), new UIPropertyMetadata(Visibility.Collapsed));

        // This CLR wrapper only reads and writes FactoryDogProperty. The visibility the template
        // uses for the factory test notice comes from SystemState.FactoryDog through the
        // PART_FactoryDog grid's DataContext.
        public Visibility FactoryDog
        {
            get { return (Visibility)GetValue(FactoryDogProperty); }
            set { SetValue(FactoryDogProperty, value); }
        }

    
        #endregion

        // This stays null in design mode, when no OPC servers are loaded, or when construction
        // throws. The binding block in OnApplyTemplate and several handlers test it before use,
        // while others call it directly.
        public ControllerLib.Business.Component.CustomMachine CustomMachine = null;

        // This holds the same list object as OPCServers.opcServices, taken in InitLoadControl. A
        // null or empty list is the signal, checked again in OnApplyTemplate, that the screen
        // should stay unbound.
        private List<Opc.Ua.Reference.Client.Device.Server> opcServices;

        // The outer key is an OPC server number. The inner map goes from an alarm language code to
        // its description text. One instance is shared with the machine constructor, and
        // IChangeLanguage later rewrites it in place.
        private Dictionary<int, Dictionary<string, string>> AlarmLanguage;
        // This is the base language dictionary, found among the merged application dictionaries by
        // its "AutoScaleResourcesDictionary" marker key. InitLoadLanguage adds alarm texts to it.
        // IChangeLanguage uses its keys as the full list to translate.
        private ResourceDictionary resourceLanguage;

        // This is a field rather than a local. Handlers replace it with a new ArrayList before
        // each readme log write, so an entry never carries lines from an earlier write.
        private ArrayList arrLog = new ArrayList();

        #region 变量

        // Every p_ field and TabItem field below is filled only in OnApplyTemplate. Before that
        // they are all null, and after it any of them can still be null if the template lacks the
        // part.
        private Grid p_Body;
        /// <summary>
        /// 右侧换胶称和配料称当前工单
        /// </summary>
        private Grid p_CurrentWorker;
        /// <summary>
        /// 操做按钮
        /// </summary>
        private Grid p_SystemButton;
        /// <summary>
        /// 发送混炼指令 工单 配方
        /// </summary>
        private Grid p_HostMixer;
        /// <summary>
        ///配料系统
        /// </summary>
        private Grid p_MainSystem;
        /// <summary>
        /// 换胶称系统
        /// </summary>
        private Grid p_RubberSystem;
        /// <summary>
        /// 密炼系统
        /// </summary>
        private Grid p_MixerSystem;
        /// <summary>
        /// 密炼系统1
        /// </summary>
        private Grid p_MixerSystem1;
        /// <summary>
        /// 密炼系统2
        /// </summary>
        private Grid p_MixerSystem2;
        /// <summary>
        /// 配料称
        /// </summary>
        private Grid p_AreaSystem;
        /// <summary>
        /// 小辅秤密炼扫描的实时数据
        /// </summary>
        private Grid p_RubberRealTime;
        /// <summary>
        /// 胶料称 密炼扫描当前使用胶料称
        /// </summary>
        private Grid p_RubberCurrentMaterial;

        /// <summary>
        /// 操作按钮列宽
        /// </summary>
        private ColumnDefinition p_SystemButtonColumn;

        // p_Run is the main run button. Its state feeds MachineAttribute.SystemButtonRun,
        // getRunState and IsInProduction. The three mixer buttons are indexed 0, 1 and 2, matching
        // the MixerStart argument.
        private ccSRun p_Run;
        private ccSRun p_MixerRun;
        private ccSRun p_MixerRun1;
        private ccSRun p_MixerRun2;

        // These map by position to MachineAttribute.HostScaleType and CustomMachine.HostScales.
        // Index 0 goes to the main scale, 1 to the assistant scale and 2 to the liquid scale.
        private ccPLScale p_MainScale;
        private ccPLScale p_AssistantScale;
        private ccPLScale p_LiquidScale;

        // Column visibility on several of these grids is set by fixed column index. The template's
        // column order is therefore part of the contract with OnApplyTemplate.
        private DataGrid p_Alarms;
        private DataGrid p_WorkOrderlist;
        private DataGrid p_ScaleList;
        private DataGrid p_Rubberlist;
        private DataGrid p_BucketStock;
        private DataGrid p_Processlist;
        private DataGrid p_Processlist1;
        private DataGrid p_Processlist2;

        // The first four buttons start hidden after each Login or Logout action. They are shown
        // again one by one when the user's menu roles include the matching role number.
        private ccImageButton p_IBReset;
        private ccImageButton p_IBAM;
        private ccImageButton p_IBChaDan;
        private ccImageButton p_IBZhongZhi;
        private ccImageButton p_MixerReset;
        private ccImageButton p_MixerReset1;
        private ccImageButton p_MixerReset2;

        // The title control and each panel get a LineGridLength that is 1 star on multi-line
        // setups and 0 otherwise, so the line column appears only when there is more than one
        // line.
        private ccCurrentWorkOrder p_CurrentWorkerTitle;
        private ccCurrentWorkOrder p_MainCurrentWorker;
        private ccCurrentWorkOrder p_RubberCurrentWorker;
        private ccCurrentWorkOrder p_MixerCurrentWorker;
        private ccCurrentWorkOrder p_MixerCurrentWorker1;
        private ccCurrentWorkOrder p_MixerCurrentWorker2;

        // In the high-mixer layouts, every child of these real-time grids is cast to
        // ccMixerRealValue. Every first child of the valve-state grids is cast to ccMixer.
        private Grid p_MixerRealTime;
        private Grid p_MixerValveState;

        private Grid p_MixerRealTime1;
        private Grid p_MixerValveState1;

        private Grid p_MixerRealTime2;
        private Grid p_MixerValveState2;

        // This is bound to CustomMachine.AlarmMsg, the same object the QR code parts use when
        // QRCodeIsShow is set.
        private ccAlarmMsg p_Alarm;

        // Which of these tabs are visible depends on the mixer mode. Tabs 1 and 2 hold the
        // standard mixer charts, tab 3 the single high-mixer chart, and tabs 4 and 5 the charts
        // for mixers 1 and 2.
        private TabItem TabItemChart1;
        private TabItem TabItemChart2;
        private TabItem TabItemWOProcess;
        private TabItem TabItemWOProcess1;
        private TabItem TabItemWOProcess2;
        private TabItem TabItemRubber;
        private TabItem TabItemBucketStock;

        // This text run shows the logged-in user name. The Action method updates it on Login and
        // Logout.
        private System.Windows.Documents.Run pUserName;

        // A new thread running ReadThread is created and started every time OnApplyTemplate
        // reaches that step. The field only keeps the latest one.
        private Thread thread;

        // p_FactoryDog gets SystemState as its DataContext. p_RubberScanRealTime and
        // p_ManualScaleRealTime are the real-time panels for the scan-only and manual-scale rubber
        // modes.
        private Grid p_FactoryDog;
        private Grid p_RubberScanRealTime;
        private Grid p_ManualScaleRealTime;
        // p_Mixer, p_Mixer1 and p_Mixer2 are the containers for the three mixer panels. Their
        // column 2 is narrowed to 0.35 star in the high-mixer layouts.
        private Grid p_Mixer;
        private TextBlock p_MixerTitle;
        private TabItem TabItemChart3;
        private Grid p_Belting;

        private Grid p_Mixer1;

        private Grid p_Mixer2;

        private TabItem TabItemChart4;

        private TabItem TabItemChart5;
        // This grid's rows are rearranged only in the multi-line high-mixer layout, where row 0
        // grows and rows 2 and 3 collapse.
        private Grid p_TopCenter;

        // This is bound to AlarmMsg when QRCodeIsShow is set. Otherwise it is collapsed and the
        // header columns are widened to fill its space.
        private ccQRCode p_QRCode;

        private Grid p_LOGO;

        private Grid p_Head;

        // This is an image part bound to AlarmMsg. It sits inside p_Code, which is made visible
        // only when QRCodeIsShow is set.
        private System.Windows.Controls.Image p_QRCode1;

        private Grid p_Code;

        #endregion

        // ReadThread's dispatched callback replaces this each time the factory test check is
        // active. It holds the most recent dialog only.
        WMsgBox wMsgBoxDog;

        // Machine setup runs here, before any template is applied, so CustomMachine and the
        // configuration flags are ready when OnApplyTemplate binds the parts.
        public ControllerDisplay()
        {
            InitLoadControl();
        }

        // The static constructor runs once per process, before the first instance is built. The
        // resource merges therefore happen only once however many displays are created.
        static ControllerDisplay()
        {
            #region 初始化读取资源文件

            // These are relative pack URIs for XAML resource dictionaries compiled into the
            // AutoScale assembly.
            string uriBaseResource = @"/AutoScale;component/Resources/ImageDictionary.xaml";
            string uriLanguageResource = @"/AutoScale;component/Resources/LanguageDictionary.xaml";
            string uriTabDataGridResource = @"/AutoScale;component/Resources/TabDataGridResource.xaml";
            // These resources are merged once per process by the static constructor. The language
            // dictionary is added last, so it takes precedence over the earlier ones for shared
            // keys.
            Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary()
            {
                Source = new Uri(uriBaseResource,
                     UriKind.RelativeOrAbsolute)
            });
            Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary()
            {
                Source = new Uri(uriTabDataGridResource,
                     UriKind.RelativeOrAbsolute)
            });
            Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary()
            {
                Source = new Uri(uriLanguageResource,
                     UriKind.RelativeOrAbsolute)
            });

            #endregion

            // Ties the control to its default style, which must provide the named template parts.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ControllerDisplay),
                new FrameworkPropertyMetadata(typeof(ControllerDisplay)));
        }

        // InitLoadControl wraps every step in one try block. If InitSystemSetting,
        // InitLoadLanguage or a machine constructor throws, the error is logged and CustomMachine
        // may stay null, which the later setup tolerates.
        private void InitLoadControl()
        {
            try
            {
                // The WPF designer would have no OPC servers or configuration, so all runtime
                // setup is skipped there.
                if (!DesignerProperties.GetIsInDesignMode(this))
                {
                    // OPC servers must already be loaded. With none, no machine is created and the
                    // template setup below leaves the screen unbound.
                    opcServices = OPCServers.opcServices;
                    if (opcServices != null && opcServices.Count > 0)
                    {
                        // Settings must be loaded before the machine type is chosen, because the
                        // choice below reads the flags set there.
                        InitSystemSetting();
                        // The alarm language dictionary is created before InitLoadLanguage fills
                        // it and before it is handed to the machine. Later language switches then
                        // update the same instance the machine holds.
                        AlarmLanguage = new Dictionary<int, Dictionary<string, string>>();
                        InitLoadLanguage();

                        if ((MachineAttribute.UseAutomaticControl || MachineAttribute.UseHighMixerControl))
                        {
                            // Machine type priority: a high mixer with several lines gives
                            // TwoHMixerMachine; automatic or high-mixer control otherwise gives
                            // ProcessMachine; a rubber scale only gives RubberMachine; anything
                            // else gives PCMachine.
                            if (MachineAttribute.UseHighMixerControl && MachineAttribute.Lines.Count() > 1)
                            {
                                // All four machine classes take the same five arguments: the
                                // configuration map, the OPC server list, the Redis services, the
                                // shared alarm language map and the loaded language tables.
                                CustomMachine = new TwoHMixerMachine(GlobalParams.dicConfig, opcServices, OPCServers.RedisServices, AlarmLanguage, GlobalParams.dicLanguages);
                                // The same three event subscriptions are repeated in each branch.
                                // A new branch must subscribe to ManualWinShow, RefreshWorkOrder
                                // and RefreshScaleMetering as well, or the manual window and
                                // shared work-order snapshots stop updating.
                                CustomMachine.ManualWinShow += CustomMachine_ManualWinShow;
                                CustomMachine.RefreshWorkOrder += CustomMachine_RefreshWorkOrder;
                                CustomMachine.RefreshScaleMetering += CustomMachine_RefreshScaleMetering;
                            }
                            else
                            {
                                CustomMachine = new ProcessMachine(GlobalParams.dicConfig, opcServices, OPCServers.RedisServices, AlarmLanguage, GlobalParams.dicLanguages);
                                CustomMachine.ManualWinShow += CustomMachine_ManualWinShow;
                                CustomMachine.RefreshWorkOrder += CustomMachine_RefreshWorkOrder;
                                CustomMachine.RefreshScaleMetering += CustomMachine_RefreshScaleMetering;
                            }

                        }
                        else if (MachineAttribute.ExistRubberScale)
                        {
                            CustomMachine = new RubberMachine(GlobalParams.dicConfig, opcServices, OPCServers.RedisServices, AlarmLanguage, GlobalParams.dicLanguages);
                            CustomMachine.ManualWinShow += CustomMachine_ManualWinShow;
                            CustomMachine.RefreshWorkOrder += CustomMachine_RefreshWorkOrder;
                            CustomMachine.RefreshScaleMetering += CustomMachine_RefreshScaleMetering;
                        }
                        else
                        {
                            CustomMachine = new PCMachine(GlobalParams.dicConfig, opcServices, OPCServers.RedisServices, AlarmLanguage, GlobalParams.dicLanguages);
                            CustomMachine.ManualWinShow += CustomMachine_ManualWinShow;
                            CustomMachine.RefreshWorkOrder += CustomMachine_RefreshWorkOrder;
                            CustomMachine.RefreshScaleMetering += CustomMachine_RefreshScaleMetering;
                        }
                        // This subscription sits outside the branches, so it is made once for
                        // whichever machine was built.
                        CustomMachine.WorkOrderBatchChange += CustomMachine_WorkOrderBatchChange;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors here are only logged. The control still constructs, and OnApplyTemplate
                // later finds CustomMachine null and skips the binding block.
                Log.GetIns().WriteErrorLog(ex, LogType.Display);
            }
        }

        // The base template is applied first. Then the parts are fetched and bound, handlers are
        // hooked, the language is applied, Modbus is started and the check thread is launched.
        // Everything sits in one try block, so an exception partway through skips every later
        // step, including the thread start.
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            try
            {
                // A part that is missing or of another type yields null here without an error. The
                // null checks and direct uses further down decide whether that is harmless.
                p_Body = GetTemplateChild("PART_Body") as Grid;
                pUserName = GetTemplateChild("PART_UserName") as System.Windows.Documents.Run;
                p_Run = GetTemplateChild("PART_Run") as ccSRun;
                p_MixerRun = GetTemplateChild("PART_MixerRun") as ccSRun;
                p_MixerRun1 = GetTemplateChild("PART_MixerRun1") as ccSRun;
                p_MixerRun2 = GetTemplateChild("PART_MixerRun2") as ccSRun;
                p_MainSystem = GetTemplateChild("PART_MainSystem") as Grid;
                p_MixerSystem = GetTemplateChild("PART_MixerSystem") as Grid;
                p_MixerSystem1 = GetTemplateChild("PART_MixerSystem1") as Grid;
                p_MixerSystem2 = GetTemplateChild("PART_MixerSystem2") as Grid;
                p_Alarms = GetTemplateChild("PART_Alarmlist") as DataGrid;
                p_Alarm = GetTemplateChild("PART_Alarm") as ccAlarmMsg;
                p_CurrentWorker = GetTemplateChild("PART_CurrentWorker") as Grid;
                p_HostMixer = GetTemplateChild("PART_HostMixer") as Grid;
                p_SystemButton = GetTemplateChild("PART_SystemButton") as Grid;
                p_AreaSystem = GetTemplateChild("PART_AreaSystem") as Grid;
                p_SystemButtonColumn = GetTemplateChild("PART_SystemButtonColumn") as ColumnDefinition;

                p_ScaleList = GetTemplateChild("PART_ScaleList") as DataGrid;
                //磅秤
                p_MainScale = GetTemplateChild("PART_MainScale") as ccPLScale;
                p_AssistantScale = GetTemplateChild("PART_AssistantScale") as ccPLScale;
                p_LiquidScale = GetTemplateChild("PART_LiquidScale") as ccPLScale;

                p_WorkOrderlist = GetTemplateChild("PART_WorkOrderlist") as DataGrid;
                p_MainCurrentWorker = GetTemplateChild("PART_MainCurrentWorker") as ccCurrentWorkOrder;
                p_BucketStock = GetTemplateChild("PART_BucketStock") as DataGrid;

                p_RubberSystem = GetTemplateChild("PART_RubberSystem") as Grid;
                p_RubberRealTime = GetTemplateChild("PART_RubberRealTime") as Grid;
                p_RubberCurrentMaterial = GetTemplateChild("PART_RubberCurrentMaterial") as Grid;

                p_Rubberlist = GetTemplateChild("PART_Rubberlist") as DataGrid;

                p_CurrentWorkerTitle = GetTemplateChild("PART_CurrentWorkerTitle") as ccCurrentWorkOrder;
                p_RubberCurrentWorker = GetTemplateChild("PART_RubberCurrentWorker") as ccCurrentWorkOrder;
                p_MixerCurrentWorker = GetTemplateChild("PART_MixerCurrentWorker") as ccCurrentWorkOrder;
                p_MixerCurrentWorker1 = GetTemplateChild("PART_MixerCurrentWorker1") as ccCurrentWorkOrder;
                p_MixerCurrentWorker2 = GetTemplateChild("PART_MixerCurrentWorker2") as ccCurrentWorkOrder;

                p_MixerRealTime = GetTemplateChild("PART_MixerRealTime") as Grid;
                p_MixerValveState = GetTemplateChild("PART_MixerValveState") as Grid;
                p_Processlist = GetTemplateChild("PART_Processlist") as DataGrid;

                p_MixerRealTime1 = GetTemplateChild("PART_MixerRealTime1") as Grid;
                p_MixerValveState1 = GetTemplateChild("PART_MixerValveState1") as Grid;
                p_Processlist1 = GetTemplateChild("PART_Processlist1") as DataGrid;

                p_MixerRealTime2 = GetTemplateChild("PART_MixerRealTime2") as Grid;
                p_MixerValveState2 = GetTemplateChild("PART_MixerValveState2") as Grid;
                p_Processlist2 = GetTemplateChild("PART_Processlist2") as DataGrid;

                p_IBReset = GetTemplateChild("PART_IBReset") as ccImageButton;
                p_IBAM = GetTemplateChild("PART_IBAM") as ccImageButton;
                p_IBChaDan = GetTemplateChild("PART_IBChaDan") as ccImageButton;
                p_IBZhongZhi = GetTemplateChild("PART_IBZhongZhi") as ccImageButton;
                p_MixerReset = GetTemplateChild("PART_MixerReset") as ccImageButton;
                p_MixerReset1 = GetTemplateChild("PART_MixerReset1") as ccImageButton;
                p_MixerReset2 = GetTemplateChild("PART_MixerReset2") as ccImageButton;

                TabItemChart1 = GetTemplateChild("tabiCurves1") as TabItem;
                TabItemChart2 = GetTemplateChild("tabiCurves2") as TabItem;
                TabItemWOProcess = GetTemplateChild("tabiWOProcess") as TabItem;
                TabItemRubber = GetTemplateChild("tabiRubber") as TabItem;
                TabItemBucketStock = GetTemplateChild("tabiBucketStock") as TabItem;

                // PART_FactoryDog becomes visible through a binding to SystemState, whose
                // FactoryDog value ReadThread refreshes.
                p_FactoryDog = GetTemplateChild("PART_FactoryDog") as Grid;

                p_RubberScanRealTime = GetTemplateChild("PART_RubberScanRealTime") as Grid;
                p_ManualScaleRealTime = GetTemplateChild("PART_ManualScaleRealTime") as Grid;

                p_Mixer = GetTemplateChild("PART_Mixer") as Grid;
                p_MixerTitle = GetTemplateChild("PART_MixerTitle") as TextBlock;
                TabItemChart3 = GetTemplateChild("tabiCurves3") as TabItem;

                TabItemWOProcess1 = GetTemplateChild("tabiWOProcess1") as TabItem;
                TabItemWOProcess2 = GetTemplateChild("tabiWOProcess2") as TabItem;
                TabItemChart4 = GetTemplateChild("tabiCurves4") as TabItem;
                TabItemChart5 = GetTemplateChild("tabiCurves5") as TabItem;

                p_Belting = GetTemplateChild("PART_Belting") as Grid;
                p_Mixer1 = GetTemplateChild("PART_Mixer1") as Grid;
                p_Mixer2 = GetTemplateChild("PART_Mixer2") as Grid;
                p_TopCenter = GetTemplateChild("PART_TopCenter") as Grid;
                p_LOGO = GetTemplateChild("PART_LOGO") as Grid;
                p_QRCode = GetTemplateChild("PART_QRCode") as ccQRCode;
                p_Head = GetTemplateChild("PART_Head") as Grid;
                p_QRCode1 = GetTemplateChild("PART_QRCode1") as System.Windows.Controls.Image;
                // This is the last part fetched. From here on, the code branches on configuration
                // flags that InitSystemSetting has already set.
                p_Code = GetTemplateChild("PART_Code") as Grid;
                // All parts are fetched even in design mode, but binding and event hookup run only
                // at runtime, and only when OPC servers exist.
                if (!DesignerProperties.GetIsInDesignMode(this))
                {
                    if (opcServices != null && opcServices.Count > 0)
                    {
                        //更新程序主Titile
                        if (p_CurrentWorkerTitle != null)
                        {
                            // A line column of zero width hides the line indicator when only one
                            // line is configured.
                            if (MachineAttribute.Lines.Count() > 1)
                                p_CurrentWorkerTitle.LineGridLength = new GridLength(1, GridUnitType.Star);
                            else
                                p_CurrentWorkerTitle.LineGridLength = new GridLength(0, GridUnitType.Star);
                        }



                        //关联系统状态
                        if (CustomMachine != null)
                        {
                            // The main system and area system panels both bind to the same
                            // SystemState object, so they show one shared state.
                            if (p_MainSystem != null)
                                p_MainSystem.DataContext = CustomMachine.SystemState;

                            if (p_AreaSystem != null)
                            {
                                p_AreaSystem.DataContext = CustomMachine.SystemState;
                            }

                            //关联 报警信息
                            if (p_Alarms != null)
                                p_Alarms.DataContext = CustomMachine.AlarmMsg.AlarmLists;

                            // The QR code configuration chooses between two layouts. With it
                            // enabled, the control binds to the alarm model. With it disabled, the
                            // control collapses and the header columns are resized.
                            if (p_QRCode != null)
                            {
                                if (MachineAttribute.QRCodeIsShow)
                                {
                                    // The QR code control reads from AlarmMsg, the same model as
                                    // the alarm message part.
                                    p_QRCode.DataContext = CustomMachine.AlarmMsg;
                                }
                                else
                                {
                                    // IsShow is the control's own visibility property. Collapsing
                                    // it lets the header column changes below take over the freed
                                    // width.
                                    p_QRCode.IsShow = Visibility.Collapsed;

                                    if (p_Head != null && p_LOGO != null)
                                    {
                                        // Without the QR code, the header columns are widened to
                                        // take its space. This relies on the template defining
                                        // those column indexes.
                                        p_Head.ColumnDefinitions[1].Width = new GridLength(2, GridUnitType.Star);
                                        p_Head.ColumnDefinitions[3].Width = new GridLength(9, GridUnitType.Star);
                                        p_LOGO.ColumnDefinitions[2].Width = new GridLength(0.2, GridUnitType.Star);

                                    }

                                }
                            }

                            // This block has no null check on p_Code, unlike the other parts, so
                            // the template must supply PART_Code when the QR code is enabled.
                            if (MachineAttribute.QRCodeIsShow)
                            {
                                p_Code.Visibility = Visibility.Visible;
                                if (p_QRCode1 != null)
                                {

                                    if (MachineAttribute.QRCodeIsShow)
                                    {
                                        // The image part shares AlarmMsg as its DataContext with
                                        // p_QRCode and p_Alarm.
                                        p_QRCode1.DataContext = CustomMachine.AlarmMsg;
                                    }
                                    
                                }
                            }

                            // The schedule list binds to ScheduleModels. Columns 2 and 3 are
                            // optional and become visible only under the conditions below.
                            // Otherwise they keep whatever visibility the template gives them.
                            if (p_WorkOrderlist != null)
                            {
                                p_WorkOrderlist.DataContext = CustomMachine.ScheduleModels;
                                // Column 3 appears only on multi-line setups, and column 2 only
                                // when ExistLotNo is "Y"; a missing ExistLotNo keeps it hidden.
                                if (MachineAttribute.Lines.Count() > 1)
                                    p_WorkOrderlist.Columns[3].Visibility = Visibility.Visible;

                                if (GlobalParams.dicConfig.ContainsKey("ExistLotNo") && GlobalParams.dicConfig["ExistLotNo"] == "Y")
                                    p_WorkOrderlist.Columns[2].Visibility = Visibility.Visible;
                            }
                            // The bucket stock grid binds to the machine's BucketStockModels
                            // collection. Event_ValueChanged refreshes that collection through
                            // UpdateBucketStockList when a "BucketStock" event arrives.
                            if (p_BucketStock != null)
                                p_BucketStock.DataContext = CustomMachine.BucketStockModels;

                            /* 当前工单 重新订阅*/
                            if (p_MainCurrentWorker != null)
                            {
                                // The main current-order panel binds to
                                // CustomMachine.CurrentWorkOrder. The line column is then sized as
                                // 1 star for more than one line and 0 star otherwise.
                                p_MainCurrentWorker.DataContext = CustomMachine.CurrentWorkOrder;
                                if (MachineAttribute.Lines.Count() > 1)
                                    p_MainCurrentWorker.LineGridLength = new GridLength(1, GridUnitType.Star);
                                else
                                    p_MainCurrentWorker.LineGridLength = new GridLength(0, GridUnitType.Star);
                            }

                            // The alarm banner binds to the same AlarmMsg object as the QR code
                            // parts.
                            if (p_Alarm != null)
                                p_Alarm.DataContext = CustomMachine.AlarmMsg;

                            // Binding the grid to SystemState lets its FactoryDog value, which
                            // ReadThread sets every 30 minutes, drive the panel through the
                            // template.
                            if (p_FactoryDog != null)
                                p_FactoryDog.DataContext = CustomMachine.SystemState;

                            //当前工单配方
                            if (p_ScaleList != null)
                            {
                                // The scale list takes the FormulaDetailModels collection read
                                // from CurrentWorkOrder at this moment. Event_ValueChanged's
                                // "WorkingParameter" case reloads formula details through
                                // UpdateFormulaDetail.
                                p_ScaleList.DataContext = CustomMachine.CurrentWorkOrder.FormulaDetailModels;                                                       
                            }

                            // Where any scale has a middle bucket, scales without one are Hidden
                            // rather than Collapsed, so the layouts of all scales stay aligned.
                            bool existMiddle = MachineAttribute.HostScaleType.Where(m => m.MiddleBucket == true).Count() > 0;
                            //配料秤
                            if (p_MainScale != null && MachineAttribute.HostScaleType.Count > 0)
                            {
                                // The HostMixer columns are opened step by step. With three
                                // scales, the first block sets column 1 to 1 star and column 2 to
                                // 10 px. The second sets columns 0 and 6 to 0 and column 3 to 1
                                // star and column 4 to 10 px. The third sets column 5 to 1 star
                                // and column 6 back to 10 px.
                                p_HostMixer.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Star);
                                p_HostMixer.ColumnDefinitions[2].Width = new GridLength(10, GridUnitType.Pixel);
                                // The middle-bucket visibility is chosen per scale. With
                                // HostScaleType[0].MiddleBucket false but another scale true,
                                // existMiddle is true and the main scale gets Hidden. With none
                                // true, it gets Collapsed.
                                p_MainScale.MiddleScale = MachineAttribute.HostScaleType[0].MiddleBucket ? Visibility.Visible : existMiddle ? Visibility.Hidden : Visibility.Collapsed;

                                // The DataContext is set only when the machine built at least one
                                // host scale. The click handler and line light are still applied
                                // when HostScales is empty.
                                if (CustomMachine.HostScales.Count() > 0)
                                    p_MainScale.DataContext = CustomMachine.HostScales[0];
                                // LineLight follows the same single-line or multi-line rule used
                                // for the current-order panels.
                                p_MainScale.LineLight = MachineAttribute.Lines.Count() > 1 ? Visibility.Visible : Visibility.Collapsed;
                                // Every host scale control routes its click to P_Scale_ScaleClick,
                                // which ignores the scale number it receives.
                                p_MainScale.ScaleClick += P_Scale_ScaleClick;

                            }
                            // A second configured scale closes the outer columns 0 and 6 and opens
                            // column 3 with its 10 px spacer in column 4. The panels then sit side
                            // by side instead of being padded from the left.
                            if (p_AssistantScale != null && MachineAttribute.HostScaleType.Count > 1)
                            {
                                p_HostMixer.ColumnDefinitions[0].Width = new GridLength(0, GridUnitType.Star);
                                p_HostMixer.ColumnDefinitions[6].Width = new GridLength(0, GridUnitType.Star);
                                p_HostMixer.ColumnDefinitions[3].Width = new GridLength(1, GridUnitType.Star);
                                p_HostMixer.ColumnDefinitions[4].Width = new GridLength(10, GridUnitType.Pixel);
                                p_AssistantScale.MiddleScale = MachineAttribute.HostScaleType[1].MiddleBucket ? Visibility.Visible : existMiddle ? Visibility.Hidden : Visibility.Collapsed;

                                if (CustomMachine.HostScales.Count() > 1)
                                    p_AssistantScale.DataContext = CustomMachine.HostScales[1];
                                p_AssistantScale.LineLight = MachineAttribute.Lines.Count() > 1 ? Visibility.Visible : Visibility.Collapsed;
                                p_AssistantScale.ScaleClick += P_Scale_ScaleClick;
                            }

                            // A third scale reuses column 6 as its spacer, setting it back to 10
                            // px after the block above zeroed it, and it places the liquid scale
                            // in column 5.
                            if (p_LiquidScale != null && MachineAttribute.HostScaleType.Count > 2)
                            {
                                p_HostMixer.ColumnDefinitions[0].Width = new GridLength(0, GridUnitType.Star);
                                p_HostMixer.ColumnDefinitions[5].Width = new GridLength(1, GridUnitType.Star);
                                p_HostMixer.ColumnDefinitions[6].Width = new GridLength(10, GridUnitType.Pixel);
                                p_LiquidScale.MiddleScale = MachineAttribute.HostScaleType[2].MiddleBucket ? Visibility.Visible : existMiddle ? Visibility.Hidden : Visibility.Collapsed;

                                if (CustomMachine.HostScales.Count() > 2)
                                    p_LiquidScale.DataContext = CustomMachine.HostScales[2];
                                p_LiquidScale.LineLight = MachineAttribute.Lines.Count() > 1 ? Visibility.Visible : Visibility.Collapsed;
                                p_LiquidScale.ScaleClick += P_Scale_ScaleClick;
                            }

                            // When any scale shares a pipeline, rows 3 and 4 of the button area
                            // are opened.
                            bool samePipeLine = MachineAttribute.HostScaleType.Where(m => m.SamePipeline == true).Count() > 0;

                            // Opening row 4 with a 5 px spacer in row 3 gives the button grid room
                            // for the extra pipeline content the template places there.
                            if (samePipeLine)
                            {
                                p_SystemButton.RowDefinitions[3].Height = new GridLength(5, GridUnitType.Pixel);
                                p_SystemButton.RowDefinitions[4].Height = new GridLength(1, GridUnitType.Star);
                            }

                            //胶料秤，小辅秤密炼扫描
                            if (MachineAttribute.ExistRubberScale)
                            {
                                // These lines first show the weighing-scale layout: the rubber tab
                                // and panels are shown, row 2 of the worker grid is opened and row
                                // 4 is closed. The scan-only and manual branches below then hide
                                // or resize parts of it again.
                                TabItemRubber.Visibility = Visibility.Visible;
                                p_RubberRealTime.Visibility = Visibility.Visible;
                                p_RubberCurrentMaterial.Visibility = Visibility.Visible;
                                p_CurrentWorker.RowDefinitions[2].Height = new GridLength(1, GridUnitType.Star);
                                p_CurrentWorker.RowDefinitions[4].Height = new GridLength(0, GridUnitType.Star);
                                p_SystemButton.RowDefinitions[2].Height = new GridLength(1, GridUnitType.Star);

                                // Set and actual columns 2 and 3 are shown by default for any
                                // rubber mode. The scan-only branch hides them again and shows
                                // column 5 instead.
                                if (p_Rubberlist != null)
                                {
                                    //设置显示
                                    p_Rubberlist.Columns[2].Visibility = Visibility.Visible;
                                    p_Rubberlist.Columns[3].Visibility = Visibility.Visible;
                                }

                                // Rubber has three exclusive modes: scan-only, manual scale, then
                                // a weighing rubber scale. Each shows a different real-time panel
                                // and binds the list and current-material panels to that mode's
                                // measuring section.
                                if (MachineAttribute.RubberOnlyScan)
                                {
                                    // Hidden rather than Collapsed keeps the weighing panel's
                                    // space, so the scan panel that replaces it takes the same
                                    // area.
                                    p_RubberRealTime.Visibility = Visibility.Hidden;
                                    p_RubberScanRealTime.Visibility = Visibility.Visible;

                                    // Row 2 of the button grid is closed in scan mode, undoing the
                                    // 1 star opening made just above for rubber setups.
                                    p_SystemButton.RowDefinitions[2].Height = new GridLength(0, GridUnitType.Star);

                                    if (p_RubberScanRealTime != null)
                                    {
                                        if (CustomMachine.RubberScaleScan != null)
                                            p_RubberScanRealTime.DataContext = CustomMachine.RubberScaleScan;
                                    }

                                    if (p_Rubberlist != null)
                                    {
                                        //设置显示
                                        p_Rubberlist.Columns[2].Visibility = Visibility.Hidden;
                                        p_Rubberlist.Columns[3].Visibility = Visibility.Hidden;
                                        // Column 5 is shown only in scan mode. The manual-scale
                                        // branch hides it explicitly.
                                        p_Rubberlist.Columns[5].Visibility = Visibility.Visible;
                                        if (CustomMachine.RubberScaleScan != null)
                                            p_Rubberlist.DataContext = CustomMachine.RubberScaleScan.MeasuringSection.FormulaDetailModels;
                                    }

                                    if (p_RubberCurrentMaterial != null)
                                    {
                                        for (int i = 0; i < p_RubberCurrentMaterial.Children.Count; i++)
                                        {
                                            object icell = p_RubberCurrentMaterial.Children[i];
                                            // The type test is exact. A class derived from
                                            // ccCurrentRubberList would not match and would keep
                                            // its template column widths.
                                            if (icell.GetType() == typeof(ccCurrentRubberList))
                                            {
                                                ccCurrentRubberList cell = (ccCurrentRubberList)icell;
                                                // In scan mode the set and actual value columns
                                                // collapse to zero and the barcode weight column
                                                // shows. Manual mode below does the reverse.
                                                cell.SetValueColWidth = new GridLength(0, GridUnitType.Pixel);
                                                cell.ActValueColWidth = new GridLength(0, GridUnitType.Pixel);
                                                cell.BarcodeWeightColWidth = new GridLength(0.8, GridUnitType.Star);
                                            }
                                        }

                                        if (CustomMachine.RubberScaleScan != null)
                                            p_RubberCurrentMaterial.DataContext = CustomMachine.RubberScaleScan.MeasuringSection;
                                    }
                                    if (p_RubberCurrentWorker != null)
                                    {
                                        // SetResourceReference keeps the title tied to the
                                        // resource key. When IChangeLanguage swaps the merged
                                        // language dictionary, the title updates without
                                        // rebinding.
                                        p_RubberCurrentWorker.SetResourceReference(ccCurrentWorkOrder.TitleProperty, "FeedScan");

                                        if (CustomMachine.RubberScaleScan != null)
                                            p_RubberCurrentWorker.DataContext = CustomMachine.RubberScaleScan.MeasuringSection;
                                        if (MachineAttribute.Lines.Count() > 1)
                                            p_RubberCurrentWorker.LineGridLength = new GridLength(1, GridUnitType.Star);
                                        else
                                            p_RubberCurrentWorker.LineGridLength = new GridLength(0, GridUnitType.Star);
                                    }

                                    // The tab header uses the same resource key as the panel
                                    // title, so both follow language switches together.
                                    TabItemRubber.SetResourceReference(TabItem.HeaderProperty, "FeedScan");
                                }
                                else if (MachineAttribute.ManualScaleUse)
                                {
                                    // Manual-scale mode hides both the weighing and the scan
                                    // panels and shows only the manual real-time panel. It is
                                    // reached only when RubberOnlyScan is false.
                                    p_RubberRealTime.Visibility = Visibility.Hidden;
                                    p_RubberScanRealTime.Visibility = Visibility.Hidden;
                                    p_ManualScaleRealTime.Visibility = Visibility.Visible;
                                    p_SystemButton.RowDefinitions[2].Height = new GridLength(0, GridUnitType.Star);
                                    if (p_ManualScaleRealTime != null)
                                    {
                                        if (CustomMachine.ManualScale != null)
                                            p_ManualScaleRealTime.DataContext = CustomMachine.ManualScale;
                                    }

                                    if (p_Rubberlist != null)
                                    {
                                        //设置显示
                                        p_Rubberlist.Columns[2].Visibility = Visibility.Visible;
                                        p_Rubberlist.Columns[3].Visibility = Visibility.Visible;
                                        // The manual-scale list shows set and actual columns 2 and
                                        // 3 and hides the barcode column 5, the reverse of scan
                                        // mode.
                                        p_Rubberlist.Columns[5].Visibility = Visibility.Hidden;
                                        if (CustomMachine.ManualScale != null)
                                            p_Rubberlist.DataContext = CustomMachine.ManualScale.MeasuringSection.FormulaDetailModels;
                                    }

                                    if (p_RubberCurrentMaterial != null)
                                    {
                                        for (int i = 0; i < p_RubberCurrentMaterial.Children.Count; i++)
                                        {
                                            object icell = p_RubberCurrentMaterial.Children[i];
                                            if (icell.GetType() == typeof(ccCurrentRubberList))
                                            {
                                                ccCurrentRubberList cell = (ccCurrentRubberList)icell;
                                                // Two equal star widths share the space between the
                                                // set and actual value columns, while the barcode
                                                // weight column is given zero width.
                                                cell.SetValueColWidth = new GridLength(1, GridUnitType.Star);
                                                cell.ActValueColWidth = new GridLength(1, GridUnitType.Star);
                                                cell.BarcodeWeightColWidth = new GridLength(0, GridUnitType.Star);

                                            }
                                        }

                                        if (CustomMachine.ManualScale != null)
                                            p_RubberCurrentMaterial.DataContext = CustomMachine.ManualScale.MeasuringSection;
                                    }
                                    if (p_RubberCurrentWorker != null)
                                    {
                                        // The title and tab header here both use the "ManualScale"
                                        // resource key, so they follow language switches the same
                                        // way as in scan mode.
                                        p_RubberCurrentWorker.SetResourceReference(ccCurrentWorkOrder.TitleProperty, "ManualScale");

                                        if (CustomMachine.ManualScale != null)
                                            p_RubberCurrentWorker.DataContext = CustomMachine.ManualScale.MeasuringSection;
                                        if (MachineAttribute.Lines.Count() > 1)
                                            p_RubberCurrentWorker.LineGridLength = new GridLength(1, GridUnitType.Star);
                                        else
                                            p_RubberCurrentWorker.LineGridLength = new GridLength(0, GridUnitType.Star);
                                    }

                                    TabItemRubber.SetResourceReference(TabItem.HeaderProperty, "ManualScale");

                                }
                                else
                                {
                                    // The weighing rubber scale is the fallback mode. Every
                                    // binding is guarded by RubberScale being non-null, and its
                                    // panels and list all read from the same MeasuringSection.
                                    if (p_RubberSystem != null)
                                    {
                                        if (CustomMachine.RubberScale != null)
                                            p_RubberSystem.DataContext = CustomMachine.RubberScale.ScaleProperty;
                                    }
                                    if (p_RubberRealTime != null)
                                    {
                                        if (CustomMachine.RubberScale != null)
                                            p_RubberRealTime.DataContext = CustomMachine.RubberScale;
                                    }
                                    if (p_Rubberlist != null)
                                    {
                                        if (CustomMachine.RubberScale != null)
                                            p_Rubberlist.DataContext = CustomMachine.RubberScale.MeasuringSection.FormulaDetailModels;
                                    }
                                    if (p_RubberCurrentMaterial != null)
                                    {
                                        if (CustomMachine.RubberScale != null)
                                            p_RubberCurrentMaterial.DataContext = CustomMachine.RubberScale.MeasuringSection;
                                    }
                                    if (p_RubberCurrentWorker != null)
                                    {
                                        if (CustomMachine.RubberScale != null)
                                            p_RubberCurrentWorker.DataContext = CustomMachine.RubberScale.MeasuringSection;
                                        if (MachineAttribute.Lines.Count() > 1)
                                            p_RubberCurrentWorker.LineGridLength = new GridLength(1, GridUnitType.Star);
                                        else
                                            p_RubberCurrentWorker.LineGridLength = new GridLength(0, GridUnitType.Star);
                                    }
                                }


                            }

                            // The single-mixer panels are used for automatic control or a high
                            // mixer on one line. Their bindings need MixerMachine to be non-null.
                            if (MachineAttribute.UseAutomaticControl || (MachineAttribute.UseHighMixerControl && MachineAttribute.Lines.Count() == 1))
                            {
                                // The single-mixer layout shows the process tab and the first two
                                // chart tabs. It then opens worker row 3, closes row 5 and gives
                                // HostMixer row 2 a 0.45 star height for the mixer area.
                                TabItemWOProcess.Visibility = Visibility.Visible;
                                TabItemChart1.Visibility = Visibility.Visible;
                                TabItemChart2.Visibility = Visibility.Visible;
                                p_CurrentWorker.RowDefinitions[3].Height = new GridLength(1, GridUnitType.Star);
                                p_CurrentWorker.RowDefinitions[5].Height = new GridLength(0, GridUnitType.Star);

                                p_HostMixer.RowDefinitions[2].Height = new GridLength(0.45, GridUnitType.Star);

                                p_SystemButton.ColumnDefinitions[1].Width = new GridLength(5, GridUnitType.Pixel);
                                p_SystemButton.ColumnDefinitions[2].Width = new GridLength(1, GridUnitType.Star);
                                // Widening p_SystemButtonColumn to 0.8 star, together with the new
                                // columns 1 and 2, makes room for the mixer run and reset buttons
                                // beside the main ones.
                                p_SystemButtonColumn.Width = new GridLength(0.8, GridUnitType.Star);

                                // Every mixer binding and both chart tabs depend on MixerMachine.
                                // When it is null, the tabs are visible but stay empty.
                                if (CustomMachine.MixerMachine != null)
                                {
                                    p_MixerSystem.DataContext = CustomMachine.MixerMachine.MixerProperty;
                                    p_MixerCurrentWorker.DataContext = CustomMachine.MixerMachine.CurrentWorkOrder;
                                    if (MachineAttribute.Lines.Count() > 1)
                                        p_MixerCurrentWorker.LineGridLength = new GridLength(1, GridUnitType.Star);
                                    else
                                        p_MixerCurrentWorker.LineGridLength = new GridLength(0, GridUnitType.Star);
                                    p_MixerRealTime.DataContext = CustomMachine.MixerMachine.MixerRealTimeProcess;
                                    p_MixerValveState.DataContext = CustomMachine.MixerMachine.MixerValveState;
                                    // The process list binds to ShowProcessModels of the mixer's
                                    // own current order, not the main scale's order.
                                    p_Processlist.DataContext = CustomMachine.MixerMachine.CurrentWorkOrder.ShowProcessModels;

                                    // Both chart controls take the same MixerProcessCharts source.
                                    // ChartRun is called before each control is placed in its tab.
                                    ucMixerChart1 uc = new ucMixerChart1(CustomMachine.MixerMachine.MixerProcessCharts);
                                    uc.ChartRun();
                                    TabItemChart1.Content = uc;

                                    ucMixerChart2 uc2 = new ucMixerChart2(CustomMachine.MixerMachine.MixerProcessCharts);
                                    uc2.ChartRun();
                                    TabItemChart2.Content = uc2;
                                }
                            }
                            // A high mixer on one line reuses the first mixer panel, hides process
                            // columns 4 to 8, shows column 9, and replaces the two curve tabs with
                            // the high-mixer chart. MixerMachine is dereferenced here without a
                            // null check.
                            if (MachineAttribute.UseHighMixerControl && MachineAttribute.Lines.Count() == 1)
                            {
                                // The high-mixer layout narrows column 2 of the mixer container
                                // and gives every real-time value zero grid width with an 85
                                // minimum text width.
                                p_Mixer.ColumnDefinitions[2].Width = new GridLength(0.35, GridUnitType.Star);

                                // Each child is cast to ccMixerRealValue. A child of any other
                                // type throws InvalidCastException, and the outer catch then skips
                                // every later step of OnApplyTemplate.
                                for (int i = 0; i < p_MixerRealTime.Children.Count; i++)
                                {
                                    ((ccMixerRealValue)p_MixerRealTime.Children[i]).GridColumnWidth = new GridLength(0, GridUnitType.Star);
                                    ((ccMixerRealValue)p_MixerRealTime.Children[i]).TextMinWidth = 85;
                                }

                                ((ccMixerRealValue)p_MixerRealTime.Children[0]).SetResourceReference(ccMixerRealValue.TitleProperty, "W1012");
                                ((ccMixer)p_MixerValveState.Children[0]).HighLowSpeedShow = MachineAttribute.isHighMixerSpeed;
                                // The same resource key titles the first real-time value, the
                                // current-order panel and the mixer heading, so all three change
                                // together on a language switch.
                                p_MixerCurrentWorker.SetResourceReference(ccCurrentWorkOrder.TitleProperty, "W1012");
                                p_MixerTitle.SetResourceReference(TextBlock.TextProperty, "W1012");
                                // Columns 4 to 8 are hidden rather than collapsed, and column 9 is
                                // shown. The same column pattern is repeated for process lists 1
                                // and 2 in the multi-line layout.
                                p_Processlist.Columns[4].Visibility = Visibility.Hidden;
                                p_Processlist.Columns[5].Visibility = Visibility.Hidden;
                                p_Processlist.Columns[6].Visibility = Visibility.Hidden;
                                p_Processlist.Columns[7].Visibility = Visibility.Hidden;
                                p_Processlist.Columns[8].Visibility = Visibility.Hidden;
                                p_Processlist.Columns[9].Visibility = Visibility.Visible;

                                // Hiding chart tabs 1 and 2 undoes the single-mixer block above,
                                // which always runs first in this mode because one line also meets
                                // its condition.
                                TabItemChart1.Visibility = Visibility.Hidden;
                                TabItemChart2.Visibility = Visibility.Hidden;
                                TabItemChart3.Visibility = Visibility.Visible;
                                // The high-mixer chart reads the same MixerProcessCharts source
                                // that the standard charts would have used.
                                ucHMixerChart hMixerChart = new ucHMixerChart(CustomMachine.MixerMachine.MixerProcessCharts);
                                hMixerChart.ChartRun();
                                TabItemChart3.Content = hMixerChart;

                            }
                            // A high mixer on several lines hides the first mixer and shows mixer
                            // panels 1 and 2 side by side. The charts are built from MixerMachine1
                            // and MixerMachine2, which must exist, because the chart lines have no
                            // null check.
                            if (MachineAttribute.UseHighMixerControl && MachineAttribute.Lines.Count() > 1)
                            {
                                // The multi-line high-mixer layout never runs together with the
                                // single-mixer blocks above, because those need exactly one line.
                                // It starts by hiding every first-mixer part and tab.
                                TabItemWOProcess.Visibility = Visibility.Hidden;
                                TabItemChart1.Visibility = Visibility.Hidden;
                                TabItemChart2.Visibility = Visibility.Hidden;
                                TabItemChart3.Visibility = Visibility.Hidden;
                                p_MixerCurrentWorker.Visibility = Visibility.Hidden;
                                p_CurrentWorker.RowDefinitions[5].Height = new GridLength(0, GridUnitType.Star);
                                p_Mixer.Visibility = Visibility.Hidden;
                                p_MixerSystem.Visibility = Visibility.Hidden;
                                // The top center area gives row 0 a 2 star height and row 1 a 10
                                // px spacer, and collapses rows 2 and 3 where the first mixer
                                // would sit.
                                p_TopCenter.RowDefinitions[0].Height = new GridLength(2, GridUnitType.Star);
                                p_TopCenter.RowDefinitions[1].Height = new GridLength(10, GridUnitType.Pixel);
                                p_TopCenter.RowDefinitions[2].Height = new GridLength(0, GridUnitType.Star);
                                p_TopCenter.RowDefinitions[3].Height = new GridLength(0, GridUnitType.Star);
                                // Four button columns are opened, alternating a 5 px spacer with 1
                                // star, to fit the run and reset buttons for both mixers.
                                p_SystemButton.ColumnDefinitions[1].Width = new GridLength(5, GridUnitType.Pixel);
                                p_SystemButton.ColumnDefinitions[2].Width = new GridLength(1, GridUnitType.Star);
                                p_SystemButton.ColumnDefinitions[3].Width = new GridLength(5, GridUnitType.Pixel);
                                p_SystemButton.ColumnDefinitions[4].Width = new GridLength(1, GridUnitType.Star);
                                p_SystemButtonColumn.Width = new GridLength(1, GridUnitType.Star);

                                // Mixer 1 shows its process tab, chart tab 4, its current-order
                                // panel in worker row 3, and its container and system panel.
                                TabItemWOProcess1.Visibility = Visibility.Visible;
                                TabItemChart4.Visibility = Visibility.Visible;
                                p_MixerCurrentWorker1.Visibility = Visibility.Visible;
                                p_CurrentWorker.RowDefinitions[3].Height = new GridLength(1, GridUnitType.Star);
                                p_HostMixer.RowDefinitions[2].Height = new GridLength(0.45, GridUnitType.Star);
                                p_Mixer1.Visibility = Visibility.Visible;
                                p_MixerSystem1.Visibility = Visibility.Visible;
                                if (CustomMachine.MixerMachine1 != null)
                                {
                                    p_MixerSystem1.DataContext = CustomMachine.MixerMachine1.MixerProperty;
                                    p_MixerCurrentWorker1.DataContext = CustomMachine.MixerMachine1.CurrentWorkOrder;
                                    // Because this layout only runs with more than one line, the
                                    // line column is always shown here.
                                    p_MixerCurrentWorker1.LineGridLength = new GridLength(1, GridUnitType.Star);
                                    p_MixerRealTime1.DataContext = CustomMachine.MixerMachine1.MixerRealTimeProcess;
                                    p_MixerValveState1.DataContext = CustomMachine.MixerMachine1.MixerValveState;
                                    p_Processlist1.DataContext = CustomMachine.MixerMachine1.CurrentWorkOrder.ShowProcessModels;

                                }
                                // Mixer 1 gets the same column and real-time value adjustments as
                                // the single high mixer above.
                                p_Mixer1.ColumnDefinitions[2].Width = new GridLength(0.35, GridUnitType.Star);
                                for (int i = 0; i < p_MixerRealTime1.Children.Count; i++)
                                {
                                    ((ccMixerRealValue)p_MixerRealTime1.Children[i]).GridColumnWidth = new GridLength(0, GridUnitType.Star);
                                    ((ccMixerRealValue)p_MixerRealTime1.Children[i]).TextMinWidth = 85;
                                }
                                ((ccMixer)p_MixerValveState1.Children[0]).HighLowSpeedShow = MachineAttribute.isHighMixerSpeed;
                                p_Processlist1.Columns[4].Visibility = Visibility.Hidden;
                                p_Processlist1.Columns[5].Visibility = Visibility.Hidden;
                                p_Processlist1.Columns[6].Visibility = Visibility.Hidden;
                                p_Processlist1.Columns[7].Visibility = Visibility.Hidden;
                                p_Processlist1.Columns[8].Visibility = Visibility.Hidden;
                                p_Processlist1.Columns[9].Visibility = Visibility.Visible;
                                ucHMixerChart hMixerChart1 = new ucHMixerChart(CustomMachine.MixerMachine1.MixerProcessCharts);
                                hMixerChart1.ChartRun();
                                TabItemChart4.Content = hMixerChart1;

                                // Mixer 2 mirrors mixer 1, using worker row 4, chart tab 5 and
                                // process list 2.
                                TabItemWOProcess2.Visibility = Visibility.Visible;
                                TabItemChart5.Visibility = Visibility.Visible;
                                p_MixerCurrentWorker2.Visibility = Visibility.Visible;
                                p_CurrentWorker.RowDefinitions[4].Height = new GridLength(1, GridUnitType.Star);
                                p_Mixer2.Visibility = Visibility.Visible;
                                p_MixerSystem2.Visibility = Visibility.Visible;
                                if (CustomMachine.MixerMachine2 != null)
                                {
                                    p_MixerSystem2.DataContext = CustomMachine.MixerMachine2.MixerProperty;
                                    p_MixerCurrentWorker2.DataContext = CustomMachine.MixerMachine2.CurrentWorkOrder;
                                    p_MixerCurrentWorker2.LineGridLength = new GridLength(1, GridUnitType.Star);
                                    p_MixerRealTime2.DataContext = CustomMachine.MixerMachine2.MixerRealTimeProcess;
                                    p_MixerValveState2.DataContext = CustomMachine.MixerMachine2.MixerValveState;
                                    p_Processlist2.DataContext = CustomMachine.MixerMachine2.CurrentWorkOrder.ShowProcessModels;
                                }
                                p_Mixer2.ColumnDefinitions[2].Width = new GridLength(0.35, GridUnitType.Star);
                                for (int i = 0; i < p_MixerRealTime2.Children.Count; i++)
                                {
                                    ((ccMixerRealValue)p_MixerRealTime2.Children[i]).GridColumnWidth = new GridLength(0, GridUnitType.Star);
                                    ((ccMixerRealValue)p_MixerRealTime2.Children[i]).TextMinWidth = 85;
                                }
                                ((ccMixer)p_MixerValveState2.Children[0]).HighLowSpeedShow = MachineAttribute.isHighMixerSpeed;
                                p_Processlist2.Columns[4].Visibility = Visibility.Hidden;
                                p_Processlist2.Columns[5].Visibility = Visibility.Hidden;
                                p_Processlist2.Columns[6].Visibility = Visibility.Hidden;
                                p_Processlist2.Columns[7].Visibility = Visibility.Hidden;
                                p_Processlist2.Columns[8].Visibility = Visibility.Hidden;
                                p_Processlist2.Columns[9].Visibility = Visibility.Visible;
                                ucHMixerChart hMixerChart2 = new ucHMixerChart(CustomMachine.MixerMachine2.MixerProcessCharts);
                                hMixerChart2.ChartRun();
                                TabItemChart5.Content = hMixerChart2;
                            }

                            //输送带
                            if (MachineAttribute.BeltConveyorExist && p_Belting != null)
                            {
                                // The belt conveyor panel is shown and bound only when both the
                                // configuration flag and the template part exist.
                                p_Belting.Visibility = Visibility.Visible;
                                p_Belting.DataContext = CustomMachine.BeltingRealTimeValue;
                            }
                        }

                        //注册启停button事件
                        if (p_Run != null)
                        {

                            // Handlers are added with +=, so each new template application adds
                            // another subscription to the same parts.
                            p_Run.ccClick += P_Run_ccClick;
                            p_Run.ccRunStateChange += P_Run_ccRunStateChange;

                        }
                        // Mixer button handlers are hooked even when no mixer layout is active.
                        // Their click handlers act only while the main run button is in
                        // SRunEnum.清料.
                        if (p_MixerRun != null)
                        {

                            p_MixerRun.ccClick += P_MixerRun_ccClick;
                            p_MixerRun.ccRunStateChange += P_MixerRun_ccRunStateChange;

                        }
                        if (p_MixerReset != null)
                        {
                            // The image buttons use the routed MouseLeftButtonDown event rather
                            // than a click event.
                            p_MixerReset.MouseLeftButtonDown += P_MixerReset_MouseLeftButtonDown;
                        }
                        //注册复位按钮事件
                        //换胶软化页面右下角第一个按钮
                        if (p_IBReset != null)
                        {
                            p_IBReset.MouseLeftButtonDown += P_IBReset_MouseLeftButtonDown;
                        }
                        //换胶软化页面右下角第二个按钮
                        if (p_IBAM != null)
                        {
                            p_IBAM.MouseLeftButtonDown += P_IBAM_MouseLeftButtonDown;
                        }

                        //换胶软化页面右下角第三个按钮 插单
                        if (p_IBChaDan != null)
                        {
                            p_IBChaDan.MouseLeftButtonDown += P_IBChaDan_MouseLeftButtonDown;
                        }
                        //换胶软化页面右下角第四个按钮 砍单
                        if (p_IBZhongZhi != null)
                        {
                            p_IBZhongZhi.MouseLeftButtonDown += P_IBZhongZhi_MouseLeftButtonDown;
                        }

                        // Mixer 1 and mixer 2 buttons are hooked the same way as mixer 0. Their
                        // handlers pass index 1 or 2 to MixerStart and MixerReset.
                        if (p_MixerRun1 != null)
                        {
                            p_MixerRun1.ccClick += P_MixerRun1_ccClick;
                            p_MixerRun1.ccRunStateChange += P_MixerRun1_ccRunStateChange;

                        }
                        if (p_MixerReset1 != null)
                        {

                            p_MixerReset1.MouseLeftButtonDown += P_MixerReset1_MouseLeftButtonDown;

                        }

                        if (p_MixerRun2 != null)
                        {
                            p_MixerRun2.ccClick += P_MixerRun2_ccClick;
                            p_MixerRun2.ccRunStateChange += P_MixerRun2_ccRunStateChange;

                        }
                        if (p_MixerReset2 != null)
                        {
                            p_MixerReset2.MouseLeftButtonDown += P_MixerReset2_MouseLeftButtonDown;

                        }
                    }
                    // Language is applied after binding, so the alarm texts already collected are
                    // switched to the configured language.
                    IChangeLanguage();

                    // This try block is separate from the outer one, so a Modbus failure does not
                    // stop the thread start and the ValueChange subscriptions below.
                    try
                    {
                        // Modbus start errors are shown to the operator instead of logged, so the
                        // rest of the setup still runs.
                        if (MachineAttribute.UseModbusInterface)
                        {
                            // Once the server is running, custom function-code refresh requests
                            // arrive through CustomFunCodeRefreshWOEvent and are routed into
                            // Event_ValueChanged with an event name.
                            ModbusServer.StartModbusTcpServer();
                            ModbusServer.CustomFunCodeRefreshWOEvent += Event_ValueChanged;
                        }

                    }
                    catch (Exception ex)
                    {

                        MessageBox.Show(ex.Message);
                    }


                    // The thread is created with default settings, so it is a foreground thread.
                    // It is started on every template application.
                    thread = new Thread(ReadThread);

                    // ReadThread reads CustomMachine.SystemState at once. If CustomMachine is
                    // null, that first access throws, the thread logs it and ends instead of
                    // looping.
                    thread.Start();


                    // The same handler serves both SystemState and the first mixer's properties.
                    // Both are subscribed on each template application.
                    if (CustomMachine != null && CustomMachine.SystemState != null)
                        CustomMachine.SystemState.ValueChange += SystemState_ValueChange;
                    if (CustomMachine != null && CustomMachine.MixerMachine != null && CustomMachine.MixerMachine.MixerProperty != null)
                        CustomMachine.MixerMachine.MixerProperty.ValueChange += SystemState_ValueChange;
                }

            }
            catch (Exception ex)
            {
             
                // Any failure in template setup is only logged. The screen may then be partly
                // bound or show template defaults.
                Log.GetIns().WriteErrorLog(ex, LogType.Display);
            }
        }
        // The manual window opens only while the system button is in 剂量启动. In any other state,
        // clicks do nothing and write no log.
        private void CustomMachine_ManualWinShow(IOpcuaConfig OpcuaConfig, ScaleChannel ScaleChannelController)
        {
 
            // This handler is wired to the machine's ManualWinShow event and receives the OPC
            // configuration and scale channel that are passed on to winManual.
            try
            {
                if (MachineAttribute.SystemButtonRun == SRunEnum.剂量启动)
                {
                    // The log list always holds a state entry and a scale entry. The order entry
                    // between them is added only when an order number was found.
                    List<OperationLog> operationLogs = new List<OperationLog>();
                    string WorkOrderNo = "";
                    int CurrentBatch = 0;

                    // The current order is only looked up while the run button reports an
                    // in-production state. Otherwise the order number stays empty and its log
                    // entry is skipped below.
                    if (CustomMachine != null && IsInProduction(false)) CustomMachine.GetCurrentWorkOrder(out WorkOrderNo, out CurrentBatch);

                    // The braced key here is the same one getRunState returns for SRunEnum.剂量启动,
                    // which matches the only state in which this branch runs.
                    OperationLog operationLog = new OperationLog() { Field = "W1490", OldValue = "{W0515}" };
                    operationLogs.Add(operationLog);

                    if (!string.IsNullOrEmpty(WorkOrderNo))
                    {
                        operationLog = new OperationLog() { Field = "W0108", OldValue = WorkOrderNo + "-" + CurrentBatch };
                        operationLogs.Add(operationLog);
                    }

                    operationLog = new OperationLog() { Field = "Scale", NewValue = "{W1492}" };
                    operationLogs.Add(operationLog);

                    // The operation logs are written before the manual window opens, so the action
                    // is recorded even if the dialog later fails.
                    CustomMachine.AddOperationLogs(MachineAttribute.UserName, "W1488", "W1493", operationLogs);

                    arrLog = new ArrayList();
                    arrLog.Add("点击磅秤");
                    Log.GetIns().WriteReadmeLog(arrLog, LogType.Com, "Station");
                    // The manual window receives the global configuration, the OPC configuration
                    // and the scale channel from the event.
                    AutoScale.Forms.Manual.winManual winManual = new Forms.Manual.winManual(GlobalParams.dicConfig, OpcuaConfig, ScaleChannelController);
                    // Setting Owner to the main window keeps the modal dialog tied to it on
                    // screen.
                    winManual.Owner = Application.Current.MainWindow;
                    // ShowDialog blocks this handler until the manual window closes.
                    winManual.ShowDialog();
                }
      
            }
            catch (Exception ex)
            {
          
                // Errors while building or showing the manual window are only logged. The operator
                // sees no message.
                Log.GetIns().WriteErrorLog(ex, LogType.Display);
            }
        }
        
        // The scale number is not passed on. Any scale click opens the same manual flow.
        private void P_Scale_ScaleClick(int ScaleNo)
        {
            // The handler does not open anything itself. It only asks the machine through
            // OnManualShow, and the window opens in CustomMachine_ManualWinShow when the machine
            // raises ManualWinShow.
            try
            {
               
                if (CustomMachine != null)
                {
                    CustomMachine.OnManualShow();
                }
            }
            catch (Exception ex)
            {
               
                Log.GetIns().WriteErrorLog(ex, LogType.Display);
            }
        }

        /// <summary>
        /// 胶料秤 开启分屏
        /// </summary>
        protected void ShowRubberScaleWindow()
        {
          
            // Screen detection uses System.Windows.Forms.Screen, because WPF has no API that lists
            // monitors.
            try
            {
                // The rubber monitor opens only with more than one screen. It fills the working
                // area of the first non-primary screen. With a single screen, only a log line is
                // written.
                if (System.Windows.Forms.Screen.AllScreens.Length > 1)
                {
                    //多个屏幕
                    arrLog = new ArrayList();

                    arrLog.Add("多个屏幕");

                    Log.GetIns().WriteReadmeLog(arrLog, LogType.Com, "Monitor");

                    // The window is built before the screen is looked up. If no non-primary screen
                    // is found, it is never shown.
                    RubberMonitor window = new RubberMonitor(CustomMachine.RubberScale.ScaleProperty, CustomMachine.RubberScale.MeasuringSection);

                    // This takes the first non-primary screen in AllScreens order. With three
                    // monitors, the window goes to whichever secondary screen comes first.
                    System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.AllScreens.Where(p => p.Primary == false).FirstOrDefault();
                    if (screen != null)
                    {

                        // The working area leaves out taskbars, so the window fills the usable
                        // space of that screen.
                        var rect = screen.WorkingArea;

                        window.Top = rect.Top;
                        window.Left = rect.Left;
                        window.Width = screen.WorkingArea.Width;
                        window.Height = screen.WorkingArea.Height;

                        // Show is non-modal, so the main screen stays usable while the rubber
                        // monitor is open.
                        window.Show();

                    }
                }
                else
                {


                    //一个屏幕不弹出
                    arrLog = new ArrayList();

                    arrLog.Add("一个屏幕不弹出");

                    Log.GetIns().WriteReadmeLog(arrLog, LogType.Com, "Monitor");

                }
            }
            catch (Exception ex)
            {
      
                Log.GetIns().WriteErrorLog(ex, LogType.Display);
            }

        }

        private void InitSystemSetting()
        {
            // Every read here is inside one try. A malformed value stops all settings after it,
            // and those keep their previous or default values.
            try
            {
                // When MachineID is absent, it is set to 1 and LineNo keeps its default "#1". A
                // non-numeric value changes LineNo only.
                if (GlobalParams.dicConfig.ContainsKey("MachineID"))
                {
                    // LineNo keeps the raw text with a '#' prefix even when it is not numeric. In
                    // that case MachineID keeps its earlier value.
                    LineNo = "#" + GlobalParams.dicConfig["MachineID"];
                    int ParamValue; bool IsNum = Int32.TryParse(GlobalParams.dicConfig["MachineID"], out ParamValue);
                    if (IsNum)
                    {
                        MachineAttribute.MachineID = ParamValue;
                    }
                }
                else
                {
                    MachineAttribute.MachineID = 1;
                }
                // CommType falls back to 0 when absent. InitLoadLanguage later uses it to choose
                // which servers' alarm texts to load.
                if (GlobalParams.dicConfig.ContainsKey("CommType"))
                {
                    int ParamValue; bool IsNum = Int32.TryParse(GlobalParams.dicConfig["CommType"], out ParamValue);
                    if (IsNum)
                    {
                        MachineAttribute.CommType = ParamValue;
                    }
                }
                else
                {
                    MachineAttribute.CommType = 0;
                }

                // Only the exact text "Y" turns this flag on. Lowercase "y" or "Yes" leave it
                // false, and the same rule holds for every Y-flag in this method.
                if (GlobalParams.dicConfig.ContainsKey("IsContinuousBatch"))
                {
                    MachineAttribute.IsContinuousBatch = GlobalParams.dicConfig["IsContinuousBatch"] == "Y" ? true : false;
                }
                else
                {
                    MachineAttribute.IsContinuousBatch = false;
                }

                // When LineNo is absent or empty, MachineAttribute.Lines keeps whatever value it
                // already had.
                if (GlobalParams.dicConfig.ContainsKey("LineNo") && GlobalParams.dicConfig["LineNo"].Length > 0)
                {
                    // Empty entries are dropped. For example, "1,2," gives two lines. The number
                    // of lines decides single-line or multi-line layout throughout the template
                    // setup.
                    string[] LineNoList = GlobalParams.dicConfig["LineNo"].ToString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                    //当有多条线共用一台PC时
                    MachineAttribute.Lines = new string[LineNoList.Length];
                    for (int i = 0; i < MachineAttribute.Lines.Length; i++)
                    {
                        MachineAttribute.Lines[i] = LineNoList[i];
                    }
                }

                // UseModbusInterface has no else branch, so a missing key leaves the previous
                // value in place rather than resetting it to false.
                if (GlobalParams.dicConfig.ContainsKey("UseModbusInterface"))
                {
                    MachineAttribute.UseModbusInterface = GlobalParams.dicConfig["UseModbusInterface"] == "Y" ? true : false;
                }

                // HostScaleType is rebuilt as a new list on every call. A missing ScaleType leaves
                // it empty, and no host scale panel is then opened in OnApplyTemplate.
                MachineAttribute.HostScaleType = new List<ControllerLib.Business.Component.AttributeNotify.ScaleSettingType>();
                if (GlobalParams.dicConfig.ContainsKey("ScaleType"))
                {
         
                    // One ScaleSettingType is built per character of ScaleType, numbered from 1.
                    // For example, "PPT" gives scales 1 and 2 as powder (PL true) and scale 3 as
                    // not powder. The later per-scale flags are read at the same character
                    // position.
                    for (int i = 0; i < GlobalParams.dicConfig["ScaleType"].Length; i++)
                    {
                        //秤类型 T-液 P-粉
                        MachineAttribute.ScaleType = GlobalParams.dicConfig["ScaleType"];
                        // A new setting object is made per character. Any flag not set from a
                        // per-position string keeps the ScaleSettingType default.
                        ControllerLib.Business.Component.AttributeNotify.ScaleSettingType scaleType = new ControllerLib.Business.Component.AttributeNotify.ScaleSettingType();
                        // This defaults to two decimals for up to four scales. A configured
                        // DecimalDigit such as "2-3-1" replaces it. Scales beyond the list keep
                        // the type's default digit count.
                        string[] decimalDigit = new string[] { "2", "2", "2", "2" };
                        // The DecimalDigit value is split again for every scale. A value with
                        // fewer parts than scales leaves the later scales at the type default.
                        if (GlobalParams.dicConfig.ContainsKey("DecimalDigit"))
                        {
                            decimalDigit = GlobalParams.dicConfig["DecimalDigit"].Split('-');
                        }
                        // Scale numbers start at 1. With ScaleType "PT", scale 1 has PL true and
                        // scale 2 has PL false.
                        scaleType.ScaleNo = i + 1;
                        scaleType.PL = GlobalParams.dicConfig["ScaleType"][i] == 'P' ? true : false;
                        // Each flag string is read by position. Missing positions leave the flag
                        // at its default, so a shorter string only sets the first scales.
                        if (GlobalParams.dicConfig.ContainsKey("MiddleBucket") && GlobalParams.dicConfig["MiddleBucket"].Length > i)
                        {
                            scaleType.MiddleBucket = GlobalParams.dicConfig["MiddleBucket"][i] == 'Y' ? true : false;
                        }
                        if (GlobalParams.dicConfig.ContainsKey("BlankingWay") && GlobalParams.dicConfig["BlankingWay"].Length > i)
                        {
                            scaleType.BlankingWay = GlobalParams.dicConfig["BlankingWay"][i] == 'Y' ? true : false;
                        }
                        if (GlobalParams.dicConfig.ContainsKey("SamePipeline") && GlobalParams.dicConfig["SamePipeline"].Length > i)
                        {
                            scaleType.SamePipeline = GlobalParams.dicConfig["SamePipeline"][i] == 'Y' ? true : false;
                        }
                        if (decimalDigit.Count() > i)
                        {
                            // int.Parse throws on a non-numeric part. For example, DecimalDigit
                            // "2-x" makes the second scale throw, so it and every setting read
                            // after it are skipped.
                            scaleType.DecimalDigit = int.Parse(decimalDigit[i]);
                        }
                        MachineAttribute.HostScaleType.Add(scaleType);
                      
                    }

                }
                // RubberScaleExist feeds both the machine type choice, where RubberMachine is
                // picked when it is set without automatic or high-mixer control, and the rubber
                // layout in OnApplyTemplate.
                if (GlobalParams.dicConfig.ContainsKey("RubberScaleExist"))
                {
                    MachineAttribute.ExistRubberScale = GlobalParams.dicConfig["RubberScaleExist"] == "Y" ? true : false;
                }
                else
                {
                    MachineAttribute.ExistRubberScale = false;
                }

                // Neither moving flag is reset when its key is missing. Both keep earlier values.
                if (GlobalParams.dicConfig.ContainsKey("IsMovingRubber"))
                {
                    MachineAttribute.IsMovingRubber = GlobalParams.dicConfig["IsMovingRubber"] == "Y" ? true : false;
                }
                if (GlobalParams.dicConfig.ContainsKey("IsMovingConveyor"))
                {
                    MachineAttribute.IsMovingConveyor = GlobalParams.dicConfig["IsMovingConveyor"] == "Y" ? true : false;
                }
                // When IsMovingRubber is set, the rubber conveyor is always off, whatever
                // RubberConveyorExist says.
                if (!MachineAttribute.IsMovingRubber && GlobalParams.dicConfig.ContainsKey("RubberConveyorExist"))
                {
                    // Example: IsMovingRubber "Y" with RubberConveyorExist "Y" still gives
                    // ExistRubberConveyor false.
                    MachineAttribute.ExistRubberConveyor = GlobalParams.dicConfig["RubberConveyorExist"] == "Y" ? true : false;
                }
                else
                {
                    MachineAttribute.ExistRubberConveyor = false;
                }

                if (GlobalParams.dicConfig.ContainsKey("ManualScaleConfig"))
                {
                    // The format is "flag-commtype". For example, "Y-2" enables the manual scale
                    // with comm type 2. Both parts must be present, or indexing throws into the
                    // catch and the remaining settings are skipped.
                    var configs = GlobalParams.dicConfig["ManualScaleConfig"].ToString().Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);

                    // ManualScaleUse selects the manual rubber mode in OnApplyTemplate and in
                    // Action's barcode routing, but only when RubberOnlyScan is false.
                    MachineAttribute.ManualScaleUse = configs[0] == "Y" ? true : false;
                    MachineAttribute.ManualScaleCommType = Convert.ToInt32(configs[1]);
                }

                // ScaleCOM is stored as raw text, with no parsing or check here.
                if (GlobalParams.dicConfig.ContainsKey("ScaleCOM"))
                    MachineAttribute.ScaleCOM = GlobalParams.dicConfig["ScaleCOM"];

                // RubberOnlyScan takes priority over ManualScaleUse everywhere it is tested.
                if (GlobalParams.dicConfig.ContainsKey("RubberOnlyScan"))
                    MachineAttribute.RubberOnlyScan = GlobalParams.dicConfig["RubberOnlyScan"] == "Y" ? true : false;

                // A missing UseAutomaticControl key gives false, which together with the
                // high-mixer flag decides ProcessMachine versus the other machine types.
                if (GlobalParams.dicConfig.ContainsKey("UseAutomaticControl"))
                {
                    MachineAttribute.UseAutomaticControl = GlobalParams.dicConfig["UseAutomaticControl"] == "Y" ? true : false;
                }
                else
                {
                    MachineAttribute.UseAutomaticControl = false;
                }

                if (GlobalParams.dicConfig.ContainsKey("ChartXYMaximum"))
                {
                    // Each part goes through int.Parse. A value like "600,a" throws, and every
                    // later setting is skipped through the catch.
                    int[] ChartXYMaximum = Array.ConvertAll<string, int>(GlobalParams.dicConfig["ChartXYMaximum"].ToString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries), s => int.Parse(s));
                    // The six values are used only when exactly six are given, in this order: X
                    // length, Y1 max, Y2 max, X interval, Y1 interval, Y2 interval. For example,
                    // "600,200,100,60,20,10".
                    if (ChartXYMaximum.Count() == 6)
                    {
                        MachineAttribute.XLength = ChartXYMaximum[0];
                        MachineAttribute.YMax1 = ChartXYMaximum[1];
                        MachineAttribute.YMax2 = ChartXYMaximum[2];

                        MachineAttribute.XInterval = ChartXYMaximum[3];
                        MachineAttribute.YInterval1 = ChartXYMaximum[4];
                        MachineAttribute.YInterval2 = ChartXYMaximum[5];
                    }
                }
              
                if (GlobalParams.dicConfig.ContainsKey("FoolProofing"))
                {
                    // Empty entries are removed before counting. For example, "Y--1-N-10-Y" still
                    // splits into five parts.
                    string[] foolProofing = GlobalParams.dicConfig["FoolProofing"].ToString().Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                    // This needs exactly five dash-separated parts: enable flag, barcode check
                    // type, expiry required flag, bucket low gauge and bucket lock flag. For
                    // example, "Y-1-N-10-Y".
                    if (foolProofing.Count() == 5)
                    {
                        MachineAttribute.FoolProofing = foolProofing[0] == "Y" ? true : false;
                        MachineAttribute.BarcodeCheckingType = foolProofing[1].ToString();
                        MachineAttribute.MaterialNeedExpDate = foolProofing[2] == "Y" ? true : false;
                        // Convert.ToInt32 throws on a non-numeric gauge value, which abandons the
                        // rest of the settings.
                        MachineAttribute.BucketLowGaugeValue = Convert.ToInt32(foolProofing[3]);
                        MachineAttribute.BucketLock = foolProofing[4] == "Y" ? true : false;
                    }

                }
                // The value must split into exactly two parts on ':'. For example, "host:502"
                // gives host "host" and port 502.
                if (GlobalParams.dicConfig.ContainsKey("RS232ToNetIP") && GlobalParams.dicConfig["RS232ToNetIP"] != null
                    && GlobalParams.dicConfig["RS232ToNetIP"].Split(':').Count() == 2)
                {
                    // The value is split again for each part. Convert.ToInt32 on the port throws
                    // for non-numeric text, for example "host:abc".
                    MachineAttribute.RemoteIP = GlobalParams.dicConfig["RS232ToNetIP"].Split(':')[0];
                    MachineAttribute.RemotePort = Convert.ToInt32(GlobalParams.dicConfig["RS232ToNetIP"].Split(':')[1]);
                }

                if (GlobalParams.dicConfig.ContainsKey("SendMQTT"))
                {
                    // SendMQTT is only stored here. No code shown in this control reads it.
                    MachineAttribute.SendMQTT = GlobalParams.dicConfig["SendMQTT"] == "Y" ? true : false;
                }
                else
                {
                    MachineAttribute.SendMQTT = false;
                }

                //高速称控制设置
                if (GlobalParams.dicConfig.ContainsKey("HighLowMixerConfig") && GlobalParams.dicConfig["HighLowMixerConfig"] != null)
                {
                    // The parts are: high-mixer flag, low-mixer flag, low-mixer batch and
                    // high-speed flag. For example, "Y-N-3-Y". A value with fewer than four parts
                    // is skipped.
                    string[] highLowMixerConfigs = GlobalParams.dicConfig["HighLowMixerConfig"].Split(new char[] { '-' });
                    // The count check only needs four or more parts. For example, "Y-N-3-Y-X" is
                    // accepted and the fifth part is ignored. Empty entries are kept, so "Y--3-Y"
                    // sets the low-mixer flag from an empty string, which gives false.
                    if (highLowMixerConfigs.Count() > 3)
                    {
                        MachineAttribute.UseHighMixerControl = highLowMixerConfigs[0] == "Y" ? true : false;
                        MachineAttribute.UseLowMixerControl = highLowMixerConfigs[1] == "Y" ? true : false;
                        // A non-numeric batch value, such as "Y-N-a-Y", throws here after the two
                        // flags above are already set, and isHighMixerSpeed keeps its old value.
                        MachineAttribute.LowMixerBatch = Convert.ToInt32(highLowMixerConfigs[2]);
                        MachineAttribute.isHighMixerSpeed = highLowMixerConfigs[3] == "Y" ? true : false;
                    }
                }

                if (GlobalParams.dicConfig.ContainsKey("BeltConveyorExist"))
                {
                    // BeltConveyorExist is one of the two conditions for showing the belting panel
                    // in OnApplyTemplate. The other is the template part being present.
                    MachineAttribute.BeltConveyorExist = GlobalParams.dicConfig["BeltConveyorExist"] == "Y" ? true : false;
                }
                else
                {
                    MachineAttribute.BeltConveyorExist = false;
                }

                if (GlobalParams.dicConfig.ContainsKey("QRCode"))
                {
                    // QRCodeIsShow keeps its previous value when the key is missing, since there
                    // is no else branch.
                    MachineAttribute.QRCodeIsShow = GlobalParams.dicConfig["QRCode"] == "Y" ? true : false;
                }

              
            }
            catch (Exception ex)
            {
            
                Log.GetIns().WriteErrorLog(ex, LogType.Display);
            }
        }

        private void P_IBReset_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

            

            // The confirmation uses FindResource, which throws when a key is missing. The catch
            // then logs the error and no reset is sent.
            try
            {

                // Each operator action resets the auto-logout countdown to its full length.
                Mtd.LogoutSecondsDefault = Mtd.LogoutSeconds;

                if (MessageBox.Show(Application.Current.FindResource("A600").ToString() + "?", Application.Current.FindResource("A601").ToString(), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    List<OperationLog> operationLogs = new List<OperationLog>();
                    string WorkOrderNo = "";
                    int CurrentBatch = 0;
                    // The order is fetched before Restart, so the log records the order and batch
                    // that were active before the reset.
                    if (CustomMachine != null && IsInProduction(false)) CustomMachine.GetCurrentWorkOrder(out WorkOrderNo, out CurrentBatch);

                    // The old state is read from the main run button through getRunState. It is an
                    // empty string if the button is missing or in an unmapped state.
                    OperationLog operationLog = new OperationLog() { Field = "W1490", OldValue = getRunState(false) };
                    operationLogs.Add(operationLog);

                    if (!string.IsNullOrEmpty(WorkOrderNo))
                    {
                        operationLog = new OperationLog() { Field = "W0108", OldValue = WorkOrderNo + "-" + CurrentBatch };
                        operationLogs.Add(operationLog);
                    }

                    // The log ends with a scale entry whose new value is a fixed braced key. The
                    // state and order entries before it describe the situation before the reset.
                    operationLog = new OperationLog() { Field = "Scale", NewValue = "{W1239}" };
                    operationLogs.Add(operationLog);

                    if (CustomMachine != null)
                    {
                        // Restart runs before the operation log is written. If Restart throws, the
                        // catch below skips the log.
                        CustomMachine.Restart(false);
                    }

                    // The log is written only after Restart returns, so a failed restart leaves no
                    // operation record.
                    CustomMachine.AddOperationLogs(MachineAttribute.UserName, "W1488", "W1489", operationLogs);
                }
            }
            catch (Exception ex)
            {
         
                // Exceptions from the dialog, Restart or logging all end here and are only logged.
                Log.GetIns().WriteErrorLog(ex, LogType.Display);
            }
            
        }

        /// <summary>
        /// 砍单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void P_IBZhongZhi_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                Mtd.LogoutSecondsDefault = Mtd.LogoutSeconds;

                //停止当前物料生产，将批次修改成已生产，自动跳到下一个工单批次执行

                string WorkOrderNo = "";
                int CurrentBatch = 0;
                // The order lookup runs with no in-production check, so an order is found whatever
                // state the run button is in.
                CustomMachine.GetCurrentWorkOrder(out WorkOrderNo, out CurrentBatch);
                // An empty order number stops the action before any confirmation, so the operator
                // is told no order is running.
                if (String.IsNullOrEmpty(WorkOrderNo))
                {
                    // TryFindResource returns null for a missing key, which selects the inline
                    // fallback text.
                    WMsgBox wMsgBox = new WMsgBox("ALARM", (Application.Current.TryFindResource("A597") == null ? "当前无正在生产的工单" : Application.Current.FindResource("A597").ToString()));
                    wMsgBox.ShowDialog();
                    return;
                }

                // The "+" binds tighter than "?:". The found resource text gets a "?" added, while
                // the fallback text is shown without one.
                if (MessageBox.Show(Application.Current.TryFindResource("A598") == null ? "确认执行" : Application.Current.FindResource("A598").ToString() + "?", "", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No) return;

                //操作日志
                List<OperationLog> operationLogs = new List<OperationLog>();
                // This action always logs three entries: the old run state, the order and batch,
                // and a fixed new-value key.
                OperationLog operationLog = new OperationLog() { Field = "W1490", OldValue = getRunState(false) };
                operationLogs.Add(operationLog);
                operationLog = new OperationLog() { Field = "W0108", OldValue = WorkOrderNo + "-" + CurrentBatch };
                operationLogs.Add(operationLog);
                operationLog = new OperationLog() { Field = "W1491", NewValue = "{W1241}" };
                operationLogs.Add(operationLog);

                // A local list is used here instead of the shared arrLog field. Both reach the
                // same readme log call.
                ArrayList logLines = new ArrayList();
                logLines.Add("点击砍单");
                Log.GetIns().WriteReadmeLog(logLines, LogType.Com, "Station");

                //批次变为连续批次，批次为当前批次，修改成已生产
                int TargetBatchNum = CustomMachine.UpdateWorkOrderBatch(true, 0);
                // The batch number returned by UpdateWorkOrderBatch is passed to UpdateWorkOrder.
                // The schedule refresh and the log come after, so both reflect the updated batch.
                CustomMachine.UpdateWorkOrder(WorkOrderNo, TargetBatchNum);

                //刷新工单数据
                CustomMachine.UpdateWorkOrderSchedule();

                //操作日志
                CustomMachine.AddOperationLogs(MachineAttribute.UserName, "W1488", "W1495", operationLogs);
            }
            catch (Exception ex)
            {
           
                // If any machine call above throws, the remaining calls and the operation log are
                // skipped.
                Log.GetIns().WriteErrorLog(ex, LogType.Display);
            }
        }
        /// <summary>
        /// 插单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void P_IBChaDan_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                Mtd.LogoutSecondsDefault = Mtd.LogoutSeconds;


                string WorkOrderNo = "";
                int CurrentBatch = 0;

                // The queue check runs before the current order check. With no waiting order, the
                // operator gets the A596 message even when an order is running.
                if (!CustomMachine.CanJumpOrderQueue())
                {
                    WMsgBox wMsgBox = new WMsgBox("ALARM", (Application.Current.TryFindResource("A596") == null ? "工单排程中无未生产工单" : Application.Current.FindResource("A596").ToString()));
                    wMsgBox.ShowDialog();
                    return;
                }

                // This handler also looks up the order without checking the run button state.
                CustomMachine.GetCurrentWorkOrder(out WorkOrderNo, out CurrentBatch);
                if (String.IsNullOrEmpty(WorkOrderNo))
                {
                    WMsgBox wMsgBox = new WMsgBox("ALARM", (Application.Current.TryFindResource("A597") == null ? "当前无正在生产的工单" : Application.Current.FindResource("A597").ToString()));
                    wMsgBox.ShowDialog();
                    return;
                }

                // The same confirmation expression as the finish handler, with the same "?" rule.
                if (MessageBox.Show(Application.Current.TryFindResource("A598") == null ? "确认执行" : Application.Current.FindResource("A598").ToString() + "?", "", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No) return;

                //操作日志
                List<OperationLog> operationLogs = new List<OperationLog>();
                OperationLog operationLog = new OperationLog() { Field = "W1490", OldValue = getRunState(false) };
                operationLogs.Add(operationLog);
                operationLog = new OperationLog() { Field = "W0108", OldValue = WorkOrderNo + "-" + CurrentBatch };
                operationLogs.Add(operationLog);
                operationLog = new OperationLog() { Field = "W1491", NewValue = "{W1240}" };
                operationLogs.Add(operationLog);

                arrLog = new ArrayList();
                arrLog.Add("点击插单");
                Log.GetIns().WriteReadmeLog(arrLog, LogType.Com, "Station");

                // The return value is not used further in this handler.
                int TargetBatchNum = CustomMachine.UpdateWorkOrderBatch(false, 0);
                 
                //插单优先级
                string ReferenceOrder = CustomMachine.GetJumpWorkOrderNo();
                // A blank reference order means there is nothing to jump ahead of. The else branch
                // then shows a message and returns before the operation log.
                if (!string.IsNullOrWhiteSpace(ReferenceOrder))
                {
                    // The running order number and the reference order are passed together, so the
                    // machine can reorder the two in the schedule.
                    CustomMachine.UpdateJumpState(WorkOrderNo, ReferenceOrder);

                    //刷新工单数据
                    CustomMachine.UpdateWorkOrderSchedule();

                    // The success message is shown after the schedule refresh and before the
                    // operation log is written.
                    WMsgBox wMsgBox = new WMsgBox("Message", (Application.Current.FindResource("A0047") == null ? "执行成功" : Application.Current.FindResource("A0047").ToString()));
                    wMsgBox.ShowDialog();
                }
                else
                {
                    WMsgBox wMsgBox = new WMsgBox("ALARM", (Application.Current.FindResource("A0045") == null ? "当前无正在生产的工单" : Application.Current.FindResource("A0045").ToString()));
                    wMsgBox.ShowDialog();
                    return;
                }


                //操作日志
                CustomMachine.AddOperationLogs(MachineAttribute.UserName, "W1488", "W1496", operationLogs);
            }
            catch (Exception ex)
            {
              
                Log.GetIns().WriteErrorLog(ex, LogType.Display);
            }
        }
        /// <summary>
        /// 启动按钮光电
        /// </summary>
        private void P_IBAM_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The logout countdown is refreshed before the state check, so even a click that does
            // nothing counts as activity.
            Mtd.LogoutSecondsDefault = Mtd.LogoutSeconds;
            if (CustomMachine != null)
            {
                // The AM toggle only runs while the main button is in SRunEnum.自动启动 or
                // SRunEnum.剂量启动. Other states are ignored without a message.
                if (MachineAttribute.SystemButtonRun == SRunEnum.自动启动 || MachineAttribute.SystemButtonRun == SRunEnum.剂量启动)
                {
                    List<OperationLog> operationLogs = new List<OperationLog>();
                    
                    OperationLog operationLog = new OperationLog() { Field = "W1490", OldValue = getRunState(false) };
                    // The logged new state is the flip of the old one, taken from the button
                    // before AM() runs. If the old state is W0510 it becomes W1254, and any other
                    // state becomes W0510.
                    operationLog.NewValue = operationLog.OldValue == "{W0510}" ? "{W1254}" : "{W0510}";
                    operationLogs.Add(operationLog);


                    // AM and the logging call sit outside any try block in this handler, so their
                    // exceptions are not caught here.
                    CustomMachine.AM();
                    //日志
                    CustomMachine.AddOperationLogs(MachineAttribute.UserName, "W1488", "W1497", operationLogs);
                }
            }

        }


        // Event names arrive as plain strings. Several cases read their arguments from
        // GlobalParams.dicGlobalEvent under the same key, so a sender must store that entry before
        // raising the event.
        public override void Event_ValueChanged(string sender)
        {
            
            try
            {
                switch (sender)
                {
                    case "WorkingParameter":
                        // The nested checks make sure the entry, its table and a non-null
                        // WorkOrderNo exist before ToString is called.
                        if (GlobalParams.dicGlobalEvent.ContainsKey("WorkingParameter") && GlobalParams.dicGlobalEvent["WorkingParameter"] != null
                            && GlobalParams.dicGlobalEvent["WorkingParameter"].ContainsKey("WorkOrderNo") && GlobalParams.dicGlobalEvent["WorkingParameter"]["WorkOrderNo"] != null)
                        {
                            string WorkOrderNo = GlobalParams.dicGlobalEvent["WorkingParameter"]["WorkOrderNo"].ToString();
                            // The formula is only reloaded when the shared event carries a
                            // non-null WorkOrderNo. Otherwise the event is ignored.
                            CustomMachine.UpdateFormulaDetail(WorkOrderNo);
                        }
                        break;
                    // BucketStock refreshes the list bound to PART_BucketStock.
                    case "BucketStock":
                        CustomMachine.UpdateBucketStockList();
                        break;
                    // RefreshWorkOrderList reloads the schedule bound to PART_WorkOrderlist.
                    case "RefreshWorkOrderList":
                        CustomMachine.UpdateWorkOrderSchedule();
                        break;
                    // RealTimeWorkOrder is ignored. This control writes that entry itself in
                    // CustomMachine_RefreshWorkOrder.
                    case "RealTimeWorkOrder":
                        break;
                    case "UpdateWorkOrderBatch":
                        // Both WorkOrderNo and TargetBatchNum must be present and non-null, or the
                        // event does nothing.
                        if (GlobalParams.dicGlobalEvent.ContainsKey("UpdateWorkOrderBatch") && GlobalParams.dicGlobalEvent["UpdateWorkOrderBatch"] != null
                            && GlobalParams.dicGlobalEvent["UpdateWorkOrderBatch"].ContainsKey("WorkOrderNo") && GlobalParams.dicGlobalEvent["UpdateWorkOrderBatch"]["WorkOrderNo"] != null
                            && GlobalParams.dicGlobalEvent["UpdateWorkOrderBatch"].ContainsKey("TargetBatchNum") && GlobalParams.dicGlobalEvent["UpdateWorkOrderBatch"]["TargetBatchNum"] != null)
                        {
                            // WorkOrderNo is read but only the batch number is passed to
                            // UpdateWorkOrderBatch.
                            string WorkOrderNo = GlobalParams.dicGlobalEvent["UpdateWorkOrderBatch"]["WorkOrderNo"].ToString();
                            // TargetBatchNum must be stored as a boxed Int32. Any other boxed type
                            // makes this unboxing cast throw.
                            int TargetBatchNum = (Int32)GlobalParams.dicGlobalEvent["UpdateWorkOrderBatch"]["TargetBatchNum"];

                            //变为连续批次，批次为当前批次，修改成已生产
                            int CurrentBatch = CustomMachine.UpdateWorkOrderBatch(true, TargetBatchNum);

                            //刷新工单数据
                            CustomMachine.UpdateWorkOrderSchedule();
                        }
                        break;
                    case "RefreshManualScaleConfig":
                        // ManualScale is dereferenced without a null check. This case assumes a
                        // manual scale was built.
                        CustomMachine.ManualScale.GetManualScaleConfigs();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Display);
            }

        }

        /// <summary>
        /// 当前工单发生变化 刷新软件内共享参数
        /// </summary>
        /// <param name="WorkOrder"></param>
        private void CustomMachine_RefreshWorkOrder(ControllerLib.Business.Model.WorkOrderModel WorkOrder)
        {
         
            // The handler publishes the machine's current order into the shared event table, and
            // it publishes a cleared snapshot when the order is null.
            try
            {
                // A non-null order with a null event table falls through to the reset branch,
                // whose first table access throws, so the catch logs the error.
                if (WorkOrder != null && GlobalParams.dicGlobalEvent != null)
                {

                    Hashtable configs = new Hashtable();
                    // Each snapshot stores WorkOrderNo, CurrentBatch and WorkOrderNos, so readers
                    // can rely on all three keys.
                    configs.Add("WorkOrderNo", WorkOrder.WorkOrderNo);
                    configs.Add("CurrentBatch", WorkOrder.CurrentBatch.ToString());
                    // WorkOrderNos joins every queued order number with commas. For example,
                    // orders A1 and B2 give "A1,B2". CurrentBatch is stored as a string, like the
                    // other shared values.
                    configs.Add("WorkOrderNos", string.Join(",", CustomMachine.listWorkOrders.Select(cworkorder => cworkorder.WorkOrderNo).ToArray()));

                    // Other modules read the shared event table by key, so the entry is replaced
                    // rather than merged. Readers always see a complete snapshot.
                    if (GlobalParams.dicGlobalEvent.ContainsKey("RealTimeWorkOrder"))
                    {
                        GlobalParams.dicGlobalEvent["RealTimeWorkOrder"] = configs;
                    }
                    else
                    {
                        GlobalParams.dicGlobalEvent.Add("RealTimeWorkOrder", configs);
                    }
                }
                else
                {
                    // The cleared snapshot keeps the same three keys with empty text and "0", so
                    // readers never miss a key.
                    Hashtable config = new Hashtable();
                    config.Add("WorkOrderNo", "");
                    config.Add("WorkOrderNos", "");
                    config.Add("CurrentBatch", "0");

                    if (GlobalParams.dicGlobalEvent.ContainsKey("RealTimeWorkOrder"))
                    {
                        GlobalParams.dicGlobalEvent["RealTimeWorkOrder"] = config;
                    }
                    else
                    {
                        GlobalParams.dicGlobalEvent.Add("RealTimeWorkOrder", config);
                    }

                    // Losing the current order also replaces the scale metering entry with an
                    // empty table, clearing any scale states published earlier.
                    Hashtable configs = new Hashtable();
                    if (GlobalParams.dicGlobalEvent.ContainsKey("RealTimeScaleMetering"))
                    {
                        GlobalParams.dicGlobalEvent["RealTimeScaleMetering"] = configs;
                    }
                    else
                    {
                        GlobalParams.dicGlobalEvent.Add("RealTimeScaleMetering", configs);
                    }
                }
            }
            catch (Exception ex)
            {
               
                Log.GetIns().WriteErrorLog(ex, LogType.Display);
            }
        }
        private void CustomMachine_RefreshScaleMetering(List<KeyValuePair<int, bool>> ScaleMetering)
        {

            try
            {
                // The whole entry is rebuilt from the given list on each call. Scales missing from
                // the list disappear from the shared table.
                if (GlobalParams.dicGlobalEvent != null)
                {
                    Hashtable configs = new Hashtable();
                    foreach (var s in ScaleMetering)
                    {
                        // Scale numbers are stored as string keys with "1" or "0" values. For
                        // example, scale 2 metering gives "2" → "1".
                        if (!configs.Contains(s.Key)) configs.Add(s.Key.ToString(), s.Value ? "1" : "0");
                    }
                    // Replacing the entry gives readers a full new table rather than one being
                    // filled in step by step.
                    if (GlobalParams.dicGlobalEvent.ContainsKey("RealTimeScaleMetering"))
                    {
                        GlobalParams.dicGlobalEvent["RealTimeScaleMetering"] = configs;
                    }
                    else
                    {
                        GlobalParams.dicGlobalEvent.Add("RealTimeScaleMetering", configs);
                    }
                }
            }
            catch (Exception ex)
            {

                Log.GetIns().WriteErrorLog(ex, LogType.Display);
            }
        }

        // This records the button's state globally. Mixer clicks and the manual window are gated
        // on that value.
        private void P_Run_ccRunStateChange(SRunEnum sRun)
        {

            // This handler runs whenever the run button reports a new state. It does not depend on
            // a user click.
            try
            {

                Mtd.LogoutSecondsDefault = Mtd.LogoutSeconds;

                // P_Scale/manual window, AM and the mixer handlers all read this value, so they
                // follow the latest state the main button reports.
                MachineAttribute.SystemButtonRun = sRun;
            }
            catch (Exception ex)
            {
        
                Log.GetIns().WriteErrorLog(ex, LogType.Display);
            }
        }

        // The handler receives the state the button is switching into. Only SRunEnum.自动启动,
        // SRunEnum.清料 and SRunEnum.清料停止 do work, and the other cases break at once.
        private void P_Run_ccClick(SRunEnum sRun)
        {

            try
            {
                string WorkOrderNo = "";
                int CurrentBatch = 0;
                OperationLog operationLog;
                List<OperationLog> operationLogs = new List<OperationLog>();

                Mtd.LogoutSecondsDefault = Mtd.LogoutSeconds;
                switch (sRun)
                {
                    case SRunEnum.自动启动:
                        //写启用指令
                        arrLog = new ArrayList();
                        arrLog.Add("点击启动");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.Com, "Station");

                        // The SQL time check comes before everything else, so a failed check stops
                        // the start before any state changes.
                        if (!GlobalParams.SqlTime())
                        {
                            MessageBox.Show(Application.Current.FindResource("A635") == null ? "SQL服务异常，请重启电脑!" : Application.Current.FindResource("A635").ToString());
                            return;
                        }

                        // RunButtonDog returns a flag that has to be true for the start to go
                        // ahead. When false, the start is dropped with no message.
                        bool RunActive = GlobalParams.RunButtonDog();

                        // Start is refused while already loading or running. This stops a double
                        // click from starting twice.
                        if (RunActive && !CustomMachine.SystemState.Loading && !CustomMachine.SystemState.Running)
                        {
                            // The start log has fixed old and new keys. It is added only when the
                            // start is actually sent.
                            operationLog = new OperationLog() { Field = "W1491", OldValue = "{W0510}", NewValue = "{W0512}" };
                            operationLogs.Add(operationLog);
                            // Loading is set before SystemStart, so a second click that arrives
                            // during the start is turned away by the check above.
                            CustomMachine.SystemState.Loading = true;
                            CustomMachine.SystemStart();

                            //日志
                            CustomMachine.AddOperationLogs(MachineAttribute.UserName, "W1488", "W1498", operationLogs);
                        }
                        break;
                    // These states need no action on click.
                    case SRunEnum.剂量启动:
                        break;
                    case SRunEnum.暂停:

                        break;
                    // The 清料 case records the order, then sends Pause(true), then writes the log,
                    // so a Pause failure leaves no operation record.
                    case SRunEnum.清料:
                        // On this path the logged entry is "-0" when no order is in production,
                        // because there is no empty check here, unlike the reset handlers.
                        if (CustomMachine != null && IsInProduction(false)) CustomMachine.GetCurrentWorkOrder(out WorkOrderNo, out CurrentBatch);

                        operationLog = new OperationLog() { Field = "W0108", OldValue = WorkOrderNo + "-" + CurrentBatch };
                        operationLogs.Add(operationLog);

                        operationLog = new OperationLog() { Field = "W1491", OldValue = "{W0512}", NewValue = "{W0513}" };
                        operationLogs.Add(operationLog);

                        arrLog = new ArrayList();
                        arrLog.Add("点击暂停");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.Com, "Station");

                        // Pause(true) is sent from the 清料 state and Pause(false) from 清料停止. The
                        // two log entries record that transition from W0512 to W0513 and back.
                        CustomMachine.Pause(true);
                        //日志
                        CustomMachine.AddOperationLogs(MachineAttribute.UserName, "W1488", "W1499", operationLogs);


                        break;
                    // 清料停止 mirrors the 清料 case with Pause(false) and the reversed old and new
                    // keys.
                    case SRunEnum.清料停止:
                        if (CustomMachine != null && IsInProduction(false)) CustomMachine.GetCurrentWorkOrder(out WorkOrderNo, out CurrentBatch);

                        operationLog = new OperationLog() { Field = "W0108", OldValue = WorkOrderNo + "-" + CurrentBatch };
                        operationLogs.Add(operationLog);

                        operationLog = new OperationLog() { Field = "W1491", OldValue = "{W0513}", NewValue = "{W0512}" };
                        operationLogs.Add(operationLog);

                        arrLog = new ArrayList();
                        arrLog.Add("点击取消暂停");
                        Log.GetIns().WriteReadmeLog(arrLog, LogType.Com, "Station");

                        CustomMachine.Pause(false);

                        //日志
                        CustomMachine.AddOperationLogs(MachineAttribute.UserName, "W1488", "W1500", operationLogs);


                        break;
                    // The completed state is only shown on the button. Clicking it does nothing.
                    case SRunEnum.完成:
                        break;
                }
            }
            catch (Exception ex)
            {
        
                Log.GetIns().WriteErrorLog(ex, LogType.Display);
            }

        }

        // Subscribed in InitLoadControl. Batch changes are currently received without action.
        private void CustomMachine_WorkOrderBatchChange(string WorkOrderNo, int Batch)
        {

        }
        #region 实现IChange接口的方法
        /// <summary>
        /// 语言切换
        /// </summary>
        public override void IChangeLanguage()
        {
            // The language switch only runs when the base dictionary was found, the configuration
            // exists and it names a language.
            try
            {
                if (resourceLanguage != null && GlobalParams.dicConfig != null && GlobalParams.dicConfig.ContainsKey("Language"))
                {
                    // The last-applied language dictionary, whatever its language, is found by its
                    // marker key and removed before the new one is added, so dictionaries do not
                    // pile up.
                    ResourceDictionary langResource = this.GetThemeDictionary("AutoScaleResourcesDictionary_Language");
                    if (langResource != null)
                    {
                        // Remove old language.
                        Application.Current.Resources.MergedDictionaries.Remove(langResource);
                    }


                    // Instantiate ResourceDictionary for WPF.
                    if (GlobalParams.dicConfig.ContainsKey("Language") && GlobalParams.dicLanguages != null && GlobalParams.dicLanguages.ContainsKey(GlobalParams.dicConfig["Language"]))
                    {
                        // The language table is looked up by the configured language name. An
                        // unknown name leaves the old dictionary removed and adds no new one.
                        Hashtable LanguageConfig = GlobalParams.dicLanguages[GlobalParams.dicConfig["Language"]];
                        if (LanguageConfig != null)
                        {
                            // The new dictionary is built fresh on every switch and added whole at
                            // the end, so lookups never see half-translated content.
                            ResourceDictionary Languageresources = new ResourceDictionary();
                            // This marker key lets the next switch find this dictionary and remove
                            // it.
                            Languageresources.Add("AutoScaleResourcesDictionary_Language", "ChangeLanguage");

                            // Every base key gets a value: the configured translation if one
                            // exists, otherwise the base text. The base dictionary's own marker
                            // key is left out, so this dictionary is never found as the base.
                            foreach (var languageKey in resourceLanguage.Keys)
                            {
                                //报警信息
                                if (LanguageConfig.ContainsKey(languageKey.ToString()))
                                {
                                    //读取新LanguageConfig，添加到Resources中
                                    Languageresources.Add(languageKey, LanguageConfig[languageKey.ToString()]);

                                    //重置报警信息字典
                                    if (AlarmLanguage != null)
                                    {
                                        // Alarm texts held per server are updated in place, so the
                                        // machine sees the new language without rebuilding.
                                        foreach (var alarmTexts in AlarmLanguage.Values)
                                        {
                                            // Only codes already present for a server are
                                            // replaced, so a translation never adds alarm codes
                                            // that the server did not report.
                                            if (alarmTexts != null && alarmTexts.ContainsKey(languageKey.ToString()))
                                            {
                                                alarmTexts[languageKey.ToString()] = LanguageConfig[languageKey.ToString()].ToString();
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    //如果配置中不存在该键值且不是资源文件中存在的键
                                    if (languageKey.ToString() != "AutoScaleResourcesDictionary")
                                    {
                                        // Keys with no translation keep the base text, so every
                                        // resource key the template uses stays resolvable after
                                        // the switch.
                                        Languageresources.Add(languageKey, resourceLanguage[languageKey.ToString()]);
                                    }

                                }
                            }
                            // Being added last puts this dictionary ahead of the earlier merged
                            // dictionaries for shared keys, so the translations win.
                            Application.Current.Resources.MergedDictionaries.Add(Languageresources);

                            // The machine is told to refresh its own texts after the application
                            // resources have been switched.
                            CustomMachine.ChangeLanguage();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, LogType.Display);
            }
        }
        // This looks up a merged dictionary by key and takes no further action with it.
        private void ChangeLanguage(string Language)
        {
            ResourceDictionary skin = GetThemeDictionary(Language);
            if (skin != null)
            {
            }
        }
        // InitLoadLanguage fills AlarmLanguage and extends the base language dictionary with alarm
        // descriptions from the OPC configuration. It runs once, before the machine is built.
        private void InitLoadLanguage()
        {
            try
            {
                // The base dictionary is the one carrying the "AutoScaleResourcesDictionary"
                // marker key. The static constructor merges it into the application resources.
                resourceLanguage = GetThemeDictionary("AutoScaleResourcesDictionary");
                //Init Alarm Language
                if (opcServices != null && AlarmLanguage != null && resourceLanguage != null)
                {
                    // Only servers of the configured comm type, plus server 1000, supply alarm
                    // texts.
                    var servers = opcServices.Where(ct => ct.CommType == MachineAttribute.CommType || ct.Num == 1000);
                    foreach (Opc.Ua.Reference.Client.Device.Server server in servers)
                    {
                        // Only groups named exactly "Alarm" contribute texts. A server may have
                        // several such groups, and they are all walked.
                        List<Group> alarm = server.Groups.Where(g => g.Name == "Alarm").ToList<Group>();

                        if (alarm != null)
                        {
                            Dictionary<string, string> DicLanguage = null;
                            // Servers already present keep their map and get new codes added. A
                            // new server gets a fresh map registered under its number.
                            if (AlarmLanguage.ContainsKey(server.Num))
                            {
                                DicLanguage = AlarmLanguage[server.Num];
                            }
                            else
                            {
                                DicLanguage = new Dictionary<string, string>();
                                AlarmLanguage.Add(server.Num, DicLanguage);
                            }


                            foreach (Group g in alarm)
                            {
                                if (g.Items != null && g.Items.Count > 0)
                                {
                                    foreach (var item in g.Items)
                                    {
                                        // Items with a blank language code or a blank description
                                        // are skipped, so every stored entry has both a usable key
                                        // and text.
                                        if (!string.IsNullOrWhiteSpace(item.LanguageCode) && !string.IsNullOrWhiteSpace(item.Description))
                                        {

                                            // The first description for a language code wins, both
                                            // per server and in the base dictionary. Later
                                            // duplicates are ignored.
                                            if (!DicLanguage.ContainsKey(item.LanguageCode))
                                            {
                                                DicLanguage.Add(item.LanguageCode, item.Description);
                                            }
                                            if (!resourceLanguage.Contains(item.LanguageCode))
                                            {
                                                // This adds to the merged base dictionary itself, so
                                                // the alarm codes become resource keys for the whole
                                                // application and are carried into every later
                                                // language switch.
                                                resourceLanguage.Add(item.LanguageCode, item.Description);
                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Display);
            }


        }

        // The lookup scans only the application's top-level merged dictionaries, in order. Keys in
        // nested merged dictionaries are not found.
        private ResourceDictionary GetThemeDictionary(string LanguageType)
        {
            // The first merged dictionary that contains the key is returned, or null if none does.
            return (from dict in System.Windows.Application.Current.Resources.MergedDictionaries
                    where dict.Contains(LanguageType)
                    select dict).FirstOrDefault();

        }
        #endregion
        #region 多线程操作
        // ReadThread runs on the worker thread started in OnApplyTemplate. The outer try catches a
        // failure in the first check, and the inner try keeps the loop alive after later failures.
        private void ReadThread(object obj)
        {
            try
            {
                // TipFactoryTestDog returns true while the factory test state is active, and that
                // value drives the FactoryDog visibility bound in the template.
                bool active = AutoScale.CommonClass.GlobalParams.TipFactoryTestDog();
                // One check runs at once when the thread starts, so the flag is set before the
                // first 30-minute sleep.
                CustomMachine.SystemState.FactoryDog = active ? Visibility.Visible : Visibility.Collapsed;
                while (true)
                {
                    //每个30分钟判断一次
                    try
                    {
                        // The loop sleeps first and checks afterwards, so after the first check in
                        // the method, the next check runs 30 × 60 × 1000 = 1,800,000 ms (30
                        // minutes) later. The loop never exits, so the thread runs for the life of
                        // the process.
                        Thread.Sleep(30 * 60 * 1000);
                        // The check result and the visibility are refreshed in every cycle, so the
                        // notice disappears once the test state ends.
                        active = AutoScale.CommonClass.GlobalParams.TipFactoryTestDog();
                        CustomMachine.SystemState.FactoryDog = active ? Visibility.Visible : Visibility.Collapsed;
                        if (active)
                        {

                            // This runs on a background thread, so the dialog has to be marshalled
                            // to the UI dispatcher. BeginInvoke queues it and does not block this
                            // loop while the dialog is open.
                            Application.Current.Dispatcher.BeginInvoke(new Action(() => {

                                try
                                {
                                    // A new modal dialog is created every 30 minutes while the
                                    // test state lasts. Earlier dialogs are not closed by this
                                    // code.
                                    wMsgBoxDog = new WMsgBox("系统状态", "厂内试机中");
                                    wMsgBoxDog.ShowDialog();
                                }
                                catch(Exception ex)
                                {
                                    Log.GetIns().WriteErrorLog(ex, LogType.Display);
                                }

                            }));
                            

                        }


                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex, LogType.Display);
                    }

                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Display);
            }

        }

        #endregion
        #region 外部扩展调用的方法
        /// <summary>
        /// 扩展方法
        /// </summary>
        /// <param name="args">不定参数</param>
        /// <returns></returns>
        public override Object Action(params object[] args)
        {
            // Action always returns null. Its only effects are the UI changes and machine calls
            // made inside the dispatched delegate.
            try
            {


                // Callers may be on any thread. Invoke runs the action on the UI thread and blocks
                // until it finishes, so the method returns only after the UI has been updated. It
                // always returns null.
                Dispatcher.Invoke
                (
                    new Action(() =>
                    {
                        if (args != null && args.Count() > 0)
                        {
                            // The first argument names the action. The remaining arguments are not
                            // read by any branch shown here.
                            string ACTION = args[0].ToString();
                            if (ACTION == "Login" || ACTION == "Logout")
                            {
                                // The user name is taken from the shared login table. A missing
                                // table or key clears the stored and displayed name.
                                if(GlobalParams.dicLoginUser != null && GlobalParams.dicLoginUser.ContainsKey("UserName"))
                                {
                                    MachineAttribute.UserName = GlobalParams.dicLoginUser["UserName"];
                                    if (pUserName != null) pUserName.Text = GlobalParams.dicLoginUser["UserName"];
                                }
                                else
                                {
                                    MachineAttribute.UserName = "";
                                    // pUserName has no null check on this branch, unlike the login
                                    // branch above.
                                    pUserName.Text = "";
                                }

                            
                                //配料控制按钮
                                p_IBReset.Visibility = Visibility.Hidden;
                                p_IBChaDan.Visibility = Visibility.Hidden;
                                p_IBZhongZhi.Visibility = Visibility.Hidden;
                                p_IBAM.Visibility = Visibility.Hidden;

                                // The four buttons were hidden just above. Each is shown again
                                // only when the user's MI1001 menu entry carries the matching role
                                // number.
                                if (GlobalParams.authList != null)
                                {
                                    // MI10 is the parent menu entry. Its children MI1001 and
                                    // MI1002 are read below, and a missing parent leaves every
                                    // button hidden.
                                    var pManulProduction = GlobalParams.authList.Where(mn => mn.MenuNo == "MI10").FirstOrDefault();
                                    if (pManulProduction != null && pManulProduction.menuParamModels != null)
                                    {
                                        //小手动生产   磅秤状态按钮隐藏显示
                                        var pSmallManulProduction = pManulProduction.menuParamModels.Where(mn => mn.MenuNo == "MI1001").FirstOrDefault();
                                        //配料按钮隐藏显示
                                        var pBatchingButton = pManulProduction.menuParamModels.Where(mn => mn.MenuNo == "MI1002").FirstOrDefault();

                                        if (pBatchingButton != null && pBatchingButton.menuParamModels != null)
                                        {
                                            //配料员称显示隐藏
                                            var t = pBatchingButton.menuParamModels.Where(mn => mn.RoleNo == "Middle").Count();
                                            // A "Middle" role shows the relay weighing value on
                                            // all three scale controls. Its absence hides it on
                                            // all three, so the setting always follows the current
                                            // user.
                                            if (t > 0)
                                            {
                                                if (p_MainScale != null)
                                                {
                                                    p_MainScale.ShowRelayWeighingValue = Visibility.Visible;
                                                }
                                                if (p_AssistantScale != null)
                                                {
                                                    p_AssistantScale.ShowRelayWeighingValue = Visibility.Visible;
                                                }
                                                if (p_LiquidScale != null)
                                                {
                                                    p_LiquidScale.ShowRelayWeighingValue = Visibility.Visible;
                                                }
                                            }
                                            else
                                            {
                                                if (p_MainScale != null)
                                                {
                                                    p_MainScale.ShowRelayWeighingValue = Visibility.Hidden;
                                                }
                                                if (p_AssistantScale != null)
                                                {
                                                    p_AssistantScale.ShowRelayWeighingValue = Visibility.Hidden;
                                                }
                                                if (p_LiquidScale != null)
                                                {
                                                    p_LiquidScale.ShowRelayWeighingValue = Visibility.Hidden;
                                                }
                                            }
                                        }

                                        if (pSmallManulProduction != null && pSmallManulProduction.menuParamModels != null)
                                        {
                                            // Each role number unlocks one button. For example, a
                                            // user with "Reset" and "AM" sees the reset and AM
                                            // buttons but not the two order buttons.
                                            if (pSmallManulProduction.menuParamModels.Where(mn => mn.RoleNo == "Reset").Count() > 0)
                                            {
                                                p_IBReset.Visibility = Visibility.Visible;
                                            }
                                            if (pSmallManulProduction.menuParamModels.Where(mn => mn.RoleNo == "Switch").Count() > 0)
                                            {
                                                p_IBChaDan.Visibility = Visibility.Visible;
                                            }

                                            if (pSmallManulProduction.menuParamModels.Where(mn => mn.RoleNo == "Finish").Count() > 0)
                                            {
                                                p_IBZhongZhi.Visibility = Visibility.Visible;
                                            }

 
                                            if (pSmallManulProduction.menuParamModels.Where(mn => mn.RoleNo == "AM").Count() > 0)
                                            {
                                                p_IBAM.Visibility = Visibility.Visible;
                                            }
                                        }
                                    }
                                }
                            }
                            // The rubber monitor opens only when a rubber scale is configured and
                            // the machine has a weighing rubber scale. Each check writes its own
                            // readme log line.
                            if (ACTION == "RubberMonitor")
                            {

                                arrLog = new ArrayList();

                                arrLog.Add("判断打开胶料秤分屏");

                                Log.GetIns().WriteReadmeLog(arrLog, LogType.Com, "Monitor");
 
                                if (MachineAttribute.ExistRubberScale)
                                {
                                    arrLog = new ArrayList();

                                    arrLog.Add("存在胶料称");

                                    Log.GetIns().WriteReadmeLog(arrLog, LogType.Com, "Monitor");

                                    if (CustomMachine != null && CustomMachine.RubberScale != null)
                                    {
                                        arrLog = new ArrayList();

                                        arrLog.Add("开始弹出分屏");

                                        Log.GetIns().WriteReadmeLog(arrLog, LogType.Com, "Monitor");

                                        // ShowRubberScaleWindow still needs a second screen. With
                                        // one screen, it only logs.
                                        ShowRubberScaleWindow();
                                    }
                                    else
                                    {
                                        arrLog = new ArrayList();

                                        arrLog.Add("胶料称和控制程序为空");

                                        Log.GetIns().WriteReadmeLog(arrLog, LogType.Com, "Monitor");
                                    }

                                }


                            }
                            //输入胶料料筒号 ACTION[1]:料筒号 
                            if (ACTION == "InputBarcode")
                            {

                                // Barcode input goes to whichever rubber mode is active, in the
                                // same priority as the template setup: scan, then manual scale,
                                // then rubber scale.
                                if (MachineAttribute.ExistRubberScale)
                                {
                                    if (MachineAttribute.RubberOnlyScan)
                                    {
                                        if (CustomMachine != null && CustomMachine.RubberScaleScan != null)
                                        {
                                            CustomMachine.RubberScaleScan.ShowManualInputBarcode();
                                        }
                                    }
                                    else if (MachineAttribute.ManualScaleUse)
                                    {
                                        if (CustomMachine != null && CustomMachine.ManualScale != null)
                                        {
                                            CustomMachine.ManualScale.ShowManualInputBarcode();
                                        }
                                    }
                                    else
                                    {
                                        if (CustomMachine != null && CustomMachine.RubberScale != null)
                                        {
                                            CustomMachine.RubberScale.ShowManualInputBarcode();
                                        }
                                    }

                                }

                            }
                            // Exit disposes the machine. The control's own background thread is
                            // not stopped here.
                            if (ACTION == "Exit")
                            {
                                if (CustomMachine != null)
                                {
                                    // Disposing the machine on Exit runs on the UI thread because
                                    // of the Invoke above.
                                    CustomMachine.Dispose();
                                }
                            }


                        }

                    }
                        )
                );
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Display);
            }

            // The dispatched work has already finished, because Invoke blocks, so a caller may act
            // on the updated UI as soon as this returns.
            return null;
        }
        #endregion


        // This is subscribed in OnApplyTemplate but does nothing. Mixer button state changes are
        // therefore not stored in MachineAttribute.SystemButtonRun.
        private void P_MixerRun_ccRunStateChange(SRunEnum sRun)
        {

        }

        private void P_MixerRun_ccClick(SRunEnum sRun)
        {

            try
            {
                Mtd.LogoutSecondsDefault = Mtd.LogoutSeconds;
                // Mixer start is only accepted while the main run button is in the 清料 state. In
                // any other state, clicks are ignored and nothing is logged.
                if (CustomMachine != null && MachineAttribute.SystemButtonRun == SRunEnum.清料)
                {
                    // Only SRunEnum.自动启动 sends a command. Every other case exists only to make the
                    // handled states explicit.
                    switch (sRun)
                    {
                        case SRunEnum.自动启动:

                            List<OperationLog> operationLogs = new List<OperationLog>();
                            // The mixer start log uses fixed old and new keys and is written after
                            // MixerStart returns.
                            OperationLog operationLog = new OperationLog() { Field = "W1491", OldValue = "{W0510}", NewValue = "{W0512}" };
                            operationLogs.Add(operationLog);

                            // Index 0, 1 and 2 select the first, second and third mixer. Only
                            // mixer 0 writes an operation log on start and on reset.
                            CustomMachine.MixerStart(0);
                            CustomMachine.AddOperationLogs(MachineAttribute.UserName, "W1488", "W1501", operationLogs);
                            break;
                        case SRunEnum.剂量启动:
                            break;
                        case SRunEnum.暂停:

                            break;
                        case SRunEnum.清料:

                            break;
                        case SRunEnum.清料停止:

                            break;
                        case SRunEnum.完成:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Display);
            }
        }

        private void P_MixerReset_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

            try
            {
                Mtd.LogoutSecondsDefault = Mtd.LogoutSeconds;
                // The mixer reset asks the same confirmation as the main reset, using resource
                // keys A600 and A601.
                if (MessageBox.Show(Application.Current.FindResource("A600").ToString() + "?", Application.Current.FindResource("A601").ToString(), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    List<OperationLog> operationLogs = new List<OperationLog>();
                    string WorkOrderNo = "";
                    int CurrentBatch = 0;
                    // The order is read from the main run button's state, not the mixer's, because
                    // IsInProduction is called with false.
                    if (CustomMachine != null && IsInProduction(false)) CustomMachine.GetCurrentWorkOrder(out WorkOrderNo, out CurrentBatch);

                    OperationLog operationLog = new OperationLog() { Field = "W1490", OldValue = getRunState(false) };
                    operationLogs.Add(operationLog);

                    if (!string.IsNullOrEmpty(WorkOrderNo))
                    {
                        operationLog = new OperationLog() { Field = "W0108", OldValue = WorkOrderNo + "-" + CurrentBatch };
                        operationLogs.Add(operationLog);
                    }

                    operationLog = new OperationLog() { Field = "W1491", NewValue = "{W1239}" };
                    operationLogs.Add(operationLog);

                    if (CustomMachine != null)
                    {
                        // Index 0 resets the first mixer. The log below is written after the
                        // reset, so a failed reset leaves no record.
                        CustomMachine.MixerReset(0);
                    }
                    CustomMachine.AddOperationLogs(MachineAttribute.UserName, "W1488", "W1502", operationLogs);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.Display);
            }
        }

        private void P_MixerRun1_ccRunStateChange(SRunEnum sRun)
        {

        }

        // Mixer 1 start follows the same 清料 gate as mixer 0 but writes no operation log.
        private void P_MixerRun1_ccClick(SRunEnum sRun)
        {

            try
            {
                Mtd.LogoutSecondsDefault = Mtd.LogoutSeconds;
                if (CustomMachine != null && MachineAttribute.SystemButtonRun == SRunEnum.清料)
                {
                    switch (sRun)
                    {
                        case SRunEnum.自动启动:
                            CustomMachine.MixerStart(1);
                            break;
                        case SRunEnum.剂量启动:
                            break;
                        case SRunEnum.暂停:

                            break;
                        case SRunEnum.清料:

                            break;
                        case SRunEnum.清料停止:

                            break;
                        case SRunEnum.完成:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
           
                Log.GetIns().WriteErrorLog(ex, LogType.Display);
            }
        }

        private void P_MixerReset1_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

            try
            {
                Mtd.LogoutSecondsDefault = Mtd.LogoutSeconds;
                // Mixer 1 reset confirms and then resets. No operation log is written for this
                // mixer.
                if (MessageBox.Show(Application.Current.FindResource("A600").ToString() + "?", Application.Current.FindResource("A601").ToString(), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    if (CustomMachine != null)
                    {
                        CustomMachine.MixerReset(1);
                    }
                }
            }
            catch (Exception ex)
            {
               
                Log.GetIns().WriteErrorLog(ex, LogType.Display);
            }
        }

        private void P_MixerRun2_ccRunStateChange(SRunEnum sRun)
        {

        }

        // Mixer 2 start is handled like mixer 1, with index 2.
        private void P_MixerRun2_ccClick(SRunEnum sRun)
        {

            try
            {
                Mtd.LogoutSecondsDefault = Mtd.LogoutSeconds;
                if (CustomMachine != null && MachineAttribute.SystemButtonRun == SRunEnum.清料)
                {
                    switch (sRun)
                    {
                        case SRunEnum.自动启动:
                            CustomMachine.MixerStart(2);
                            break;
                        case SRunEnum.剂量启动:
                            break;
                        case SRunEnum.暂停:

                            break;
                        case SRunEnum.清料:

                            break;
                        case SRunEnum.清料停止:

                            break;
                        case SRunEnum.完成:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
             
                Log.GetIns().WriteErrorLog(ex, LogType.Display);
            }
        }

        private void P_MixerReset2_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

            try
            {
                Mtd.LogoutSecondsDefault = Mtd.LogoutSeconds;
                // Mixer 2 reset is handled like mixer 1, with index 2.
                if (MessageBox.Show(Application.Current.FindResource("A600").ToString() + "?", Application.Current.FindResource("A601").ToString(), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    if (CustomMachine != null)
                    {
                        CustomMachine.MixerReset(2);
                    }
                }
            }
            catch (Exception ex)
            {
          
                Log.GetIns().WriteErrorLog(ex, LogType.Display);
            }
        }

        // One handler serves SystemState and the first mixer's property object. A change named
        // Auto or Remote from either source is logged the same way.
        private void SystemState_ValueChange(string propertyName, object Value)
        {
            try
            {
                string WorkOrderNo = "";
                int CurrentBatch = 0;
                // The order lookup runs for every property change, even those that produce no log.
                if (CustomMachine != null && IsInProduction(false)) CustomMachine.GetCurrentWorkOrder(out WorkOrderNo, out CurrentBatch);


                //操作日志
                List<OperationLog> operationLogs = new List<OperationLog>();
                // nameof compares against the property names, so renaming Auto or Remote on
                // SystemState keeps these branches in step. Other properties produce no log, and
                // the count check below skips the write.
                if (propertyName == nameof(CustomMachine.SystemState.Auto))
                {
                    // For Auto changes the state is read from the mixer run button (true). For
                    // Remote changes it is read from the main run button.
                    OperationLog operationLog = new OperationLog() { Field = "W1490", OldValue = getRunState(true) };
                    // The state entry for Auto changes comes from the mixer run button, so it is
                    // an empty string when that part is missing.
                    operationLogs.Add(operationLog);
                    if (!string.IsNullOrEmpty(WorkOrderNo))
                    {
                        operationLog = new OperationLog() { Field = "W0108", OldValue = WorkOrderNo + "-" + CurrentBatch };
                        operationLogs.Add(operationLog);
                    }


                    // The old value is inferred as the opposite of the new bool, so this assumes
                    // the event fires only on a real toggle. Value must be a bool, or the cast
                    // throws into the catch.
                    operationLog = new OperationLog() { Field = "MixerScale", OldValue = !(bool)Value ? "{W1252}" : "{W1255}", NewValue = (bool)Value ? "{W1252}" : "{W1255}" };
                    operationLogs.Add(operationLog);
                }
                else if(propertyName == nameof(CustomMachine.SystemState.Remote))
                {
                    OperationLog operationLog = new OperationLog() { Field = "W1490", OldValue = getRunState(false) };
                    operationLogs.Add(operationLog);
                    if (!string.IsNullOrEmpty(WorkOrderNo))
                    {
                        operationLog = new OperationLog() { Field = "W0108", OldValue = WorkOrderNo + "-" + CurrentBatch };
                        operationLogs.Add(operationLog);
                    }


                    // The Remote entry uses a different second key from the Auto entry. For
                    // example, Value true gives new value {W1252} and old value {W1253}.
                    operationLog = new OperationLog() { Field = "Scale", OldValue = !(bool)Value ? "{W1252}" : "{W1253}", NewValue = (bool)Value ? "{W1252}" : "{W1253}" };
                    operationLogs.Add(operationLog);
                }

                // A single write covers whichever branch ran. Unmatched property names produce an
                // empty list, and nothing is written.
                if(operationLogs.Count > 0) CustomMachine.AddOperationLogs(MachineAttribute.UserName, "W1488", "W1494", operationLogs);

            }
            catch (Exception ex)
            {
               
                Log.GetIns().WriteErrorLog(ex, LogType.Display);
            }
        }

        // The method maps the selected run button's state to a braced resource key for the
        // operation logs. isMixer picks the first mixer's button instead of the main one.
        private string getRunState(bool isMixer)
        {
            string RunState = string.Empty;
            // Dispatcher.Invoke blocks until the delegate finishes on the UI thread. That lets a
            // non-UI caller read the run button state and return it. If nothing matches, the
            // result stays an empty string.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    if (isMixer)
                    {
                        if (p_MixerRun != null)
                        {
                            // Each SRunEnum value maps to one braced key. The main and mixer
                            // branches use the same mapping.
                            switch (p_MixerRun.RunState)
                            {
                                case SRunEnum.自动启动:
                                    RunState = "{W0510}";
                                    break;
                                case SRunEnum.剂量启动:
                                    RunState = "{W0515}";
                                    break;
                                case SRunEnum.暂停:
                                    RunState = "{W0511}";
                                    break;
                                case SRunEnum.清料:
                                    RunState = "{W0512}";
                                    break;
                                case SRunEnum.清料停止:
                                    RunState = "{W0513}";
                                    break;
                                case SRunEnum.完成:
                                    RunState = "{W0514}";
                                    break;
                            }
                        }
                    }
                    else
                    {
                        if (p_Run != null)
                        {
                            switch (p_Run.RunState)
                            {
                                case SRunEnum.自动启动:
                                    RunState = "{W0510}";
                                    break;
                                case SRunEnum.剂量启动:
                                    RunState = "{W0515}";
                                    break;
                                case SRunEnum.暂停:
                                    RunState = "{W0511}";
                                    break;
                                case SRunEnum.清料:
                                    RunState = "{W0512}";
                                    break;
                                case SRunEnum.清料停止:
                                    RunState = "{W0513}";
                                    break;
                                case SRunEnum.完成:
                                    RunState = "{W0514}";
                                    break;
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
             
                    Log.GetIns().WriteErrorLog(ex, LogType.Display);
                }
            }));

            // The returned value is the string captured inside the dispatched delegate. When
            // called from the UI thread, Invoke runs that delegate directly before returning.
            return RunState;
        }

        // IsInProduction decides whether handlers look up the current order. Only a true result
        // leads to a GetCurrentWorkOrder call in the reset, manual and state-change logging paths.
        private bool IsInProduction(bool isMixer)
        {
            bool InProduction = false;
            // This is the same blocking dispatcher read as the run-state method. Only the pause
            // and the two clear states count as in production. Every other state, and a missing
            // button, returns false.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    if (isMixer)
                    {
                        if (p_MixerRun != null)
                        {
                            // SRunEnum.暂停, SRunEnum.清料 and SRunEnum.清料停止 all count as an order
                            // being active. For example, a button in SRunEnum.自动启动 returns false,
                            // so no order number is logged.
                            switch (p_MixerRun.RunState)
                            {
                                case SRunEnum.暂停:
                                case SRunEnum.清料:
                                case SRunEnum.清料停止:
                                    InProduction = true;
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    else
                    {
                        if (p_Run != null)
                        {
                            switch (p_Run.RunState)
                            {
                                case SRunEnum.暂停:
                                case SRunEnum.清料:
                                case SRunEnum.清料停止:
                                    InProduction = true;
                                    break;
                                default:
                                    break;
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                 
                    Log.GetIns().WriteErrorLog(ex, LogType.Display);
                }
            }));

            // The result is false unless the delegate set it, which also covers an exception
            // caught inside the delegate.
            return InProduction;
        }

    }

}
