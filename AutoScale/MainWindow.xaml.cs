/*
 * Runs the application's main WPF window. It puts a ControllerDisplay into gMain, wires the shared
 * menu to MenuClick, and handles login, logout, language change and exit through callback methods.
 * On load, a background STA thread runs the optional data capacity check and then shows the login
 * form on the UI thread. The login and logout callbacks refill GlobalParams.authList in place and
 * pass "Login" or "Logout" on to the display. MenuClick picks a modal form, a WPF window or an
 * action part by open mode and menu number, and it resets the auto-logout countdown that a
 * background task lowers each second. Exit and window closing are both refused while the machine
 * is in the Start, Handle or Bucket state.
 */
using AutoScale.ComposeParts;
using AutoScale.CommonClass;
using AutoScale.Forms.MachineConfig;
using AutoScale.Forms.ScaleConfig;
using AutoScale.MenuControl;
using CommonControl;
using ComponentParts;
using SystemSettings;
using FilesOperation;
using FormSystem.Forms;
using MenuRole.Class;
using MenuRole.Forms;
using Opc.Ua.Reference.Client;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition;
using SystemSettings.Class;
using ControllerLib.Business.Component;
using System.Windows.Interop;
using Common;
using Form = System.Windows.Forms.Form;
using Log = Common.Log;

