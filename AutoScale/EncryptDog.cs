/*
 * Checks a hardware dongle through EncryptDogAPI in three ways: whether a feature logs in and its
 * data file matches a fixed reference ciphertext, whether a factory-test flag is set, and how many
 * days remain before a feature expires. DogLogin, CheckFactoryTest and EncryptDogCheck share one
 * dogAPI object. Each Login overwrites that object's EncryptDogStatus and EncryptDog, and the code
 * reads them right after, so overlapping calls on one instance would read each other's status.
 * GetExpiryDate and the static GetExpDateDays each create their own EncryptDogAPI. Failures are
 * logged or mapped to UNKNOW_ERROR rather than thrown.
 */
using FilesOperation;
using System;
using WinSoftEncrypt;

namespace AutoScale
{
    /// <summary>
    /// 加密狗内容
    /// </summary>
    public class EncryptDog
    {
        /// <summary>
        /// Its EncryptDogStatus property holds the result of the last API call, which is why each
        /// call is followed at once by a status check.
        /// </summary>
        private EncryptDogAPI dogAPI;

        public EncryptDog()
        {
            this.dogAPI = new EncryptDogAPI();
        }

        /// <summary>
        /// 加密狗验证
        /// </summary>
        public bool DogLogin()
        {
            // The result is true only when EncryptDogCheck(1, 1) reports NO_ERROR, meaning feature
            // 1 logged in and data file 1 matched the reference. Any exception is logged and gives
            // false.
            bool result = false;
            try
            {
                EncryptDogStatus status;
                status = EncryptDogCheck(1, 1);
                if (status == EncryptDogStatus.NO_ERROR)
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.WORKORDER);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 验证是否开启工厂测试
        /// </summary>
        public bool CheckFactoryTest()
        {
            bool result = false;
            try
            {
                // Logs into feature 1 and reads data file 2. The flag is on only when the content
                // is exactly "Y", so " Y", "y" or any other text gives false.
                dogAPI.EncryptDog = dogAPI.Login(1);
                if (dogAPI.EncryptDogStatus== EncryptDogStatus.NO_ERROR && dogAPI.EncryptDog != null && dogAPI.EncryptDog.IsLoggedIn())
                {
                    string ReadStr = dogAPI.ReadDataFile(dogAPI.EncryptDog, 2);
                    if (dogAPI.EncryptDogStatus == EncryptDogStatus.NO_ERROR && !string.IsNullOrWhiteSpace(ReadStr))
                    {
                        result = ReadStr == "Y";
                    }
                }
                // Logout runs whenever Login returned a handle, whether or not the read succeeded.
                if (dogAPI.EncryptDog != null)
                    dogAPI.Logout(dogAPI.EncryptDog);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.WORKORDER);
                result = false;
            }
            
            return result;
        }

        /// <summary>
        /// 验证是否过期
        /// </summary>
        public bool CheckExpiryDate()
        {
            // Gets the remaining days of feature 2 through GetExpDateDays. A result of 0 means the
            // expiry day equals the dongle's current day and gives false. For example, an expiry
            // one day after the dongle's date gives expDay 1 and true.
            bool result = false;
            try
            {
                EncryptDogStatus status = EncryptDogStatus.NO_ERROR;
                int expDay = -1;
                status = GetExpDateDays(2, ref expDay);
                if (status == EncryptDogStatus.NO_ERROR && expDay != 0)
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.WORKORDER);
            }
            
            return result;
        }

        /// <summary>
        /// 获取加密狗过期时间
        /// </summary>

        public string GetExpiryDate()
        {
            // Returns the raw feature-2 expiry text from a separate EncryptDogAPI. "1" means the
            // dongle logged in but returned no date, "-1" means no logged-in handle was obtained,
            // and an exception leaves "". Callers must tell these markers apart from a real date
            // string.
            string result = "";
            try
            {
                EncryptDogAPI dog = new EncryptDogAPI();
                dog.EncryptDog = dog.Login(2);
                if (dog.EncryptDog != null && dog.EncryptDog.IsLoggedIn())
                {
                    string ExpDate = dog.GetDogFeatureDate(dog.EncryptDog);
                    if (!string.IsNullOrWhiteSpace(ExpDate))
                    {
                        result = ExpDate;
                    }
                    else
                    {
                        result = "1";
                    }
                }
                else
                {
                    result = "-1";
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.WORKORDER);
            }
            
            return result;
        }

