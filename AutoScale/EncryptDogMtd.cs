/*
 * Wraps an AutoScaleEncrypt checker built with the value 30 and turns its events into the
 * EncryptDogState flag and lines in the EncryptDogLog file. On login failure, it also exits the
 * process. The checker's timer event calls AppEncryptDogCheck, and WORunEncryptDogCheck is the
 * on-demand check. Both return early when FingerPrint.GetUUID() is listed in NBCodes or
 * dongleCancel.ISEncrypt() is true. WORunEncryptDogCheck reads EncryptDogState right after calling
 * the checker, so it sees whatever the handlers have set by then. Exceptions in each method are
 * shown in message boxes rather than rethrown.
 */
using AutoScaleEncryptDogMtd;
using FilesOperation;
using System;
using System.Collections;
using System.Linq;
using System.Windows;

namespace AutoScale
{
    public class EncryptDogMtd
    {
        private AutoScaleEncryptDogMtd.AutoScaleEncrypt autoScaleEncrypt;
        public EncryptDogMtd()
        {
            autoScaleEncrypt = new AutoScaleEncryptDogMtd.AutoScaleEncrypt(30);
            //注册加密狗事件
            autoScaleEncrypt.DogLoginFailEvent += new AutoScaleEncryptDogMtd.AutoScaleEncrypt.AutoScaleEncryptEvents(this.AutoScaleEncrypt_DogLoginFailEvent);
            // The handlers are attached in the constructor, so every check later started through
            // this object reaches them.
            autoScaleEncrypt.FactoryTestEvent += new AutoScaleEncryptDogMtd.AutoScaleEncrypt.AutoScaleEncryptEvents(this.AutoScaleEncrypt_FactoryTestEvent);
            autoScaleEncrypt.ExpDateCheckFailEvent += new AutoScaleEncryptDogMtd.AutoScaleEncrypt.AutoScaleEncryptEvents(this.AutoScaleEncrypt_ExpDateCheckFailEvent);
            autoScaleEncrypt.ExpDataPastEvent += new AutoScaleEncryptDogMtd.AutoScaleEncrypt.AutoScaleEncryptEvents(this.AutoScaleEncrypt_ExpDataPastEvent);
            autoScaleEncrypt.DogCheckPassEvent += new AutoScaleEncryptDogMtd.AutoScaleEncrypt.AutoScaleEncryptEvents(this.AutoScaleEncrypt_DogCheckPassEvent);
            autoScaleEncrypt.DoTimerDogCheckEvent += new AutoScaleEncryptDogMtd.AutoScaleEncrypt.AutoScaleEncryptEvents(this.AutoScaleEncrypt_DoTimerDogCheckEvent);
        }
        /// <summary>
        /// This is a reused log buffer. Each handler clears it before adding its one message, so
        /// each write carries only that message.
        /// </summary>
        ArrayList arrLog = new ArrayList();

