using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using ControllerLib.Business.Model;
using ControllerLib.Business.Scales;
using Opc.Ua.Reference.Client;

namespace ControllerLib.Business.Component
{
    /// <summary>A notifying object whose changes the screens bind to and the machine logs.</summary>
    public abstract class NotifyState : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Raised with the property's name and new value when a value really changes.</summary>
        public event Action<string, object> ValueChange;

        protected void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            if (Equals(field, value)) return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            ValueChange?.Invoke(name, value);
        }
    }

    /// <summary>
    /// A machine's or a mixer's mode as its PLC reports it, and the state its run button stands in:
    /// idle 自动启动 in automatic mode or 剂量启动 in manual dosing, running 清料, paused 清料停止.
    /// </summary>
    public class RunStateModel : NotifyState
    {
        private bool auto, remote, running, paused;
        private SRunEnum runState = SRunEnum.剂量启动;
        public bool Auto { get { return auto; } set { Set(ref auto, value); Follow(); } }
        public bool Remote { get { return remote; } set { Set(ref remote, value); } }
        public bool Running { get { return running; } set { Set(ref running, value); Follow(); } }
        public bool Paused { get { return paused; } set { Set(ref paused, value); Follow(); } }
        public SRunEnum RunState { get { return runState; } private set { Set(ref runState, value); } }

        private void Follow()
        {
            RunState = !Running ? (Auto ? SRunEnum.自动启动 : SRunEnum.剂量启动) : Paused ? SRunEnum.清料停止 : SRunEnum.清料;
        }
    }

    /// <summary>The machine's state: starting, running, automatic, remote, factory-trial mark.</summary>
    public class SystemStateModel : RunStateModel
    {
        private bool loading;
        private object factoryDog;
        public bool Loading { get { return loading; } set { Set(ref loading, value); } }
        /// <summary>Whether the factory-trial mark shows (a WPF Visibility).</summary>
        public object FactoryDog { get { return factoryDog; } set { Set(ref factoryDog, value); } }
    }

    /// <summary>An alarm the PLC raises; its text follows the language.</summary>
    public class AlarmItem : NotifyState
    {
        private string alarmMsg;
        public int ServerNum { get; set; }
        public string AlarmCode { get; set; }
        public string AlarmMsg { get { return alarmMsg; } set { Set(ref alarmMsg, value); } }
        public DateTime AlarmTime { get; set; }
    }

    /// <summary>The alarms standing now.</summary>
    public class AlarmMsgModel : NotifyState
    {
        public ObservableCollection<AlarmItem> AlarmLists { get; } = new ObservableCollection<AlarmItem>();
        private bool isShow;
        /// <summary>Whether the QR code of the alarm help shows.</summary>
        public bool IsShow { get { return isShow; } set { Set(ref isShow, value); } }
    }

    /// <summary>A mixer's mode as its PLC reports it, and its run button's state.</summary>
    public class MixerPropertyModel : RunStateModel
    {
    }

    /// <summary>A mixer's live process values.</summary>
    public class MixerRealTimeModel : NotifyState
    {
        private double temperature, pressure, speed, current, power;
        public double Temperature { get { return temperature; } set { Set(ref temperature, value); } }
        public double Pressure { get { return pressure; } set { Set(ref pressure, value); } }
        public double Speed { get { return speed; } set { Set(ref speed, value); } }
        public double Current { get { return current; } set { Set(ref current, value); } }
        public double Power { get { return power; } set { Set(ref power, value); } }
    }

    /// <summary>A mixer's doors and ram.</summary>
    public class MixerValveStateModel : NotifyState
    {
        private bool feedDoor, dischargeDoor, ram;
        public bool FeedDoor { get { return feedDoor; } set { Set(ref feedDoor, value); } }
        public bool DischargeDoor { get { return dischargeDoor; } set { Set(ref dischargeDoor, value); } }
        public bool Ram { get { return ram; } set { Set(ref ram, value); } }
    }

    /// <summary>The belt conveyor's values as the main PLC reports them (group BeltConveyor).</summary>
    public class BeltingModel : NotifyState
    {
        private double beltSpeed, beltRunTime;
        public double BeltSpeed { get { return beltSpeed; } set { Set(ref beltSpeed, value); } }
        public double BeltRunTime { get { return beltRunTime; } set { Set(ref beltRunTime, value); } }
    }

    /// <summary>What the check of a material barcode answers: its error number (0, or 91–94 as IsValidBarcode gives them), its material and its weight.</summary>
    public class BarcodeCheck
    {
        public int ErrorNo { get; set; }
        public string MaterialNo { get; set; }
        public decimal Weight { get; set; }
    }

    /// <summary>A scale weighed by hand or by scanning the material's barcode (rubber scan, manual scale).</summary>
    public class ManualScanScale
    {
        private readonly Dictionary<string, string> dicConfig;

        public ManualScanScale(Dictionary<string, string> dicConfig)
        {
            this.dicConfig = dicConfig;
            GetManualScaleConfigs();
        }

        public MeasuringSectionModel MeasuringSection { get; set; } = new MeasuringSectionModel();

        /// <summary>The barcodes taken for the current section.</summary>
        public List<string> Barcodes { get; } = new List<string>();

        /// <summary>Checks a barcode (null when it is unknown); the machine gives the database's check.</summary>
        public Func<string, BarcodeCheck> CheckBarcode { get; set; }

        /// <summary>The text of a word code in the program's language, else the fallback.</summary>
        public Func<string, string, string> Text { get; set; } = (code, fallback) => fallback;

        private static readonly Dictionary<string, string> Refusals = new Dictionary<string, string>
        {
            { "A0091", "条码不存在" }, { "A0093", "条码已使用" }, { "A0094", "原料已过期" }, { "A0095", "原料不在当前配方中" }
        };

        /// <summary>Takes the lines weighed by hand of the batch: none has a barcode's weight yet, no barcode is taken.</summary>
        public void Fill(MeasuringSectionModel section)
        {
            foreach (FormulaDetailModel line in section.FormulaDetailModels) line.BarcodeWeight = 0;
            MeasuringSection.Fill(section);
            lock (Barcodes) Barcodes.Clear();
        }

        /// <summary>
        /// Takes a scanned or typed barcode: the line of its material gets the barcode's weight and
        /// null is answered. Refused, with the word code answered: a barcode the check does not
        /// know (A0091), finds used (A0093) or expired (A0094), and one whose material is no line
        /// of the section (A0095). A material weighed by hand is in no bin, so the check's "no bin
        /// or channel" (92) does not refuse it.
        /// </summary>
        public string TakeBarcode(string barcode)
        {
            BarcodeCheck check = CheckBarcode == null ? null : CheckBarcode(barcode);
            if (check == null || check.MaterialNo == null) return "A0091";
            if (check.ErrorNo != 0 && check.ErrorNo != 92) return "A00" + check.ErrorNo;
            FormulaDetailModel line = MeasuringSection.FormulaDetailModels.FirstOrDefault(l => l.MaterialNo == check.MaterialNo);
            if (line == null) return "A0095";
            line.BarcodeWeight += check.Weight;
            lock (Barcodes) Barcodes.Add(barcode);
            return null;
        }

        /// <summary>Whether the manual scale is used and how it is reached (ManualScaleConfig, "Y-2").</summary>
        public bool ManualScaleUse { get; private set; }
        public int ManualScaleCommType { get; private set; }

        /// <summary>Reads the manual scale's settings again.</summary>
        public void GetManualScaleConfigs()
        {
            string value;
            if (dicConfig == null || !dicConfig.TryGetValue("ManualScaleConfig", out value) || value == null) return;
            string[] parts = value.Split(new[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
            ManualScaleUse = parts.Length > 0 && parts[0] == "Y";
            int commType;
            if (parts.Length > 1 && int.TryParse(parts[1], out commType)) ManualScaleCommType = commType;
        }

        /// <summary>Asks the operator for a barcode the scanner could not read, and takes it.</summary>
        public void ShowManualInputBarcode()
        {
            using (Form form = new Form { Text = "Barcode", Width = 360, Height = 130, StartPosition = FormStartPosition.CenterScreen, TopMost = true })
            {
                TextBox box = new TextBox { Dock = DockStyle.Top };
                Button ok = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
                form.Controls.Add(box);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                if (form.ShowDialog() != DialogResult.OK || string.IsNullOrWhiteSpace(box.Text)) return;
                string refusal = TakeBarcode(box.Text.Trim());
                if (refusal != null) MessageBox.Show(Text(refusal, Refusals.ContainsKey(refusal) ? Refusals[refusal] : refusal));
            }
        }
    }

    /// <summary>
    /// The rubber scale: its weight from its PLC (group RubberScale, item Weight), and the scan of
    /// the materials of its section.
    /// </summary>
    public class RubberScale : ScaleEx
    {
        public RubberScale(WorkOrderModel currentWorkOrder, Dictionary<string, string> systemConfig, ScaleAttribute scaleProperty, IOpcuaConfig opcConfig, Opc.Ua.Reference.Client.Device.Server opcServer)
            : base(currentWorkOrder, systemConfig, scaleProperty, opcConfig, opcServer)
        {
            Scan = new ManualScanScale(systemConfig) { MeasuringSection = MeasuringSection };
        }

        /// <summary>The barcodes of the scale's section (its MeasuringSection).</summary>
        public ManualScanScale Scan { get; private set; }

        public void ShowManualInputBarcode()
        {
            Scan.ShowManualInputBarcode();
        }

        protected override void InitLoadSequence()
        {
            Opc.Ua.Reference.Client.Device.Group weight = OpcServer.Groups.FirstOrDefault(g => g.Name == "RubberScale");
            if (weight == null || weight.Items == null) return;
            Subscribe(weight.Items, "RubberScale", (values, handle) =>
            {
                foreach (Opc.Ua.Reference.Client.Device.Item item in values.Where(v => v.ResultID && v.Name == "Weight" && v.Value != null))
                    ScaleProperty.ScaleValue = Convert.ToDouble(item.Value) / Math.Pow(10, item.DecimalDigit);
            });
        }
    }
}