namespace AutoScale
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The production display hosted in gMain. It stays null if its constructor throws, which
        /// is why most handlers below check it before calling Action.
        /// </summary>
        ControllerDisplay AutoScaleCompose;
        /// <summary>
        /// The background thread that runs the capacity check and then shows the login form. It is
        /// started once, from Window_Loaded.
        /// </summary>
        private Thread threadLogin = null;
        ArrayList arrLog = new ArrayList();
        /// <summary>
        /// Holds the capacity-check object that verifyDatabaseSize creates. The MI0509 case in
        /// MenuClick declares a local of the same name, which hides this field inside that case.
        /// </summary>
        private DataClear dataClear = null;
        /// <summary>
        /// The three add-in part loaders are built only by LoadForms, LoadWindows and LoadClass.
        /// Until LoadClass has run, ClassParts is null and EquipmentLogin and Validation do
        /// nothing.
        /// </summary>
        private AddInFormParts FormParts;
        private AddInWindowParts WindowParts;
        private AddInClassParts ClassParts;
        /// <summary>
        /// Any exception in this setup is only logged, so the window still appears. Steps after the
        /// failing one are skipped, which can leave AutoScaleCompose null or leave
        /// Application.Current.MainWindow pointing elsewhere.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            try
            {
                // The subscription comes first, so a global value change raised while the display
                // is being built reaches GlobalEvent_ValueChanged. Until AutoScaleCompose is
                // assigned, the ?. call there drops the event.
                GlobalParams.dicGlobalEvent.ValueChanged += GlobalEvent_ValueChanged;
                // The part path list is filled from the menu tree before anything else needs it.
                // LoadForms, LoadWindows and LoadClass pass this list to their add-in loaders.
                GlobalParams.partPathList = GetPartsPath();
                AutoScaleCompose = new ControllerDisplay();
                gMain.Children.Add(AutoScaleCompose);
                // Registers this window as the application's main window, so code that uses
                // Application.Current.MainWindow finds it.
                Application.Current.MainWindow = this;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Order on load: give the menu its data and click handler, start the login thread, then
        /// start the optional auto-logout task. Errors here are only logged, so a failure in the
        /// menu setup also stops the login thread from starting.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The menu gets its data before the login thread starts, because a login refreshes
                // this menu through MenuRefresh.
                mainMenu.xmlMenuList = GlobalParams.xmlMenuList;                
                mainMenu.dicConfig = GlobalParams.dicConfig;
                mainMenu.dicLanguages = GlobalParams.dicLanguages;
                mainMenu.dicLoginUser = GlobalParams.dicLoginUser;
                // Every menu click, whatever its open mode, goes through MenuClick.
                mainMenu.MenuClick = (Action<MenuItemTag>)MenuClick;                                                                
                threadLogin = new Thread(new ParameterizedThreadStart(InitLoadThread));
                // SetApartmentState has to be called before Start, because the apartment cannot be
                // changed once the thread is running.
                threadLogin.SetApartmentState(ApartmentState.STA);
                threadLogin.Start();
                // The countdown task exists only when Mtd.UseAutoLogout is set. When it is clear,
                // Mtd.LogoutSecondsDefault is still reset by MenuClick but nothing ever reads it.
                if(Mtd.UseAutoLogout)
                {
                    // The logout goes through the same MenuClick path as a user click. It reaches
                    // the logout part only if Type 2 equals the Class open mode, the branch that
                    // handles MI0107.
                    MenuItemTag menuItemLogout = new MenuItemTag() { MenuNo = "MI0107", Type = 2 };
                    // The loop runs for the life of the process and does its work once per second.
                    // Dispatcher.Invoke blocks this task until MenuClick has finished on the UI
                    // thread.
                    Task task = new Task(() =>
                    {
                        try
                        {
                            while (true)
                            {
                                if (Mtd.LogoutSecondsDefault == 0)
                                {
                                    // The logout rebuilds the menu and the display, so it runs on
                                    // the window's thread.
                                    Dispatcher.Invoke(new Action(() => MenuClick(menuItemLogout)));
                                }
                                // The counter ticks once per second and is never clamped, so
                                // logout fires only on the tick where it equals exactly zero.
                                // MenuClick resets it to Mtd.LogoutSeconds on every menu action,
                                // including this logout, so the countdown starts over after each
                                // automatic logout. The decrement is atomic, so a reset made at
                                // the same moment on the UI thread is not lost.
                                Interlocked.Decrement(ref Mtd.LogoutSecondsDefault);
                                // Worked example: with Mtd.LogoutSeconds at 300, a click sets the
                                // counter to 300. After 300 passes it reads 0, so the next pass
                                // logs out, about 300 seconds after the last menu action.
                                Thread.Sleep(1000);
                            }
                        }
                        catch (Exception ex)
                        {
                            // An exception leaves the loop, and the task is not started again
                            // here, so automatic logout stops from then on.
                            Log.GetIns().WriteErrorLog(ex);
                        }
                    });
                    // A new Task is cold, so nothing runs until Start is called here.
                    task.Start();
                }                
            }
            catch(Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);                
            }
        }

        /// <summary>
        /// Runs on threadLogin. The capacity check finishes before the login form appears, so any
        /// data clearing happens before a user can log in.
        /// </summary>
        private void InitLoadThread(object obj)
        {
            try
            {
                // This runs off the UI thread, so the check does not freeze the main window while
                // it works.
                verifyDatabaseSize();                
                LoginThread();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Marshals the login form onto the application dispatcher, because WinForms forms must be
        /// created and shown on a UI thread. Invoke blocks threadLogin until the form is shown.
        /// </summary>
        private void LoginThread()
        {
            try
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        // FormPartsComplete is the callback, so a successful login reaches
                        // MenuRefresh and the display's "Login" action.
                        frm_LoginComboBox frmLogin = new frm_LoginComboBox(GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicLoginUser, FormPartsComplete);
                        // Show is not modal, so the main window stays responsive behind the login
                        // form. TopMost keeps the login form above it.
                        frmLogin.TopMost = true;
                        frmLogin.Show();
                        // The loading screen closes only after the login form is on screen, so no
                        // gap is visible. If GlobalParams.loading is null, this step is skipped.
                        if (GlobalParams.loading != null)
                            GlobalParams.loading.Close();
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex);
                    }
                }));
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        /// <summary>
        /// The sender's ToString() is the event key. Example: a sender of "BucketStock" leads to
        /// Event_ValueChanged("BucketStock"). A null sender is ignored. No dispatcher is used here,
        /// so the display's handler runs on the thread that raised the change.
        /// </summary>
        private void GlobalEvent_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                if (sender != null)
                {
                    // The listed keys and the default branch make the same call, so every non-null
                    // key reaches the display.
                    switch (sender.ToString())
                    {
                        case "WorkingParameter":
                        case "BucketStock":
                        case "RefreshWorkOrderList":
                        case "UpdateWorkOrderBatch":
                            AutoScaleCompose?.Event_ValueChanged(sender.ToString());
                            break;
                        default:
                            AutoScaleCompose?.Event_ValueChanged(sender.ToString());
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        /// <summary>
        /// AutoScaleCompose is called here without a null check. If the display failed to build,
        /// the NullReferenceException is caught and logged.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            try
            {
                // The production screen is up: the rubber scale's monitor opens on the second screen.
                AutoScaleCompose.Action("RubberMonitor");
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Finds the first class part whose "name" metadata matches the menu number, records it in
        /// GlobalParams.EquipmentComposes, and runs its Action with the menu number. If there is no
        /// match, nothing happens.
        /// </summary>
        private void EquipmentLogin(MenuItemTag menuItem)
        {
            try
            {
                if (ClassParts != null && ClassParts.ext_ConfigPartLists != null)
                {
                    foreach (var lazy in ClassParts.ext_ConfigPartLists)
                    {
                        // Indexing with "name" throws KeyNotFoundException if a part lacks that
                        // metadata. The catch then shows the message and logs it, and the
                        // remaining parts are not checked.
                        IDictionary<string, object> metadata = lazy.Metadata;
                        if (IsParts(metadata["name"], menuItem.MenuNo))
                        {
                            if (lazy != null)
                            {
                                // Reading Value creates the part's instance on first access. Later
                                // reads of the same lazy entry return that same instance.
                                IActionCompose plugin = lazy.Value;
                                // An entry is added on every call, so opening the same menu twice
                                // adds two pairs with the same menu number.
                                GlobalParams.EquipmentComposes.Add(new KeyValuePair<string, IActionCompose>(menuItem.MenuNo, plugin));
                                plugin?.Action(menuItem.MenuNo);
                                // The return stops the search at the first matching part, so a
                                // menu number claimed by several parts always goes to the first
                                // one listed.
                                return;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        /// <summary>
        /// Runs the data capacity check only when the configuration has a non-empty VerifyCapacity
        /// value.
        /// </summary>
        private void verifyDatabaseSize()
        {
            try
            {
                if (GlobalParams.dicConfig != null && GlobalParams.dicConfig.ContainsKey("VerifyCapacity"))
                {
                    // Worked example: "80,90" splits into two entries, so the check runs. Both ""
                    // and "," give zero entries, because empty parts are removed, and the check is
                    // skipped.
                    string[] limits = GlobalParams.dicConfig["VerifyCapacity"].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (limits.Count() > 0)
                    {
                        // The split values are not passed on. DataClear gets the whole
                        // configuration, the login user dictionary and the language dictionary,
                        // and Action("") starts its work.
                        dataClear = new SystemSettings.Class.DataClear(GlobalParams.dicConfig, GlobalParams.dicLoginUser, GlobalParams.dicLanguages);
                        dataClear.Action("");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        /// <summary>
        /// Follows exactly the same steps as EquipmentLogin: the first matching class part is
        /// recorded in GlobalParams.EquipmentComposes and its Action runs with the menu number.
        /// </summary>
        private void Validation(MenuItemTag menuItem)
        {
            try
            {
                if (ClassParts != null && ClassParts.ext_ConfigPartLists != null)
                {
                    foreach (var lazy in ClassParts.ext_ConfigPartLists)
                    {
                        IDictionary<string, object> metadata = lazy.Metadata;
                        if (IsParts(metadata["name"], menuItem.MenuNo))
                        {
                            if (lazy != null)
                            {
                                IActionCompose plugin = lazy.Value;
                                GlobalParams.EquipmentComposes.Add(new KeyValuePair<string, IActionCompose>(menuItem.MenuNo, plugin));
                                plugin?.Action(menuItem.MenuNo);
                                return;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Runs on the UI thread, both for menu clicks and for the auto-logout task, which reaches
        /// it through Dispatcher.Invoke. Every form and window opened here is modal, so the call
        /// returns only after it closes. An exception is shown in a message box and logged.
        /// </summary>
        private void MenuClick( MenuItemTag menuItem)
        {
            try
            {
                // An item with no menu number is ignored before the countdown reset, so it does
                // not count as activity.
                if (menuItem == null || string.IsNullOrEmpty(menuItem.MenuNo)) return;                
                // Every valid menu action restarts the auto-logout countdown, including items that
                // match no case below.
                Mtd.LogoutSecondsDefault = Mtd.LogoutSeconds;
                // The item's Type picks the branch: Window opens WinForms forms, Class runs action
                // parts, and Control opens WPF windows. Any other Type does nothing.
                if (menuItem.Type == (int)PhotoImage.菜单打开方式.Window)
                {
                    switch (menuItem.MenuNo)
                    {                        
                        case "MI0101":
                            // Each form is held through IFormManageCompose and cast to Form for
                            // ShowDialog. If the object were not a Form, as would give null and
                            // the NullReferenceException would reach the catch below.
                            IFormManageCompose material = new frm_Materials(GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicFormLanguages, GlobalParams.dicLoginUser);
                            (material as Form).ShowDialog();
                            break;
                        case "MI0102":                            
                            IFormManageCompose materialAndTanks = new frm_MaterialAndTanks(GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicFormLanguages, GlobalParams.dicLoginUser);
                            (materialAndTanks as Form).ShowDialog();
                            break;
                        case "MI0103":
                            IFormManageCompose formula = new frm_Formula(GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicFormLanguages, GlobalParams.dicLoginUser);
                            (formula as Form).ShowDialog();
                            break;
                        case "MI0109":
                            IFormManageCompose formulaGroup = new frm_FormulaGroup(GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicFormLanguages, GlobalParams.dicLoginUser);
                            (formulaGroup as Form).ShowDialog();
                            break;
                        case "MI0104":
                            IFormManageCompose groups = new frm_Groups(GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicFormLanguages, GlobalParams.dicLoginUser);
                            (groups as Form).ShowDialog();
                            break;
                        case "MI0105":
                            IFormManageCompose shifts = new frm_Shifts(GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicFormLanguages, GlobalParams.dicLoginUser);
                            (shifts as Form).ShowDialog();
                            break;
                        case "MI0106":
                            // This reopens the login form as a modal dialog with the same
                            // FormPartsComplete callback, so logging in from it refreshes the menu
                            // and the display.
                            IFormManageCompose frm_Login = new frm_LoginComboBox(GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicLoginUser, FormPartsComplete);
                            (frm_Login as Form).ShowDialog();
                            break;                       
                        case "MI0201":
                            IFormManageCompose MaterialBarcode = new frm_MaterialBarcode(GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicFormLanguages);
                            (MaterialBarcode as Form).ShowDialog();
                            break;
                        case "MI0202":
                            IFormManageCompose tankStorageAdd = new frm_TankStorageAdd(GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicFormLanguages, GlobalParams.dicLoginUser,GlobalParams.dicGlobalEvent);
                            (tankStorageAdd as Form).ShowDialog();
                            break;                        
                        case "MI0203":
                            IFormManageCompose bucketStockAdjust = new frm_BucketStockAdjust(GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicFormLanguages, GlobalParams.dicLoginUser,GlobalParams.dicGlobalEvent);
                            (bucketStockAdjust as Form).ShowDialog();
                            break;
                        case "MI0301":
                            IFormManageCompose frm_WorkOrder = new frm_WorkOrder(GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicFormLanguages, GlobalParams.authList,GlobalParams.dicGlobalEvent,GlobalParams.dicLoginUser);
                            (frm_WorkOrder as Form).ShowDialog();
                            break;
                        case "MI0302":
                            IFormManageCompose multiTankChoice = new frm_MultiTankChoice(GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicFormLanguages, GlobalParams.dicGlobalEvent);
                            (multiTankChoice as Form).ShowDialog();
                            break;
                        case "MI0303":
                            IFormManageCompose parameterModify = new frm_WorkingParameterModify(GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicFormLanguages, GlobalParams.dicLoginUser, GlobalParams.dicGlobalEvent);
                            (parameterModify as Form).ShowDialog();
                            break;                       
                        case "MI0401":
                            IFormManageCompose rptWeighingRecord = new frm_Rpt_WeighingRecord(GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicFormLanguages);
                            (rptWeighingRecord as Form).ShowDialog();
                            break;
                        case "MI0403":
                            IFormManageCompose rptErrLog = new frm_Rpt_ErrorLog(GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicFormLanguages);
                            (rptErrLog as Form).ShowDialog();
                            break;                        
                        case "MI0405":
                            IFormManageCompose rptWorkOrderBatch = new frm_Rpt_WorkOrderBatch(GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicFormLanguages, GlobalParams.dicLoginUser);
                            (rptWorkOrderBatch as Form).ShowDialog();
                            break;
                        case "MI0406":
                            IFormManageCompose rptWeighingReCheckRecord = new frm_Rpt_WeighingRecheckRecord(GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicFormLanguages);
                            (rptWeighingReCheckRecord as Form).ShowDialog();
                            break;
                        case "MI0407":
                            IFormManageCompose rptMaterialConsumption = new frm_Rpt_MaterialConsumption(GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicFormLanguages);
                            (rptMaterialConsumption as Form).ShowDialog();
                            break;
                        case "MI0408":
                            IFormManageCompose rptMaterialStoring = new frm_Rpt_MaterialStoring(GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicFormLanguages);
                            (rptMaterialStoring as Form).ShowDialog();
                            break;
                        case "MI0409":
                            IFormManageCompose rptDataAnalyse = new frm_Rpt_DataAnalyse(GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicFormLanguages);
                            (rptDataAnalyse as Form).ShowDialog();
                            break;
                        case "MI0411":
                            IFormManageCompose rptAutoCalibrateRecord = new frm_Rpt_AutoCalibrateRecord(GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicFormLanguages,GlobalParams.dicLoginUser);
                            (rptAutoCalibrateRecord as Form).ShowDialog();
                            break;
                        case "MI0412":
                            IFormManageCompose rptOperationRecord = new frm_Rpt_OperationLog(GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicFormLanguages);
                            (rptOperationRecord as Form).ShowDialog();
                            break;
                        case "MI0413":
                            IFormManageCompose rptProductionStat = new frm_Rpt_ProductionStatistics(GlobalParams.dicConfig, GlobalParams.dicLoginUser, GlobalParams.dicLanguages, GlobalParams.dicFormLanguages);
                            (rptProductionStat as Form).ShowDialog();
                            break;
                        case "MI0414":
                            IFormManageCompose rptDischargeCompleteRecord = new frm_Rpt_DischargeCompleteRecord(GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicFormLanguages);
                            (rptDischargeCompleteRecord as Form).ShowDialog();
                            break;
                        case "MI0501":
                            IFormManageCompose frm_UserChangePassword = new frm_UserChangePassword(GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicLoginUser);
                            (frm_UserChangePassword as Form).ShowDialog();
                            break;
                        case "MI0503":
                            // Cases that need the machine's OPC UA configuration do nothing when
                            // the display or its CustomMachine is missing.
                            if (AutoScaleCompose != null && AutoScaleCompose.CustomMachine != null)
                            {
                                // The mixer OPC configurations are passed only under automatic or
                                // high-mixer control, and each of the three mixers becomes null
                                // when it is absent. Otherwise only the machine's own OPC UA
                                // configuration is passed.
                                if (ControllerLib.Business.Component.MachineAttribute.UseAutomaticControl || ControllerLib.Business.Component.MachineAttribute.UseHighMixerControl)
                                {
                                    IFormManageCompose opcuaConfig = new frm_DeviceParameterSetting(GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicFormLanguages, AutoScaleCompose.CustomMachine.OpcuaConfig, AutoScaleCompose.CustomMachine.MixerMachine != null ? AutoScaleCompose.CustomMachine.MixerMachine.OPCConfig : null, AutoScaleCompose.CustomMachine.MixerMachine1 != null ? AutoScaleCompose.CustomMachine.MixerMachine1.OPCConfig : null,AutoScaleCompose.CustomMachine.MixerMachine2 != null ? AutoScaleCompose.CustomMachine.MixerMachine2.OPCConfig : null);
                                    (opcuaConfig as Form).ShowDialog();
                                }
                                else
                                {
                                    IFormManageCompose opcuaConfig = new frm_DeviceParameterSetting(GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicFormLanguages, AutoScaleCompose.CustomMachine.OpcuaConfig, null,null,null);
                                    (opcuaConfig as Form).ShowDialog();
                                }
                                
                            }
                            break;
                        case "MI0504":
                            if (AutoScaleCompose != null && AutoScaleCompose.CustomMachine != null)
                            {
                                if (ControllerLib.Business.Component.MachineAttribute.UseAutomaticControl || ControllerLib.Business.Component.MachineAttribute.UseHighMixerControl)
                                {
                                    IFormManageCompose opcuaConfig = new frm_FactoryParameterSetting(GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicFormLanguages, AutoScaleCompose.CustomMachine.OpcuaConfig, AutoScaleCompose.CustomMachine.MixerMachine != null ? AutoScaleCompose.CustomMachine.MixerMachine.OPCConfig : null, AutoScaleCompose.CustomMachine.MixerMachine1 != null ? AutoScaleCompose.CustomMachine.MixerMachine1.OPCConfig : null, AutoScaleCompose.CustomMachine.MixerMachine2 != null ? AutoScaleCompose.CustomMachine.MixerMachine2.OPCConfig : null);
                                    (opcuaConfig as Form).ShowDialog();
                                }
                                else
                                {
                                    IFormManageCompose opcuaConfig = new frm_FactoryParameterSetting(GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicFormLanguages, AutoScaleCompose.CustomMachine.OpcuaConfig, null, null, null);
                                    (opcuaConfig as Form).ShowDialog();
                                }
                            }
                            break;
                        case "MI0505":
                            // The expiry-date source GlobalParams.GetExpiryDateDog is passed in
                            // along with the usual configuration and language dictionaries.
                            IFormManageCompose FactoryConfig2 = new frm_FactoryConfig2(GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicFormLanguages, GlobalParams.GetExpiryDateDog);
                            (FactoryConfig2 as Form).ShowDialog();
                            break;
                        case "MI0508":
                            IFormManageCompose composeBackrestore = new PCDataBackRestore(GlobalParams.dicConfig, GlobalParams.dicLoginUser, GlobalParams.dicLanguages);
                            (composeBackrestore as Form).ShowDialog();
                            break;
                        case "MI0509":
                            // This local hides the dataClear field, which keeps the object created
                            // by verifyDatabaseSize.
                            IFormManageCompose dataClear = new DBDataClear(GlobalParams.dicConfig, GlobalParams.dicLoginUser, GlobalParams.dicLanguages);
                            (dataClear as Form).ShowDialog();
                            break;
                        case "MI0510":
                            IFormManageCompose reportView = new frm_ReportView(GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicFormLanguages);
                            (reportView as Form).ShowDialog();
                            break;
                        case "MI0511":
                            if (AutoScaleCompose != null && AutoScaleCompose.CustomMachine != null)
                            {
                                IFormManageCompose DownParameterSetting = new frm_BlowDownParameterSetting(GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicFormLanguages, AutoScaleCompose.CustomMachine.OpcuaConfig);
                                (DownParameterSetting as Form).ShowDialog();
                            }
                            break;
                        case "MI0512":
                            IFormManageCompose tanksConfig = new frm_TanksConfig(GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicFormLanguages);
                            (tanksConfig as Form).ShowDialog();
                            break;
                        // MI0513 does nothing here. Its sub-items MI051301 to MI051307 are handled
                        // as separate cases.
                        case "MI0513":
                            break;
                        // The user and user-group forms get FormPartsComplete, so a "Login"
                        // callback from them refreshes the menu the same way the login form does.
                        case "MI051301":
                            IFormManageCompose frm_User = new frm_User(GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicLoginUser, FormPartsComplete);
                            (frm_User as Form).ShowDialog();
                            break;
                        case "MI051302":
                            IFormManageCompose frm_UserGroup = new frm_UserGroup(GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicLoginUser, FormPartsComplete);
                            (frm_UserGroup as Form).ShowDialog();
                            break;
                        case "MI051303":
                            IFormManageCompose frm_UserGroupMapping = new frm_UserGroupMapping(GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicLoginUser);
                            (frm_UserGroupMapping as Form).ShowDialog();
                            break;
                        case "MI051304":
                            IFormManageCompose frm_GroupAuthUser = new frm_GroupAuthUser(GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicLoginUser);
                            (frm_GroupAuthUser as Form).ShowDialog();
                            break;
                        case "MI051305":
                            IFormManageCompose frm_UserFingerManage = new frm_UserFingerManage(GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicLoginUser);
                            (frm_UserFingerManage as Form).ShowDialog();
                            break;
                        case "MI051306":
                            IFormManageCompose frm_RoleInit = new frm_RoleInit(GlobalParams.dicConfig, GlobalParams.dicLoginUser, GlobalParams.dicLanguages);
                            (frm_RoleInit as Form).ShowDialog();
                            break;
                        case "MI051307":
                            IFormManageCompose frm_Menu = new frm_Menu();
                            (frm_Menu as Form).ShowDialog();
                            break;
                        case "MI0514":
                            if (AutoScaleCompose != null && AutoScaleCompose.CustomMachine != null)
                            {
                                IFormManageCompose checkScale = new frmCheckScale(GlobalParams.dicConfig, AutoScaleCompose.CustomMachine.OpcuaConfig, GlobalParams.dicLanguages, GlobalParams.dicFormLanguages, AutoScaleCompose.CustomMachine.SystemState);
                                (checkScale as Form).ShowDialog();
                            }
                            break;
                        case "MI0515":
                            if (AutoScaleCompose != null && AutoScaleCompose.CustomMachine != null)
                            {
                                IFormManageCompose screwParameter = new frm_ScrewParameterSetting(GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicFormLanguages, AutoScaleCompose.CustomMachine.OpcuaConfig);
                                (screwParameter as Form).ShowDialog();
                            }
                            break;
                        case "MI0516":
                            IFormManageCompose bucketParameter = new frm_BucketParamSetting(GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicFormLanguages);
                                (bucketParameter as Form).ShowDialog();
                            break;
                        case "MI0517":
                            // AppConfig is created as a Form directly, with no compose interface
                            // and no configuration passed in.
                            Form appSetting = new AppConfig();                          
                                appSetting.ShowDialog();
                            break;
                        case "MI0518":
                            if (AutoScaleCompose != null && AutoScaleCompose.CustomMachine != null)
                            {
                                IFormManageCompose feeding = new frm_FeedingParameterSetting(GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicFormLanguages, AutoScaleCompose.CustomMachine.OpcuaConfig);
                                (feeding as Form).ShowDialog();
                            }
                            break;
                        case "MI0519":
                            if (AutoScaleCompose != null && AutoScaleCompose.CustomMachine != null)
                            {
                                IFormManageCompose channel = new frm_ChannelSwitchEnable(GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicFormLanguages, AutoScaleCompose.CustomMachine.OpcuaConfig);
                                (channel as Form).ShowDialog();
                            }
                            break;
                        case "MI0520":
                            IFormManageCompose uploadAlarm = new frm_UploadAlarm(GlobalParams.dicConfig, GlobalParams.dicLoginUser, GlobalParams.dicLanguages);
                            (uploadAlarm as Form).ShowDialog();
                            break;
                    }
                }
                else if (menuItem.Type == (int)PhotoImage.菜单打开方式.Class)
                {
                    // Action parts report back through ClassPartsComplete, which handles "LogOut",
                    // "Exit", "MultilingualSettings" and "Login".
                    switch (menuItem.MenuNo)
                    {
                        // All eight language menu items go to one MultilingualSettingsParts, and
                        // the menu number tells it which language to apply.
                        case "MI050201":
                        case "MI050202":
                        case "MI050203":
                        case "MI050204":
                        case "MI050205":
                        case "MI050206":
                        case "MI050207":
                        case "MI050208":
                            IActionCompose multilingualSettings = new MultilingualSettingsParts(GlobalParams.dicConfig, ClassPartsComplete);
                            multilingualSettings.Action(menuItem.MenuNo);
                            break;
                        case "MI0107":
                            // The part gets the login user dictionary, and its "LogOut" callback
                            // passes the new menu permissions to ClassPartsComplete.
                            IActionCompose logOut = new LogOutParts(GlobalParams.dicConfig, GlobalParams.dicLoginUser, ClassPartsComplete);
                            logOut.Action("logOut");
                            break;
                        case "MI0108":
                            // The part reports back with "Exit", and ClassPartsComplete then
                            // applies the running-machine check and asks for confirmation.
                            IActionCompose signOut = new SignOutParts(ClassPartsComplete);
                            signOut.Action("Exit");
                            break;
                    }
                }
                else if (menuItem.Type == (int)PhotoImage.菜单打开方式.Control)
                {
                    // This branch opens WPF windows through IWindowCompose. Each one needs the
                    // machine's OPC UA configuration, so it is skipped when CustomMachine is
                    // missing.
                    switch (menuItem.MenuNo)
                    {
                        case "MI0506":
                            if (AutoScaleCompose != null && AutoScaleCompose.CustomMachine !=null)
                            {
                                IWindowCompose winSpiralRun = new AutoScale.Forms.SpiralSetting.winSpiralRun(GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicFormLanguages, AutoScaleCompose.CustomMachine.OpcuaConfig);
                                (winSpiralRun as Window).ShowDialog();
                            }
                            break;
                        case "MI0507":
                            if (AutoScaleCompose != null && AutoScaleCompose.CustomMachine != null)
                            {
                                IWindowCompose winSpiralSetting = new Forms.SpiralSetting.winSpiralSetting(GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicFormLanguages, AutoScaleCompose.CustomMachine.OpcuaConfig);
                                (winSpiralSetting as Window).ShowDialog();
                            }
                            break;
                        case "MI0521":
                            if (AutoScaleCompose != null && AutoScaleCompose.CustomMachine != null)
                            {
                                IWindowCompose win = new winScaleIOState(GlobalParams.dicConfig, GlobalParams.dicLanguages,GlobalParams.dicFormLanguages,AutoScaleCompose.CustomMachine.OpcuaConfig);
                                (win as Window).ShowDialog();
                            }
                            break;
                        case "MI0522":
                            if (AutoScaleCompose != null && AutoScaleCompose.CustomMachine != null)
                            {
                                IWindowCompose win = new winAreaIOState(GlobalParams.dicConfig, GlobalParams.dicLanguages,GlobalParams.dicFormLanguages,AutoScaleCompose.CustomMachine.OpcuaConfig);
                                (win as Window).ShowDialog();
                            }
                            break;


                    }
                }

            }
            catch (Exception ex)
            {
                // The user sees the exception message from any form or window that failed to
                // build, and the error is also logged.
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        /// <summary>
        /// Matches a part's "name" metadata against a menu number. Either a string equal to it or a
        /// string array containing it counts as a match. Example: ["MI0601","MI0602"] matches
        /// "MI0602". Null or any other type gives false.
        /// </summary>
        private bool IsParts(object metadataName, string menuNo)
        {
            try
            {
                // The is check comes first, so the ToString() call only ever runs on a string.
                if (metadataName is string && metadataName.ToString() == menuNo)
                {
                    return true;
                }
                // A string has already been ruled out, so a null result here means the metadata is
                // neither type. The method then falls through to false.
                string[] rTypes = metadataName as string[];
                if (rTypes != null && Array.IndexOf(rTypes, menuNo) >= 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
            return false;
        }

        /// <summary>
        /// 窗体组件回调
        /// </summary>
        /// <param name="args"></param>
        private void FormPartsComplete(params object[] args)
        {
            try
            {
                // args[0] names the event. With fewer than two arguments, reading args[1] in the
                // Login case throws, and the exception is logged.
                if (args != null && args.Count() > 0 && args[0] != null)
                {
                    // Only "Login" is acted on. Any other name is ignored.
                    switch (args[0].ToString())
                    {
                        case "Login":
                            // args[1] is expected to hold the user's menu permissions. If it is
                            // not a List<MenuParamModel>, null is passed on to MenuRefresh.
                            var authModelList = args[1] as List<MenuParamModel>;
                            // Unlike the Login case in ClassPartsComplete, this one is not wrapped
                            // in Dispatcher.Invoke, so the menu refresh runs on the caller's
                            // thread.
                            MenuRefresh(authModelList);
                            if (AutoScaleCompose != null)
                            {
                                AutoScaleCompose.Action("Login");
                            }
                            
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 类组件回调
        /// </summary>
        /// <param name="args"></param>
        private void ClassPartsComplete(params object[] args)
        {
            try
            {
                // The switch on args[0] is case-sensitive, so a part must send exactly "LogOut",
                // "Exit", "MultilingualSettings" or "Login".
                if (args != null && args.Count() > 0 && args[0] != null)
                {
                    switch (args[0].ToString())
                    {
                        case "LogOut":
                            // The logout part passes the permissions that should remain. They
                            // replace GlobalParams.authList, and the display then gets "Logout".
                            var logoutModelList = args[1] as List<MenuParamModel>;
                            MenuRefresh(logoutModelList);
                            if (AutoScaleCompose != null)
                            {
                                AutoScaleCompose.Action("Logout");
                            }
                            break;
                        case "Exit":
                            // While SystemButtonRun is Start, Handle or Bucket, exit is refused
                            // with resource A602, or the built-in text when that resource is
                            // missing.
                            if(ControllerLib.Business.Component.MachineAttribute.SystemButtonRun == SRunEnum.Start || ControllerLib.Business.Component.MachineAttribute.SystemButtonRun == SRunEnum.Handle || ControllerLib.Business.Component.MachineAttribute.SystemButtonRun == SRunEnum.Bucket)
                            {
                                MessageBox.Show(Application.Current.FindResource("A602") == null ? "机台正在运转,无法退出" : Application.Current.FindResource("A602").ToString());
                                return;
                            }
                            // The question mark is added only when A603 is found. The built-in
                            // fallback text is shown as it is.
                            MessageBoxResult messageBoxResult = MessageBox.Show(Application.Current.FindResource("A603") == null ? "确认退出系统" : Application.Current.FindResource("A603").ToString() + "?",
                                (Application.Current.FindResource("A601") == null ? "提示" : Application.Current.FindResource("A601").ToString()), MessageBoxButton.YesNo, MessageBoxImage.Question);
                            if (messageBoxResult == MessageBoxResult.Yes)
                            {
                                if (AutoScaleCompose != null)
                                {
                                    AutoScaleCompose.Action("Exit");
                                }
                                // Environment.Exit ends the process directly after the display's
                                // "Exit" action. The window is not closed normally, so
                                // Window_Closing does not ask a second time.
                                Environment.Exit(0);
                            }
                            break;
                        case "MultilingualSettings":
                            // The menu is rebuilt from the current permission list so that it
                            // shows the new language. The display then switches its own texts.
                            mainMenu.UpdateMenu(GlobalParams.authList);
                            if (AutoScaleCompose != null)
                            {
                                AutoScaleCompose.IChangeLanguage();
                            }
                            break;
                        case "Login":
                            // A component may call back from any thread. Invoke runs the refresh
                            // on the application's UI thread and blocks the caller until it has
                            // finished.
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                try
                                {
                                    var authModelList = args[1] as List<MenuParamModel>;
                                    MenuRefresh(authModelList);
                                    if (AutoScaleCompose != null)
                                    {
                                        AutoScaleCompose.Action("Login");
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Log.GetIns().WriteErrorLog(ex);
                                }
                            }));
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 菜单刷新
        /// </summary>
        /// <param name="authModelList"></param>
        private void MenuRefresh(List<MenuParamModel> authModelList)
        {
            try
            {
                // Nothing is refreshed while GlobalParams.authList is null, and the menu keeps its
                // old items.
                if (GlobalParams.authList != null)
                {
                    // The list is cleared and refilled in place rather than replaced. Every holder
                    // of the same list, such as the add-in loaders and the work order form,
                    // therefore sees the new permissions. Because the clear comes first,
                    // authModelList must not be this same list.
                    GlobalParams.authList.Clear();

                    // If GetAuthList returned null, the foreach would throw. authList would then
                    // stay empty and the menu would not be updated.
                    List<MenuParamModel> clone = mainMenu.GetAuthList(authModelList);
                    foreach (var model in clone)
                    {
                        GlobalParams.authList.Add(model);
                    }

                    // The menu is rebuilt from the refilled global list, not from the local clone.
                    mainMenu.UpdateMenu(GlobalParams.authList);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 获取部件列表
        /// </summary>
        /// <returns></returns>
        private List<KeyValuePair<string, int>> GetPartsPath()
        {
            // The list is created before the try, so a failure inside still returns whatever was
            // collected, or an empty list.
            List < KeyValuePair<string, int>>  partsPath= new List<KeyValuePair<string, int>>();
            try
            {
                if (GlobalParams.xmlMenuList != null && GlobalParams.xmlMenuList.Count > 0)
                {
                    // An empty or missing menu tree gives an empty part path list.
                    GetPathList(GlobalParams.xmlMenuList, partsPath);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }

            return partsPath;
        }

        /// <summary>
        /// 读取路径组件路径，插入列表
        /// </summary>
        private void GetPathList(List<MenuParamModel> menuList, List<KeyValuePair<string, int>> partsPathList)
        {
            try
            {
                // The walk is depth-first. A node's children are added before the node itself, so
                // nested part paths come before their parents.
                foreach (var item in menuList)
                {
                    if (item.menuParamModels != null && item.menuParamModels.Count > 0)
                    {
                        // A failure inside a sub-list is caught by that recursive call, so only
                        // that sub-list's loop stops and this level goes on.
                        GetPathList(item.menuParamModels, partsPathList);
                    }
                    if (!string.IsNullOrEmpty(item.MenuPath))
                    {
                        // The key is the part's path and the value is its open mode, so the
                        // loaders can tell forms, windows and classes apart.
                        KeyValuePair<string, int> pp = new KeyValuePair<string, int>(item.MenuPath,(int)item.Type);
                        // KeyValuePair compares both key and value, so duplicates are dropped only
                        // when both match. Example: the same path listed with types 1 and 2 gives
                        // two entries.
                        if (!partsPathList.Contains(pp))
                            partsPathList.Add(pp);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        private void LoadForms()
        {
            try
            {
                // FormParts gets FormPartsComplete as its callback, and its form parts share
                // GlobalParams.authList.
                FormParts = new AddInFormParts(GlobalParams.partPathList, GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicFormLanguages, GlobalParams.dicLoginUser, GlobalParams.authList, FormPartsComplete, GlobalParams.dicGlobalEvent,GlobalParams.GetExpiryDateDog);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        private void LoadWindows()
        {
            try
            {
                // WindowParts also uses FormPartsComplete, so a window part reporting "Login"
                // takes the same path as the login form.
                WindowParts = new AddInWindowParts(GlobalParams.partPathList, GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicFormLanguages, GlobalParams.dicLoginUser, GlobalParams.authList, FormPartsComplete,GlobalParams.dicGlobalEvent);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        private void LoadClass()
        {
            try
            {
                // ClassParts uses ClassPartsComplete and provides ext_ConfigPartLists, which
                // EquipmentLogin and Validation search.
                ClassParts = new AddInClassParts(GlobalParams.partPathList, GlobalParams.dicConfig, GlobalParams.dicLanguages, GlobalParams.dicFormLanguages, GlobalParams.dicLoginUser, GlobalParams.authList, ClassPartsComplete, GlobalParams.dicGlobalEvent);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Set when Alt or F4 goes down and cleared only when Alt goes up. It is used to catch
        /// Alt+F4.
        /// </summary>
        private bool AltKeyDown = false;
        /// <summary>
        /// Swallows F4 so that Alt+F4 cannot close the window, and sends F8 to the display as
        /// "InputBarcode".
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // While Alt is held, WPF reports keys as Key.System with the real key in SystemKey.
            // Reading SystemKey lets Alt+F4 be seen as F4.
            Key key = (e.Key == Key.System ? e.SystemKey : e.Key);
            // F4 also sets the flag, so the check below marks every F4 as handled, with or without
            // Alt.
            if (key == Key.LeftAlt || key == Key.RightAlt || key == Key.F4)
            {
                AltKeyDown = true;
            }
            if (key == Key.F4 && AltKeyDown)
            {
                e.Handled = true;
            }
            // F8 starts the display's barcode input, and the key is not marked handled.
            if(key == Key.F8)
            {
                if (AutoScaleCompose != null)
                {
                    AutoScaleCompose.Action("InputBarcode");
                }
            }
        }
        /// <summary>
        /// Only releasing Alt clears the flag. Releasing F4 leaves it set.
        /// </summary>
        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            Key key = (e.Key == Key.System ? e.SystemKey : e.Key);
            if (key == Key.LeftAlt || key == Key.RightAlt)
            {
                AltKeyDown = false;
            }
        }

        /// <summary>
        /// Applies the same running-machine check and confirmation as the Exit menu, and cancels
        /// the close unless the user answers Yes.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // A close while the machine is in Start, Handle or Bucket is cancelled after the
                // message is shown.
                if (ControllerLib.Business.Component.MachineAttribute.SystemButtonRun == SRunEnum.Start || ControllerLib.Business.Component.MachineAttribute.SystemButtonRun == SRunEnum.Handle || ControllerLib.Business.Component.MachineAttribute.SystemButtonRun == SRunEnum.Bucket)
                {
                    MessageBox.Show(Application.Current.FindResource("A602") == null ? "机台正在运转,无法退出" : Application.Current.FindResource("A602").ToString());
                    e.Cancel = true;
                    return;
                }
                // As in ClassPartsComplete, the question mark is added only when resource A603 is
                // found.
                MessageBoxResult messageBoxResult = MessageBox.Show(Application.Current.FindResource("A603") == null ? "确认退出系统" : Application.Current.FindResource("A603").ToString() + "?",
                                (Application.Current.FindResource("A601") == null ? "提示" : Application.Current.FindResource("A601").ToString()), MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (messageBoxResult == MessageBoxResult.Yes)
                {
                    if (AutoScaleCompose != null)
                    {
                        AutoScaleCompose.Action("Exit");
                    }
                    // The process ends here right after the display's "Exit" action, so closing
                    // does not go on through the normal WPF shutdown.
                    Environment.Exit(0);
                }                
                else
                    e.Cancel = true;
            }
            catch (Exception ex)
            {
                // If the check or the dialog throws, the process still exits, so a failure here
                // cannot leave the window impossible to close.
                Log.GetIns().WriteErrorLog(ex);
                Environment.Exit(0);
            }
        }
    }
}
