/*
 * Starts the WPF application. It first makes sure only one copy runs, by checking other processes
 * with the same name and executable path and then taking a named mutex. It then shows a loading
 * window, deletes old log files listed in LogDirs.xml, loads the dongle, copies app settings into
 * static Mtd fields, loads the language dictionaries and menu list into GlobalParams, and checks
 * SQL Server. Only after all that does it point StartupUri at MainWindow.xaml. OnStartup raises
 * Startup before it calls RegisterEvents, so the global exception logging is hooked up only after
 * App_Startup has finished. LoadMenuData builds its menu from GlobalParams.dicConfig, so
 * LoadConfig must run before it.
 */
using AutoScale.CommonClass;
using Common;
using ComponentParts;
using MenuRole.Menu;
using MenuRole.MultiLanguage;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.Xml;

namespace AutoScale
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Holds the named mutex taken in App_Startup. Keeping it in a field keeps it referenced,
        /// and so owned, for the life of the App object rather than just one method call.
        /// </summary>
        private Mutex mutex;

        /// <summary>
        ///程序的入口
        /// </summary>
        public App()
        {
            // Application raises Startup from inside base.OnStartup, so App_Startup runs during
            // OnStartup and not when the constructor runs.
            this.Startup += new StartupEventHandler(App_Startup);
        }

        /// <summary>
        /// 程序启动时
        /// </summary>
        /// <param name="e"></param>
        protected override void OnStartup(StartupEventArgs e)
        {
            // App_Startup runs to completion inside this call, through the Startup event. Anything
            // it throws is handled by its own catch, because the handlers in RegisterEvents are
            // not yet attached.
            base.OnStartup(e);
            RegisterEvents();
        }

        /// <summary>
        /// 程序启动时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void App_Startup(object sender, StartupEventArgs e)
        {
            try
            {
                //只允许运行一个程序
                System.Diagnostics.Process current = System.Diagnostics.Process.GetCurrentProcess();
                // GetProcessesByName matches on process name only. The loop below narrows the
                // result to other processes started from this same executable file.
                System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcessesByName(current.ProcessName);
                foreach (System.Diagnostics.Process process in processes)
                {
                    if (process.Id != current.Id)
                    {
                        // Assembly.Location may use forward slashes, so they are turned into
                        // backslashes before comparing with the module path. A same-named exe in a
                        // different folder does not match. If reading another process's MainModule
                        // throws, the catch below shows the message and exits.
                        if (System.Reflection.Assembly.GetExecutingAssembly().Location.Replace("/", "\\") == process.MainModule.FileName)
                        {
                            System.Windows.MessageBox.Show("程序已打开", "P", MessageBoxButton.OK, MessageBoxImage.Hand);
                            // Environment.Exit ends the process at once, so the return after it is
                            // never reached.
                            Environment.Exit(0);
                            return;
                        }
                    }
                }
                bool ret;
                // This second guard works by name alone. ret is false when a mutex called
                // "AutoScale" already exists in the session, so a copy started from another folder
                // is stopped here as well.
                mutex = new Mutex(true, "AutoScale", out ret);
                if (!ret)
                {
                    System.Windows.MessageBox.Show("程序已打开", "", MessageBoxButton.OK, MessageBoxImage.Hand);
                    Environment.Exit(0);
                }
                //启动加载页
                GlobalParams.loading = new Loading();
                // The loading window is shown before the slow steps below, so the user sees it
                // while logs, dongle, settings, languages and menus load.
                GlobalParams.loading.Show();
                //清理过期日志
                ClearLogs();
                // 加载加密狗
                GlobalParams.InitLoadDog();
                //项目配置文件加载
                LoadConfig();
                // 多语言
                LoadMultilingual();
                // 菜单加载
                LoadMenuData();
                //检查数据库代码页是否正常
                if (!GlobalParams.SqlTime())
                {
                    // SQLServerStart is called only when SqlTime returns false. When the check
                    // passes, startup goes straight on to the main window.
                    GlobalParams.SQLServerStart();
                }
                // StartupUri is set last and only when nothing above threw. If any step throws,
                // the catch below logs it, shows the message and ends the process, as the dongle
                // check does, since no main window can open.
                Current.StartupUri = new Uri("MainWindow.xaml", UriKind.RelativeOrAbsolute);
            }
            catch (Exception ex)
            {
                //记录错误日志
                Log.GetIns().WriteErrorLog(ex, Log.LogType.OS);
                // Any exception that reaches here ends the process with exit code 0 after the user
                // closes the message box. The main window is never opened.
                System.Windows.MessageBox.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Hand);
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// 注册事件
        /// </summary>
        private void RegisterEvents()
        {
            try
            {
                // UI-thread exceptions are caught here. The two lines after it cover unobserved
                // Task exceptions and exceptions from any other thread. A failure to register is
                // ignored by the empty catch.
                DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);
                System.Threading.Tasks.TaskScheduler.UnobservedTaskException += new EventHandler<System.Threading.Tasks.UnobservedTaskExceptionEventArgs>(TaskScheduler_UnobservedTaskException);
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            }
            catch { }
        }

        /// <summary>
        /// 未捕获的UI线程异常
        /// </summary>
        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                Log.GetIns().WriteErrorLog(e.Exception, Log.LogType.OS);
                // Setting Handled keeps the application running after an unhandled UI-thread
                // exception, which would otherwise shut it down. The error is only logged.
                e.Handled = true;//处理完成，取消释放
            }
            catch { }
        }

        /// <summary>
        /// 没有捕获的Task异常事件
        /// </summary>
        private void TaskScheduler_UnobservedTaskException(object sender, System.Threading.Tasks.UnobservedTaskExceptionEventArgs e)
        {
            try
            {
                // The AggregateException can hold several errors. Each one is logged on its own,
                // wrapped in a message giving its type, source and text, and the original is kept
                // as the inner exception.
                foreach (var item in e.Exception.InnerExceptions)
                {
                    string message = string.Format("异常类型：{0}{1}来自：{2}{3}异常内容：{4}",
                    item.GetType(), Environment.NewLine, item.Source, Environment.NewLine, item.Message);
                    Log.GetIns().WriteErrorLog(new Exception(message, item), Log.LogType.OS);
                }
                // Marking the exception as observed stops the unobserved-task escalation policy
                // from ending the process where that policy is turned on.
                e.SetObserved();
            }
            catch { }
        }

        /// <summary>
        /// 未捕获的异常事件
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is not always an Exception, so a placeholder exception is logged in
            // that case. This event cannot stop the process from ending; it only records the
            // error.
            Log.GetIns().WriteErrorLog(e.ExceptionObject as Exception ?? new Exception() { Source = "Unhandled exception." }, Log.LogType.OS);
        }

        /// <summary>
        /// 开启程序时，释放日志
        /// </summary>
        public void ClearLogs()
        {
            try
            {
                // Days stays at zero when the file has no days node. Then every file created
                // before now counts as expired and is deleted.
                TimeSpan Days = new TimeSpan();
                List<string> dirs = new List<string>();
                List<string> filesPath = new List<string>();
                // The whole cleanup is skipped when LogDirs.xml is not in the application's base
                // directory.
                if (System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + "LogDirs.xml"))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    // A null XmlResolver stops the document from fetching external resources, such
                    // as DTDs, while it loads.
                    xmlDoc.XmlResolver = null;
                    using (System.IO.FileStream stream = System.IO.File.Open(AppDomain.CurrentDomain.BaseDirectory + "LogDirs.xml", System.IO.FileMode.Open, System.IO.FileAccess.Read))
                    {
                        xmlDoc.Load(stream);
                    }
                    // The root element is taken as the document's second child. That holds when
                    // the file begins with an XML declaration.
                    foreach (XmlNode node in xmlDoc.ChildNodes[1])
                    {
                        if (node.Name.Equals("days"))
                        {
                            // The days value is read as whole days; for example "30" gives a
                            // 30-day TimeSpan. Text that is not a number throws, and the outer
                            // catch logs it.
                            Days = new TimeSpan(Convert.ToInt32(node.InnerText), 0, 0, 0);
                        }
                        else if (node.Name.Equals("dirs"))
                        {
                            foreach (XmlNode child in node.ChildNodes)
                            {
                                // Each dir entry is a path relative to the base directory. Entries
                                // that point to folders that do not exist are skipped.
                                if (System.IO.Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + child.InnerText))
                                {
                                    dirs.Add(AppDomain.CurrentDomain.BaseDirectory + child.InnerText);
                                }
                            }
                        }
                    }
                    //获取日志路径
                    foreach (string dir in dirs)
                    {
                        // Age is measured from the creation time, not the last write time. With
                        // Days = 7, a file created eight days ago is selected and one created six
                        // days ago is kept. All subfolders are searched.
                        filesPath.AddRange(System.IO.Directory.GetFiles(dir, "*", System.IO.SearchOption.AllDirectories).Where(o => DateTime.Now - (new System.IO.FileInfo(o)).CreationTime > Days));
                    }
                    //根据文件路径删除
                    foreach (string path in filesPath)
                    {
                        // If one file cannot be deleted, the exception leaves the loop, the files
                        // after it stay in place, and the error is logged.
                        System.IO.File.Delete(path);
                    }
                    //删除空文件夹
                    foreach (string dir in dirs)
                    {
                        // The configured directories are passed along so that DeleteEmptyDir will
                        // not remove one of them when it has no subfolders.
                        DeleteEmptyDir(dir, dirs);
                    }
                }
            }
            catch (Exception ex)
            {
                //记录错误日志
                Log.GetIns().WriteErrorLog(ex, Log.LogType.OS);
            }
        }

        /// <summary>
        /// 根据路径删除空文件夹
        /// </summary>
        /// <param name="path">要删除的文件夹路径</param>
        /// <param name="ltDirs">要临时保存的文件夹列表</param>
        public static void DeleteEmptyDir(string path, List<string> ltDirs)
        {
            try
            {
                // files holds subdirectories only, not files.
                var files = System.IO.Directory.GetDirectories(path);
                // The list check runs only when path has no subdirectories. A configured directory
                // that had only empty subdirectories and no files is therefore itself removed once
                // they are gone.
                if (files.Length == 0)
                {
                    foreach (string dir in ltDirs)
                    {
                        if (path == dir) return;
                    }
                }
                // The recursion goes depth first, so child folders are removed before their parent
                // tries to delete itself.
                for (int i = 0; i < files.Length; i++)
                {
                    DeleteEmptyDir(files[i], ltDirs);
                }
                // Directory.Delete without the recursive flag throws when the folder still holds
                // files or subfolders. The empty catch swallows that, so only folders that really
                // are empty get removed.
                System.IO.Directory.Delete(@path);
            }
            catch { }
        }

        /// <summary>
        /// 加载配置
        /// </summary>
        protected void LoadConfig()
        {
            try
            {
                MenuRole.Config.ConfigSetting configSetting = new MenuRole.Config.ConfigSetting();
                // When the settings come back null or empty, nothing below runs: no prompts appear
                // and every Mtd field keeps its default.
                GlobalParams.dicConfig = configSetting.GetAppSettings();
                if (GlobalParams.dicConfig != null && GlobalParams.dicConfig.Count > 0)
                {
                    //线号
                    if (KeyTips(GlobalParams.dicConfig, "LineNo"))
                    {
                        Mtd.LineNo = GlobalParams.dicConfig["LineNo"];
                    }
                    //配置秤类型
                    if (KeyTips(GlobalParams.dicConfig, "ScaleType"))
                    {
                        string strScaleType = GlobalParams.dicConfig["ScaleType"];
                        // A one-character value sets only the master scale type. Longer values
                        // split the first two characters, so "AB" gives master "A" and assistant
                        // "B". An empty value goes to the else branch, where Substring throws, and
                        // the outer catch then skips all the settings that follow.
                        if (strScaleType.Length == 1)
                        {
                            Mtd.MasterScaleType = strScaleType.Substring(0, 1);
                        }
                        else
                        {
                            Mtd.MasterScaleType = strScaleType.Substring(0, 1);
                            Mtd.AssistantScaleType = strScaleType.Substring(1, 1);
                        }
                        Mtd.ScaleType = strScaleType;
                    }
                    //是否使用自动控制
                    if (KeyTips(GlobalParams.dicConfig, "UseAutomaticControl"))
                    {
                        // Flags are true only for an exact, case-sensitive "Y". "y", "Yes" or a
                        // blank value all give false.
                        Mtd.UseAutomaticControl = GlobalParams.dicConfig["UseAutomaticControl"] == "Y";
                    }
                    //是否使用IO控制
                    if (KeyTips(GlobalParams.dicConfig, "CommType"))
                    {
                        Mtd.CommType = GlobalParams.dicConfig["CommType"];
                    }
                    //默认语言
                    if (KeyTips(GlobalParams.dicConfig, "Language"))
                    {
                        Mtd.Language = GlobalParams.dicConfig["Language"];
                    }
                    //密炼事业部代码
                    if (KeyTips(GlobalParams.dicConfig, "BU_Code"))
                    {
                        // When the key is present but blank, BU_Code falls back to "A1" and
                        // MachineID falls back to "1".
                        Mtd.BU_Code = string.IsNullOrWhiteSpace(GlobalParams.dicConfig["BU_Code"]) ? "A1" : GlobalParams.dicConfig["BU_Code"];
                    }
                    //密炼机编号
                    if (KeyTips(GlobalParams.dicConfig, "MachineID"))
                    {
                        Mtd.MachineID = string.IsNullOrWhiteSpace(GlobalParams.dicConfig["MachineID"]) ? "1" : GlobalParams.dicConfig["MachineID"];
                    }
                    //是否有自动包装
                    if (KeyTips(GlobalParams.dicConfig, "PackingScaleExist"))
                    {
                        Mtd.PackingScaleExist = GlobalParams.dicConfig["PackingScaleExist"] == "Y";
                    }
                    //是否有母婴配车
                    if (KeyTips(GlobalParams.dicConfig, "RubberScaleExist"))
                    {
                        Mtd.RubberScaleExist = GlobalParams.dicConfig["RubberScaleExist"] == "Y";
                    }
                    //是否使用MES
                    if (KeyTips(GlobalParams.dicConfig, "MESExist"))
                    {
                        Mtd.MESExist = GlobalParams.dicConfig["MESExist"] == "Y";
                    }
                    //配方下发前需要编辑者审核
                    if (KeyTips(GlobalParams.dicConfig, "FormulaNeedVerify"))
                    {
                        Mtd.FormulaNeedVerify = GlobalParams.dicConfig["FormulaNeedVerify"] == "Y";
                    }
                    //配料称量完成数据上载ERP
                    if (KeyTips(GlobalParams.dicConfig, "TransferDataToERP"))
                    {
                        Mtd.TransferDataToERP = GlobalParams.dicConfig["TransferDataToERP"] == "Y";
                    }
                    //是否使用Mysql数据库
                    if (KeyTips(GlobalParams.dicConfig, "DataCollectionUseMysql"))
                    {
                        Mtd.DataCollectionUseMysql = GlobalParams.dicConfig["DataCollectionUseMysql"] == "Y";
                    }
                    //是否民工定量秤
                    if (KeyTips(GlobalParams.dicConfig, "ScaleType"))
                    {
                        Mtd.ScaleType = GlobalParams.dicConfig["ScaleType"];
                    }
                    //是否删除配方
                    if (KeyTips(GlobalParams.dicConfig, "AllowDeleteFormula"))
                    {
                        Mtd.AllowDeleteFormula = GlobalParams.dicConfig["AllowDeleteFormula"];
                    }
                    //是否使用恒温控制
                    if (KeyTips(GlobalParams.dicConfig, "UseConstantTempMixing"))
                    {
                        Mtd.UseConstantTempMixing = GlobalParams.dicConfig["UseConstantTempMixing"] == "Y";
                    }
                    //高速机不加通用胶
                    if (KeyTips(GlobalParams.dicConfig, "HighMixerORBanburyMixer"))
                    {
                        // int.Parse throws on text that is not a number. That sends control to the
                        // outer catch, which leaves every later setting unread.
                        Mtd.HighMixerORBanburyMixer = int.Parse(GlobalParams.dicConfig["HighMixerORBanburyMixer"]);
                    }
                    //IntegratedDB / PerDB
                    if (KeyTips(GlobalParams.dicConfig, "IntegratedDbMode"))
                    {
                        Mtd.IntegratedDbMode = GlobalParams.dicConfig["IntegratedDbMode"] == "Y";
                    }
                    //工单完成记录,默认导入目录名
                    Mtd.ImportPath = (KeyTips(GlobalParams.dicConfig, "WorkOrderCompletionPath") && GlobalParams.dicConfig["WorkOrderCompletionPath"] != null && !string.IsNullOrWhiteSpace(GlobalParams.dicConfig["WorkOrderCompletionPath"])) ? GlobalParams.dicConfig["WorkOrderCompletionPath"].Trim() : "D:\\File";
                    //是否使用电动阀门到达检测
                    if (KeyTips(GlobalParams.dicConfig, "UseElectValvePosit"))
                    {
                        Mtd.UseElectValvePosit = GlobalParams.dicConfig["UseElectValvePosit"] == "Y";
                    }
                    //称量查验条码
                    if (KeyTips(GlobalParams.dicConfig, "FoolProofing") && GlobalParams.dicConfig["FoolProofing"] != null)
                    {
                        // Only the first dash-separated field is read here. FoolProofing is read
                        // again further down, where a five-field value overwrites this flag.
                        string[] foolProofing = GlobalParams.dicConfig["FoolProofing"].Split('-');
                        Mtd.FoolProofing = foolProofing[0] == "Y";
                    }
                    //是否使用MODBUS接口设备
                    if (KeyTips(GlobalParams.dicConfig, "UseModbusInterface") && GlobalParams.dicConfig["UseModbusInterface"] != null)
                    {
                        Mtd.UseModbusInterface = GlobalParams.dicConfig["UseModbusInterface"] == "Y";
                    }
                    //启用高低速密炼机配置
                    if (KeyTips(GlobalParams.dicConfig, "HighLowMixerConfig") && GlobalParams.dicConfig["HighLowMixerConfig"] != null)
                    {
                        string[] highLowMixerConfig = GlobalParams.dicConfig["HighLowMixerConfig"].Split('-');
                        if (highLowMixerConfig.Count() > 3)
                        {
                            Mtd.UseHighMixerControl = highLowMixerConfig[0] == "Y";//使用高速密炼机
                            // The format is four dash-separated fields, for example "Y-N-3-Y":
                            // high-speed on, low-speed off, 3 low-speed batches per high-speed
                            // discharge, high-speed flag on. A value with fewer fields is skipped.
                            Mtd.UseLowMixerControl = highLowMixerConfig[1] == "Y";//使用低速密炼机
                            // A count that is not numeric throws from Convert.ToInt32 and ends the
                            // rest of the settings loading through the outer catch.
                            Mtd.LowMixerBatch = Convert.ToInt32(highLowMixerConfig[2]);//低速机投几批高速机出料
                            Mtd.isHighMixerSpeed = highLowMixerConfig[3] == "Y";
                        }
                    }
                    //基础数据本地化存储
                    if (KeyTips(GlobalParams.dicConfig, "BasicInfoStoragePC") && GlobalParams.dicConfig["BasicInfoStoragePC"] != null)
                    {
                        Mtd.BasicInfoStoragePC = GlobalParams.dicConfig["BasicInfoStoragePC"] == "Y";
                    }
                    //标准砝码标定相关
                    if (KeyTips(GlobalParams.dicConfig, "AutoCheckScaleParam") && GlobalParams.dicConfig["AutoCheckScaleParam"] != null)
                    {
                        // The expected format is flag-powder,liquid-tolerance. For example,
                        // "Y-20,10-0.5" gives isAutoCheckScale true, powder weight 20, liquid
                        // weight 10 and tolerance 0.5. With fewer than three fields the indexing
                        // throws into the outer catch.
                        List<string> lstAutoCheckScaleParam = GlobalParams.dicConfig["AutoCheckScaleParam"].Split('-').ToList();
                        Mtd.isAutoCheckScale = lstAutoCheckScaleParam[0] == "Y";
                        string[] strScaleCalibrationWeight = lstAutoCheckScaleParam[1].Split(',');
                        // Split always returns at least one element, so the powder weight is
                        // always parsed. The liquid weight is set only when a comma is present.
                        // Decimals are parsed using the current culture.
                        if (strScaleCalibrationWeight.Length > 0) Mtd.PowderScaleCalibrationWeight = decimal.Parse(strScaleCalibrationWeight[0]);
                        if (strScaleCalibrationWeight.Length > 1) Mtd.LiquidScaleCalibrationWeight = decimal.Parse(strScaleCalibrationWeight[1]);
                        Mtd.AutoCheckScaleTolerance = Convert.ToDecimal(lstAutoCheckScaleParam[2]);
                    }
                    //指纹设备配置
                    if (KeyTips(GlobalParams.dicConfig, "FingerConfig") && GlobalParams.dicConfig["FingerConfig"] != null)
                    {
                        try
                        {
                            List<string> lstFingerConfig = GlobalParams.dicConfig["FingerConfig"].Split('-').ToList();
                            // Exactly two fields are required, for example "Y-N" to use the finger
                            // device without finger login. Any other count leaves both flags
                            // unchanged.
                            if (lstFingerConfig.Count == 2)
                            {
                                Mtd.IsUseFinger = lstFingerConfig[0] == "Y";//使用指纹设备
                                Mtd.IsFingerLogin = lstFingerConfig[1] == "Y";//指纹登录
                            }
                        }
                        catch
                        {
                            System.Windows.MessageBox.Show("AppConfig->FingerConfig Error!");
                        }
                    }
                    //生产控制画面显示配方名称字符
                    if (KeyTips(GlobalParams.dicConfig, "ShowFormulaName"))
                    {
                        Mtd.ShowFormulaName = GlobalParams.dicConfig["ShowFormulaName"] == "Y";
                    }
                    //生产控制画面显示零件字符
                    if (KeyTips(GlobalParams.dicConfig, "ShowPartName"))
                    {
                        Mtd.ShowPartName = GlobalParams.dicConfig["ShowPartName"] == "Y";
                    }

                    //风机送料系统
                    if (KeyTips(GlobalParams.dicConfig, "FanSupplySystem"))
                    {
                        Mtd.FanSupplySystem = GlobalParams.dicConfig["FanSupplySystem"] == "Y";
                    }
                    //LED显示屏
                    if (KeyTips(GlobalParams.dicConfig, "LEDboard"))
                    {
                        Mtd.LEDboard = GlobalParams.dicConfig["LEDboard"] == "Y";
                    }
                    //LED显示屏IP
                    if (KeyTips(GlobalParams.dicConfig, "LEDboardIP"))
                    {
                        Mtd.LEDboardIP = GlobalParams.dicConfig["LEDboardIP"];
                    }
                    //称量查验条码配置
                    if (KeyTips(GlobalParams.dicConfig, "FoolProofing") && GlobalParams.dicConfig["FoolProofing"] != null)
                    {
                        try
                        {
                            List<string> lstFoolProofing = GlobalParams.dicConfig["FoolProofing"].Split('-').ToList();
                            // The value must have exactly five fields, for example "Y-T-N-5-x", of
                            // which the first four are read here. Any other count leaves the flags
                            // unchanged, apart from the flag already set from the first field
                            // above.
                            if (lstFoolProofing.Count == 5)
                            {
                                Mtd.FoolProofing = lstFoolProofing[0] == "Y";	//启用物料查验
                                Mtd.BarcodeCheckingType = lstFoolProofing[1];	//查验方式 T-条码方式 P-频率方式 Q-数量方式（任选一种）
                                Mtd.MaterialNeedExpDate = lstFoolProofing[2] == "Y"; //没有捆包条码是否必须输入生产日期
                                // TryParse writes 0 into BucketLowGaugeValue when the field is not
                                // an integer, so an invalid value clears any earlier setting.
                                int.TryParse(lstFoolProofing[3], out Mtd.BucketLowGaugeValue);//弹出提示框的小料斗重量配置
                            }
                        }
                        catch
                        {
                            System.Windows.MessageBox.Show("AppConfig->FoolProofing Error!");
                        }
                    }
                    //重量小数点位数
                    if (KeyTips(GlobalParams.dicConfig, "DecimalDigit") && GlobalParams.dicConfig["DecimalDigit"] != null)
                    {
                        try
                        {
                            List<string> lstDecimalDigit = GlobalParams.dicConfig["DecimalDigit"].Split('-').ToList();
                            // Exactly four integers are required, such as "2-2-1-1". If one fails
                            // to parse, the fields already assigned keep their new values, an
                            // error box is shown, and loading carries on.
                            if (lstDecimalDigit.Count == 4)
                            {
                                Mtd.DecimalDigit_H = int.Parse(lstDecimalDigit[0]);	//高速密炼机小数点位数配置
                                Mtd.DecimalDigit_D = int.Parse(lstDecimalDigit[1]);	//低速密炼机小数点位数配置
                                Mtd.DecimalDigit_L = int.Parse(lstDecimalDigit[2]);	//胶料小数点位数配置
                                Mtd.DecimalDigit_J = int.Parse(lstDecimalDigit[3]);	//粘合小数点位数配置
                            }
                        }
                        catch (Exception)
                        {
                            System.Windows.MessageBox.Show("AppConfig->DecimalDigit Error!");
                        }
                    }
                    //是否使用语言强加载数据库
                    if (KeyTips(GlobalParams.dicConfig, "LanguageDB") && GlobalParams.dicConfig["LanguageDB"] != null)
                    {
                        Mtd.LanguageDB = GlobalParams.dicConfig["LanguageDB"];
                    }
                    //称量模式
                    if (KeyTips(GlobalParams.dicConfig, "WeighingType") && GlobalParams.dicConfig["WeighingType"] != null)
                    {
                        Mtd.WeighingType = GlobalParams.dicConfig["WeighingType"];
                    }
                    //是否使用xml语言包
                    if (KeyTips(GlobalParams.dicConfig, "MultiLanguageUseXml"))
                    {
                        Mtd.MultiLanguageUseXml = GlobalParams.dicConfig["MultiLanguageUseXml"] == "Y";
                    }
            // These keys are checked with KeyTips like the others, so a missing one is prompted
            // and leaves only its own setting at its default.
            if (KeyTips(GlobalParams.dicConfig, "LogoutSeconds"))
            {
                // The parsed value is copied into LogoutSecondsDefault, which keeps the configured
                // number of seconds. A non-numeric value throws into the outer catch.
                Mtd.LogoutSeconds = int.Parse(GlobalParams.dicConfig["LogoutSeconds"]);
                Mtd.LogoutSecondsDefault = Mtd.LogoutSeconds;
            }
            if (KeyTips(GlobalParams.dicConfig, "BeltConveyorExist")) Mtd.BeltConveyorExist = GlobalParams.dicConfig["BeltConveyorExist"] == "Y";
            if (KeyTips(GlobalParams.dicConfig, "UseAutoLogout")) Mtd.UseAutoLogout = GlobalParams.dicConfig["UseAutoLogout"] == "Y";
        }
            }
            catch (Exception ex)
            {
                //记录错误日志
                Log.GetIns().WriteErrorLog(ex, Log.LogType.OS);
            }
        }

        /// <summary>
        /// 检查Key值
        /// </summary>
        /// <param name="keyValues"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private bool KeyTips(Dictionary<string, string> keyValues, string key)
        {
            // Returns false after showing a modal message naming the missing key, and true
            // otherwise. Callers use it as a guard before indexing the dictionary.
            if (!keyValues.ContainsKey(key))
            {
                System.Windows.MessageBox.Show("缺少系统配置项【" + key + "】");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 加载多语言配置
        /// </summary>
        protected void LoadMultilingual()
        {
            try
            {
                //加载数据层多语言信息
                MultilingualSetting multilingualSetting = new MultilingualSetting();
                // Any failure in these two loads is logged, and startup goes on without the
                // language dictionaries.
                GlobalParams.dicLanguages = multilingualSetting.GetMultilingual();

                //加载画面多语言
                GlobalParams.dicFormLanguages = multilingualSetting.Action(new object[] { AppsType.ALL }) as Dictionary<string, Hashtable>;
            }
            catch (Exception ex)
            {
                //记录错误日志
                Log.GetIns().WriteErrorLog(ex, Log.LogType.OS);
            }
        }

        /// <summary>
        /// 加载菜单数据
        /// </summary>
        protected void LoadMenuData()
        {
            try
            {
                //给菜单实体类赋值
                MenuData menuData = new MenuData(GlobalParams.dicConfig);
                // MenuData is built from the settings LoadConfig already read. The as cast leaves
                // xmlMenuList null when Action returns another type, and any exception is only
                // logged.
                GlobalParams.xmlMenuList = menuData.Action(new object[] { string.Empty }) as List<MenuParamModel>;
            }
            catch (Exception ex)
            {
                //记录错误日志
                Log.GetIns().WriteErrorLog(ex, Log.LogType.OS);
            }
        }
    }
}
