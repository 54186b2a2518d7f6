/*
 * Holds the program's process-wide static state and its dongle licence checks. The dictionaries
 * and lists are shared caches that other code fills and reads. dicConfig also supplies the keys
 * used here: "Language" picks a table in dicLanguages for the login-failure message, and
 * "connstring" and "DBIP" build the database connection for SqlTime. Each dongle method first
 * skips the dongle when the machine's UUID is listed in EncryptDog.NBCodes or
 * dongleCancel.ISEncrypt() is true; otherwise it logs in and checks the factory-test and expiry
 * state. Loading dicConfig and dicLanguages before InitLoadDog lets its failure message be
 * localized; without them the built-in text is shown.
 */
using AutoScale.ComposeParts;
using ComponentParts;
using FilesOperation;
using AutoScale.CommonClass.Mtd;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace AutoScale.CommonClass
{
    public class GlobalParams
    {
        public static AddInControlParts ControlParts;

        public static Loading loading;

        //语言集合
        //字典结构：语种--一张语言表的结构通过哈希表存储
        public static Dictionary<string, Hashtable> dicLanguages = new Dictionary<string, Hashtable>();

        //窗体中控件语言集合
        //字典结构：窗体名--控件名--当前语种的对应值
        public static Dictionary<string, Hashtable> dicFormLanguages = new Dictionary<string, Hashtable>();


        //系统配置参数,有必要时通过分装一个DicItem类目前暂定字符串值
        public static Dictionary<string, string> dicConfig = new Dictionary<string, string>();

        //登录成功后用账户缓存账户信息，这个只是为了免登时使用，本不应使用共有字典，因为系统就自带缓存单独使用的方案，但是为了
        //便于以后扩展，以及便于单向集成学习，采用此方法，即将账户信息放入一个体系当中方便调用
        public static Dictionary<string, string> dicLoginUser = new Dictionary<string, string>();

        //系统窗体菜单绝对路径
        public static List<KeyValuePair<string, int>> partPathList = new List<KeyValuePair<string, int>>();

        //用变量保存读取的菜单栏xml信息
        public static List<MenuParamModel> xmlMenuList = new List<MenuParamModel>();

        //权限数据替换语言库
        public static List<MenuParamModel> authList = new List<MenuParamModel>();

        //用于存储客户端全局事件当前产生次数的字典.字典索引为事件模块名称-每个模块使用一个hsahtable储存配置情况.
        public static DictionaryEx<string, Hashtable> dicGlobalEvent = new DictionaryEx<string, Hashtable>();

        public static Dictionary<string, Hashtable> SystemRealParams = new Dictionary<string, Hashtable>();

        /// <summary>
        /// 每个设备集成的实体引擎的全局缓存,key=typename
        /// </summary>
        public static List<KeyValuePair<string, IActionCompose>> EquipmentComposes = new List<KeyValuePair<string, IActionCompose>>();

        /// <summary>
        /// 加密狗验证服务
        /// </summary>
        private static EncryptDog encryptDog = new EncryptDog();

        /// <summary>
        /// 加密狗无限制控制
        /// </summary>
        private static EncryptDogCancel.EncryptDogCancel dongleCancel = new EncryptDogCancel.EncryptDogCancel();

        /// <summary>
        /// 软件启动时加密狗验证
        /// </summary>
        public static void InitLoadDog()
        {
            try
            {
                // A listed UUID or a true cancel flag ends the startup check here, without logging
                // in to the dongle.
                if (EncryptDog.NBCodes.Contains(FingerPrint.GetUUID()) || dongleCancel.ISEncrypt())
                {
                    return;
                }
                // After a successful login, factory-test mode only shows a notice and an expired
                // dongle is only logged to EncryptDogLog; startup continues in both cases.
                if (encryptDog.DogLogin())
                {
                    if (encryptDog.CheckFactoryTest())
                    {
                        MessageBox.Show("厂内试机中", "", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                    //检验加密狗有效期
                    else if (!encryptDog.CheckExpiryDate())
                    {
                        ArrayList records = new ArrayList();
                        records.Add("加密狗有效期验证失败,已过期");
                        Log.GetIns().WriteReadmeLog(records, FilesOperation.Log.LogType.Ex, "EncryptDogLog");
                    }
                }
                else
                {
                    string msg = "加密狗登录验证失败";
                    // Each lookup falls back to the built-in text, so a missing config key,
                    // language table or A0030 entry still leaves a message to show.
                    if (dicLanguages != null && dicConfig != null)
                    {
                        if (dicConfig.ContainsKey("Language"))
                        {
                            if (dicLanguages.ContainsKey(dicConfig["Language"]))
                            {
                                Hashtable ht = dicLanguages[dicConfig["Language"]];
                                if (ht != null && ht.ContainsKey("A0030"))
                                {
                                    msg = ht["A0030"].ToString();
                                }
                            }
                        }
                    }
                    MessageBox.Show(msg, "", MessageBoxButton.OK, MessageBoxImage.Hand);
                    // A failed login ends the process once the message is dismissed.
                    Environment.Exit(0);
                }
            }
            catch (Exception ex)
            {
                // Any exception from the fingerprint or dongle calls is logged and shown, and it
                // also ends the process, so startup never continues past an error here.
                FilesOperation.Log.GetIns().WriteErrorLog(ex, FilesOperation.Log.LogType.D);
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Hand);
                Environment.Exit(0);
            }

        }

        /// <summary>
        /// Reports whether the dongle is in factory-test mode. It returns true only when login
        /// succeeds and CheckFactoryTest is true. Exempt machines, failed logins and exceptions
        /// give false, and expiry is not checked.
        /// </summary>
        public static bool TipFactoryTestDog()
        {
            bool runstate = false;
            try
            {
                if (EncryptDog.NBCodes.Contains(FingerPrint.GetUUID()) || dongleCancel.ISEncrypt())
                {
                    return false;
                }
                if (encryptDog.DogLogin())
                {
                    if (encryptDog.CheckFactoryTest())
                    {
                        runstate = true;
                    }
                }
            }
            catch (Exception ex)
            {
                FilesOperation.Log.GetIns().WriteErrorLog(ex, FilesOperation.Log.LogType.D);
            }
            return runstate;
        }

        /// <summary>
        /// 控制软件运行是否需要加密狗验证。
        /// </summary>
        /// <returns></returns>
        public static bool RunButtonDog()
        {
            // Outcome by case: exempt machine gives true, failed login gives false, factory test
            // gives true, expired gives false, and otherwise true. Factory test and each failure
            // add a line to EncryptDogLog; an exception is logged and gives false.
            bool runstate = false;
            try
            {
                if (EncryptDog.NBCodes.Contains(FingerPrint.GetUUID()) || dongleCancel.ISEncrypt())
                {
                    return true;
                }
                if (encryptDog.DogLogin())
                {
                    if (encryptDog.CheckFactoryTest())
                    {
                        var records = new ArrayList();
                        records.Add("厂内试机中");
                        Log.GetIns().WriteReadmeLog(records, FilesOperation.Log.LogType.Ex, "EncryptDogLog");
                        runstate = true;
                    }
                    //检验加密狗有效期
                    else if (!encryptDog.CheckExpiryDate())
                    {
                        var records = new ArrayList();
                        records.Add("加密狗有效期验证失败,已过期");
                        Log.GetIns().WriteReadmeLog(records, FilesOperation.Log.LogType.Ex, "EncryptDogLog");
                    }
                    else
                    {
                        runstate = true;
                    }
                }
                else
                {
                    var records = new ArrayList();
                    records.Add("加密狗登录验证失败");
                    Log.GetIns().WriteReadmeLog(records, FilesOperation.Log.LogType.Ex, "EncryptDogLog");
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, FilesOperation.Log.LogType.D);
            }
            return runstate;
        }

        /// <summary>
        /// args[0] must be a bool. True asks whether running is allowed (RunButtonDog); false asks
        /// whether factory-test mode is on (TipFactoryTestDog). The result is a boxed bool. Null or
        /// empty args give false, and a non-bool first argument throws an InvalidCastException that
        /// is logged and gives false.
        /// </summary>
        public static object SystemRunDog(params object[] args)
        {
            try
            {
                if (args != null && args.Count() > 0)
                {
                    bool runstate = (bool)args[0];
                    if (runstate)
                    {
                        // Same exemption test as inside RunButtonDog, which also answers true for
                        // an exempt machine.
                        if (EncryptDog.NBCodes.Contains(FingerPrint.GetUUID()) || dongleCancel.ISEncrypt())
                        {
                            return true;
                        }
                        return RunButtonDog();

                    }
                    else
                    {
                        // Exempt machines report no factory test, matching TipFactoryTestDog.
                        if (EncryptDog.NBCodes.Contains(FingerPrint.GetUUID()) || dongleCancel.ISEncrypt())
                        {
                            return false;
                        }
                        return TipFactoryTestDog();

                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                FilesOperation.Log.GetIns().WriteErrorLog(ex, FilesOperation.Log.LogType.D);
                return false;
            }
        }

        /// <summary>
        /// Returns the dongle's value unchanged, or an empty string when the call throws.
        /// </summary>
        public static object GetExpiryDateDog()
        {
            try
            {
                return encryptDog.GetExpiryDate();
            }
            catch (Exception ex)
            {
                FilesOperation.Log.GetIns().WriteErrorLog(ex, FilesOperation.Log.LogType.D);
                return "";
            }

        }

        /// <summary>
        /// 和服务器同步时间。
        /// </summary>
        /// <returns></returns>
        public static bool SqlTime()
        {
            try
            {
                // The connstring setting is a format template, filled with DBIP as argument 0 and
                // 15 as argument 1. A missing key throws before any connection is tried.
                ControllerDAL.D_AppConfig appConfig = new ControllerDAL.D_AppConfig(string.Format(
                    dicConfig["connstring"],
                    dicConfig["DBIP"],
                    15
                    ));
                return appConfig.GetSQLDateTime();

            }
            catch (Exception ex)
            {

                FilesOperation.Log.GetIns().WriteErrorLog(ex, FilesOperation.Log.LogType.D);
                // Only missing settings land here (GetSQLDateTime answers false itself when the
                // server can't be reached); they report success, so they never block the caller.
                return true;
            }
        }

        public static void SQLServerStart()
        {
            try
            {
                // Restarts the service named MSSQL$SQLEXPRESS. A missing service or lacking rights
                // raises an exception that is only logged.
                var sql = new System.ServiceProcess.ServiceController("MSSQL$SQLEXPRESS");

                if (sql.Status != System.ServiceProcess.ServiceControllerStatus.Stopped)
                {
                    sql.Stop();
                    // Waits at most 30 seconds; if the service has not stopped by then, the
                    // timeout exception skips the start below.
                    sql.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                }
                // ServiceController caches Status, so it must be refreshed before the check below
                // can see the stopped state.
                sql.Refresh();

                if (sql.Status == System.ServiceProcess.ServiceControllerStatus.Stopped)
                {
                    // Start returns without waiting for the service to reach Running.
                    sql.Start();
                }
            }
            catch (Exception ex)
            {
                FilesOperation.Log.GetIns().WriteErrorLog(ex, FilesOperation.Log.LogType.D);
            }
        }
    }
}
