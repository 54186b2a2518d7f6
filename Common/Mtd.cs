/*
 * Holds the program's settings as static fields with defaults, shared by every part of the
 * process, and resolves word codes to text in the current language. Each value stays at its
 * default until something assigns it. The file paths are fixed once, under the program folder,
 * when the type is first used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace Common
{
    /// <summary>
    /// The program's settings, one process-wide set: App.LoadConfig fills them at start-up from
    /// the appSettings, and every part reads them from here.
    /// </summary>
    public class Mtd
    {
        /// <summary>
        /// Protected so that nothing outside the class or its subclasses makes an instance; every
        /// member is static.
        /// </summary>
        protected Mtd() { }

        private static readonly string BaseDir = AppDomain.CurrentDomain.BaseDirectory;

        public static string LineNo = "A";
        public static string ScaleType = string.Empty;
        public static string MasterScaleType = string.Empty;
        public static string AssistantScaleType = string.Empty;
        /// <summary>
        /// These settings are kept as text even where the defaults look numeric, such as "0" and
        /// "1".
        /// </summary>
        public static string CommType = "0";
        public static string Language = "zh-CN";
        /// <summary>
        /// LanguageDB has no default and stays null until it is set.
        /// </summary>
        public static string LanguageDB;
        public static string BU_Code = "A1";
        public static string MachineID = "1";
        public static string AllowDeleteFormula = "0";
        public static string BarcodeCheckingType = string.Empty;
        public static string ImportPath = "D\\File";
        public static string LEDboardIP = string.Empty;
        public static string WeighingType = string.Empty;

        /// <summary>
        /// The flags all start false and the counts at 0, except the DecimalDigit fields, which
        /// start at 2.
        /// </summary>
        public static bool UseAutomaticControl;
        public static bool PackingScaleExist;
        public static bool RubberScaleExist;
        public static bool MESExist;
        public static bool FormulaNeedVerify;
        public static bool TransferDataToERP;
        public static bool DataCollectionUseMysql;
        public static bool UseConstantTempMixing;
        public static bool IntegratedDbMode;
        public static bool UseElectValvePosit;
        public static bool FoolProofing;
        public static bool UseModbusInterface;
        public static bool UseHighMixerControl;
        public static bool UseLowMixerControl;
        public static bool isHighMixerSpeed;
        public static bool BasicInfoStoragePC;
        public static bool isAutoCheckScale;
        public static bool IsUseFinger;
        public static bool IsFingerLogin;
        public static bool ShowFormulaName;
        public static bool ShowPartName;
        public static bool FanSupplySystem;
        public static bool LEDboard;
        public static bool MaterialNeedExpDate;
        public static bool MultiLanguageUseXml;
        public static bool BeltConveyorExist;
        public static bool UseAutoLogout;

        public static int HighMixerORBanburyMixer;
        public static int LowMixerBatch;
        public static int BucketLowGaugeValue;
        public static int DecimalDigit_H = 2;
        public static int DecimalDigit_D = 2;
        public static int DecimalDigit_L = 2;
        public static int DecimalDigit_J = 2;
        public static int LogoutSeconds;
        public static int LogoutSecondsDefault;

        public static decimal PowderScaleCalibrationWeight;
        public static decimal LiquidScaleCalibrationWeight;
        public static decimal AutoCheckScaleTolerance;

        /// <summary>Language code → (word code → text).</summary>
        public static Dictionary<string, Hashtable> dicLanguages = new Dictionary<string, Hashtable>();
        /// <summary>The DAL's word bank (WordCode, LanguageCode, LanguageText), when loaded.</summary>
        public static DataTable dtMultiLanguageWordBank;

        /// <summary>
        /// Computed once from BaseDir during type initialization.
        /// </summary>
        public static string filePathWordBank = Path.Combine(BaseDir, "MultiLanguageWordBank.xml");
        public static string WordLangMapping = Path.Combine(BaseDir, "WordLangMapping.xml");
        public static string FilePathDeviceParameters = Path.Combine(BaseDir, "Parameter", "DeviceParameters.xml");
        public static string FilePathDefaultScaleConfig = Path.Combine(BaseDir, "Parameter", "DefaultScaleConfig.xml");
        public static string FilePathSwitchParameters = Path.Combine(BaseDir, "Parameter", "SwitchParameters.xml");
        public static string FilePathDefaultSwitchParameters = Path.Combine(BaseDir, "Parameter", "DefaultSwitchParameters.xml");

        /// <summary>
        /// The text of a word code in the current language, or the fallback text when the code is
        /// blank or the language table lacks it.
        /// </summary>
        public static string LanguageTips(string languageCode, string fallbackText)
        {
            Hashtable table;
            // Each step is checked so that a blank code or a missing language, table or entry
            // falls through to the fallback. For example, with Language "zh-CN" and no "W1120" in
            // its table, LanguageTips("W1120", "x") returns "x".
            if (!string.IsNullOrWhiteSpace(languageCode) && Language != null && dicLanguages != null
                && dicLanguages.TryGetValue(Language, out table) && table != null && table[languageCode] != null)
            {
                // An entry that is not a string is turned into text with ToString.
                return table[languageCode].ToString();
            }
            return fallbackText;
        }
    }
}