        public void AutoScaleEncrypt_DogLoginFailEvent(object obj)
        {
            try
            {
                // Login failure ends the program. The flag is cleared, the A0030 resource text is
                // shown, the status is logged, and Environment.Exit(0) terminates the process.
                this.EncryptDogState = false;
                MessageBox.Show(Application.Current.FindResource("A0030").ToString(), "", MessageBoxButton.OK, MessageBoxImage.Error);
                arrLog.Clear();
                arrLog.Add("加密狗登录验证失败,错误状态：" + obj.ToString());
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DEBUG, this.logFileName);
                Environment.Exit(0);//退出所有线程
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        public void AutoScaleEncrypt_FactoryTestEvent(object obj)
        {
            try
            {
                // A factory-test event marks the dongle state as valid.
                this.EncryptDogState = true;
                System.Convert.ToBoolean(obj);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        public void AutoScaleEncrypt_ExpDateCheckFailEvent(object obj)
        {
            try
            {
                arrLog.Clear();
                arrLog.Add("加密狗有效期验证失败,错误状态：" + obj.ToString());
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DEBUG, this.logFileName);
                // Expiry-check failure, like the expired event below, clears the flag and logs to
                // the same file. Unlike login failure, it leaves the application running.
                this.EncryptDogState = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// logFileName names the file every handler writes to. dongleCancel supplies the ISEncrypt
        /// check consulted before each dongle check.
        /// </summary>
        string logFileName = "EncryptDogLog"; EncryptDogCancel.EncryptDogCancel dongleCancel = new EncryptDogCancel.EncryptDogCancel();
        public void AutoScaleEncrypt_ExpDataPastEvent(object obj)
        {
            try
            {
                arrLog.Clear();
                arrLog.Add("加密狗有效期验证失败,已过期");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DEBUG, this.logFileName);
                this.EncryptDogState = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        public void AutoScaleEncrypt_DogCheckPassEvent(object obj)
        {
            try
            {
                this.EncryptDogState = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Runs on the checker's timer and goes through the same early-return rules as
        /// AppEncryptDogCheck.
        /// </summary>
        public void AutoScaleEncrypt_DoTimerDogCheckEvent(object obj)
        {
            try
            {
                AppEncryptDogCheck();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Starts false. Only the event handlers and the early-return path of WORunEncryptDogCheck
        /// change it.
        /// </summary>
        public bool EncryptDogState { get; set; }

        /// <summary>
        /// 定时器定期验证 (静态验证)
        /// </summary>
        public void AppEncryptDogCheck()
        {
            try
            {
                // A listed UUID, or ISEncrypt() returning true, skips the timer check and leaves
                // EncryptDogState as it was.
                if (NBCodes.Contains(AutoScale.CommonClass.Mtd.FingerPrint.GetUUID()) || dongleCancel.ISEncrypt())
                    return;
                // The timer path passes true, and WORunEncryptDogCheck passes false.
                autoScaleEncrypt.AutoScaleEncryptDogCheck(true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public void WORunEncryptDogCheck()
        {
            try
            {
                if (NBCodes.Contains(AutoScale.CommonClass.Mtd.FingerPrint.GetUUID()) || dongleCancel.ISEncrypt())
                {
                    // Unlike the timer path, this early return sets the flag to true, so a later
                    // read does not see a stale false.
                    this.EncryptDogState = true;
                    return;
                }
                autoScaleEncrypt.AutoScaleEncryptDogCheck(false);
                // The method returns nothing. It only logs a start failure, so callers must read
                // EncryptDogState themselves.
                if (!this.EncryptDogState)
                {
                    arrLog.Clear();
                    arrLog.Add("工单启动失败,加密狗已过期");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.DEBUG, this.logFileName);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// 获取过期日期
        /// </summary>
        public string GetExpiryDate()
        {
            string ExpiryDate=string.Empty;
            try
            {
                // Passes through the checker's expiry text. After an exception, the message box is
                // shown and the empty string is returned.
                ExpiryDate = autoScaleEncrypt.GetExpiryDate();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return ExpiryDate;
        }
        /// <summary>
        /// 获取工厂测试
        /// </summary>
        public bool GetFactoryTest()
        {
            bool status = false;
            try
            {
                // After an exception, the message box is shown and false is returned.
                status = autoScaleEncrypt.CheckFactoryTest();
                 
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return status;
        }

        /// <summary>
        /// FingerPrint.GetUUID() is matched against this list with Contains, which is an exact,
        /// case-sensitive string comparison.
        /// </summary>
        static public string[] NBCodes = new string[] {"9E06C701-53C8-11CB-A96E-A19063A2AB9A",
                                                           "9A7B-1C1D-BBF5-A91E-E30F-A924-A926-0735",
                                                           "93BC-DFE2-EAEF-FBC3-E6FF-39D1-3B60-4F23",
                                                           "49C3B6CC-3482-11B2-A85C-8665CC4E2ADD",
                                                           "EB3E-DBCB-8313-ED39-D323-793E-F1F5-9D78",
                                                           "1777E581-54AD-11CB-B51C-B5A6F6E660BB",
                                                           "4C4C4544-0034-5A10-8033-C6C04F5A5931",
                                                           "39DE1481-5455-11CB-9F65-A979F9D5BEBE",
                                                           "CD64CEE1-8F29-11DE-946C-818D8A02FDE3",
                                                           "554C1E01-545B-11CB-B4D4-80903495553F",
                                                           "DC01EC01-53C4-11CB-A8D0-F7974BA934DA"};
    }
}