        /// <summary>
        /// 加密狗校验
        /// </summary>
        public EncryptDogStatus EncryptDogCheck(int FeatureID, int DataFileID)
        {
            EncryptDogStatus status = EncryptDogStatus.NO_ERROR;
            try
            {
                // This is the fixed reference ciphertext. The check passes only if encrypting the
                // data-file content reproduces it and decrypting it reproduces the content, so the
                // dongle must be consistent in both directions.
                string EncStr = "pzyJnDox4r665MVNI8ZTdg==";//加密数据源
                string ReadStr = string.Empty;//读取的数据
                string WriteStr = string.Empty;//加密后的数据
                string EncStr1= string.Empty;//解密后的数据
                this.dogAPI.EncryptDog = this.dogAPI.Login(FeatureID);
                if (dogAPI.EncryptDogStatus == EncryptDogStatus.NO_ERROR && dogAPI.EncryptDog != null && dogAPI.EncryptDog.IsLoggedIn())
                {
                    EncStr1 = dogAPI.DecryptData(dogAPI.EncryptDog, EncStr);

                    // ReadStr may be empty or the read may fail. WriteStr then stays empty, and
                    // the comparison below fails.
                    ReadStr = dogAPI.ReadDataFile(dogAPI.EncryptDog, DataFileID);
                    if (dogAPI.EncryptDogStatus == EncryptDogStatus.NO_ERROR && !string.IsNullOrWhiteSpace(ReadStr))
                         WriteStr = dogAPI.EncryptData(dogAPI.EncryptDog, ReadStr);

                    // A mismatch overwrites the API status with UNKNOW_ERROR, so the single status
                    // read below reports it. When login failed, Login's own status is returned
                    // unchanged.
                    if (!WriteStr.Equals(EncStr) || !ReadStr.Equals(EncStr1))
                        dogAPI.EncryptDogStatus= EncryptDogStatus.UNKNOW_ERROR;
                }
                status = dogAPI.EncryptDogStatus;
                if (dogAPI.EncryptDog != null) dogAPI.Logout(dogAPI.EncryptDog);
            }
            catch
            {
                // Logout also runs in the exception path, so a handle obtained before the failure
                // is logged out before UNKNOW_ERROR is returned.
                if (dogAPI.EncryptDog != null) dogAPI.Logout(dogAPI.EncryptDog);
                status = EncryptDogStatus.UNKNOW_ERROR;
            }
            
            return status;
        }

        /// <summary>
        /// 计算加密狗过期时间
        /// </summary>
        static public EncryptDogStatus GetExpDateDays(int FeatureID, ref int expDay)
        {
            // Computes whole days between the feature's expiry date and the dongle's own clock.
            // expDay is written only on the success path, so callers must preset it. For example,
            // if the expiry parses to day X at midnight and the dongle time is day X-3 at 15:40,
            // curDate becomes day X-3 at midnight and expDay is 3.
            EncryptDogStatus status = EncryptDogStatus.NO_ERROR;
            EncryptDogAPI dog = new EncryptDogAPI();
            try
            {
                dog.EncryptDog = dog.Login(FeatureID);
                if (dog.EncryptDog != null && dog.EncryptDog.IsLoggedIn())
                {
                    //获取过期时间
                    string ExpDate = dog.GetDogFeatureDate(dog.EncryptDog);
                    if (!string.IsNullOrWhiteSpace(ExpDate))
                    {
                        //获取加密狗当前时间
                        string CurDate = dog.GetDogTime(dog.EncryptDog);
                        if (dog.EncryptDogStatus == EncryptDogStatus.NO_ERROR && !string.IsNullOrWhiteSpace(CurDate))
                        {
                            // Convert.ToDateTime parses with the current culture and throws
                            // FormatException on unparsable text. The catch turns that into
                            // UNKNOW_ERROR after logging out.
                            DateTime expDate = Convert.ToDateTime(ExpDate);
                            // The round trip through a yyyy-MM-dd string cuts the dongle time to
                            // midnight, so the time of day cannot shorten the day count by one.
                            DateTime curDate = Convert.ToDateTime(Convert.ToDateTime(CurDate).ToString("yyyy-MM-dd"));
                            TimeSpan diff = expDate - curDate;
                            expDay = diff.Days;
                        }
                        else
                            status = dog.EncryptDogStatus;
                    }
                }
                else
                    status = dog.EncryptDogStatus;
                if (dog.EncryptDog != null) dog.Logout(dog.EncryptDog);
            }
            catch
            {
                if (dog.EncryptDog != null) dog.Logout(dog.EncryptDog);
                status = EncryptDogStatus.UNKNOW_ERROR;
            }
            
            return status;
        }
        static public string[] NBCodes = new string[] {"9E06C701-53C8-11CB-A96E-A19063A2AB9A",
                                                           "9A7B-1C1D-BBF5-A91E-E30F-A924-A926-0735",
                                                           "93BC-DFE2-EAEF-FBC3-E6FF-39D1-3B60-4F23",
                                                           "49C3B6CC-3482-11B2-A85C-8665CC4E2ADD",
                                                           "EB3E-DBCB-8313-ED39-D323-793E-F1F5-9D78",
                                                           "1777E581-54AD-11CB-B51C-B5A6F6E660BB",
                                                           "4C4C4544-0034-5A10-8033-C6C04F5A5931",
                                                            "CAF3DA4C-2ED3-11B2-A85C-8C6E9F8190F7",
                                                           "39DE1481-5455-11CB-9F65-A979F9D5BEBE",
                                                           "CD64CEE1-8F29-11DE-946C-818D8A02FDE3",
                                                           "554C1E01-545B-11CB-B4D4-80903495553F",
                                                           "DC01EC01-53C4-11CB-A8D0-F7974BA934DA",
                                                           "8BC7A54C-3009-11B2-A85C-AE38F811FD94",
                                                           "76537ACC-300B-11B2-A85C-983F12475130"};
    }
}
