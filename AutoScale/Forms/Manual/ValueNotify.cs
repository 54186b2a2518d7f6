/*
 * Groups bindable state objects for the manual forms: a container that builds twelve bucket-state
 * objects numbered 1 to 12, a single bindable flag, and a set of eight valve and air-machine
 * switches. Each class raises PropertyChanged from a private helper that does nothing when no
 * handler is attached. FlagStateNotify and OtherValveNotify notify on every write of a property.
 * BucketRealValueNotify's twelve properties are plain auto-properties, so UI updates come from the
 * bucket objects they hold rather than from the container.
 */
using System.ComponentModel;
using System;

namespace AutoScale.Forms.Manual
{
    /// <summary>
    /// Its properties raise nothing when a slot is replaced, so a binding path such as
    /// BucketRealTimeValueNotify_NO_03.HighSpeed refreshes only through the inner object's own
    /// PropertyChanged event.
    /// </summary>
    public class BucketRealValueNotify
    {
        /// <summary>
        /// 料斗实时状态
        /// </summary>
        public BucketRealTimeValueNotify BucketRealTimeValueNotify_NO_01 { get; set; }
        public BucketRealTimeValueNotify BucketRealTimeValueNotify_NO_02 { get; set; }
        public BucketRealTimeValueNotify BucketRealTimeValueNotify_NO_03 { get; set; }
        public BucketRealTimeValueNotify BucketRealTimeValueNotify_NO_04 { get; set; }
        public BucketRealTimeValueNotify BucketRealTimeValueNotify_NO_05 { get; set; }
        public BucketRealTimeValueNotify BucketRealTimeValueNotify_NO_06 { get; set; }
        public BucketRealTimeValueNotify BucketRealTimeValueNotify_NO_07 { get; set; }
        public BucketRealTimeValueNotify BucketRealTimeValueNotify_NO_08 { get; set; }
        public BucketRealTimeValueNotify BucketRealTimeValueNotify_NO_09 { get; set; }
        public BucketRealTimeValueNotify BucketRealTimeValueNotify_NO_10 { get; set; }
        public BucketRealTimeValueNotify BucketRealTimeValueNotify_NO_11 { get; set; }
        public BucketRealTimeValueNotify BucketRealTimeValueNotify_NO_12 { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Every slot gets an object here, so none of the twelve properties is null after
        /// construction. The number passed matches the suffix, so _NO_07 gets BucketNo 7.
        /// </summary>
        public BucketRealValueNotify()
        {
            //初始化绑定
            BucketRealTimeValueNotify_NO_01 = new BucketRealTimeValueNotify(1);
            BucketRealTimeValueNotify_NO_02 = new BucketRealTimeValueNotify(2);
            BucketRealTimeValueNotify_NO_03 = new BucketRealTimeValueNotify(3);
            BucketRealTimeValueNotify_NO_04 = new BucketRealTimeValueNotify(4);
            BucketRealTimeValueNotify_NO_05 = new BucketRealTimeValueNotify(5);
            BucketRealTimeValueNotify_NO_06 = new BucketRealTimeValueNotify(6);
            BucketRealTimeValueNotify_NO_07 = new BucketRealTimeValueNotify(7);
            BucketRealTimeValueNotify_NO_08 = new BucketRealTimeValueNotify(8);
            BucketRealTimeValueNotify_NO_09 = new BucketRealTimeValueNotify(9);
            BucketRealTimeValueNotify_NO_10 = new BucketRealTimeValueNotify(10);
            BucketRealTimeValueNotify_NO_11 = new BucketRealTimeValueNotify(11);
            BucketRealTimeValueNotify_NO_12 = new BucketRealTimeValueNotify(12);

        }
    }

    /// <summary>
    /// A single on/off value for binding. Dispose sets it back to false through the setter, so
    /// bound controls see the reset.
    /// </summary>
    public class FlagStateNotify : INotifyPropertyChanged, IDisposable
    {
        private bool _Value = false;
        /// <summary>
        /// Raises PropertyChanged on every write, including writing false over false.
        /// </summary>
        public bool Value { get { return this._Value; } set { if (this._Value != value) { this._Value = value; } OnPropertyChanged("Value"); } }


        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public void Dispose()
        {
            Value = false;
        }

    }

    /// <summary>
    /// 气动控制面板数据实体
    /// </summary>
    public class OtherValveNotify : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// 气动面板参数
        /// </summary>
        public bool _AirMachine = false;
        /// <summary>
        /// Like _AirMachine above, these backing fields are public. Writing one directly changes
        /// the value without raising PropertyChanged, so bound controls update only when the
        /// properties are used.
        /// </summary>
        public bool _BlowdownValve = false;
        public bool _RelayTankBlowdownValve = false;
        public bool _AirBlowingValveForLiquid = false;
        public bool _ValveToA_P = false;
        public bool _ValveToB_P = false;
        public bool _ValveToA_L = false;
        public bool _ValveToB_L = false;

        /// <summary>
        /// 气机启停
        /// </summary>
        public bool AirMachine { get { return this._AirMachine; } set { this._AirMachine = value; OnPropertyChanged("AirMachine"); } }
        /// <summary>
        /// A3-91-41-026 塑料排污阀
        /// </summary>
        public bool BlowdownValve { get { return this._BlowdownValve; } set { this._BlowdownValve = value; OnPropertyChanged("BlowdownValve"); } }
        /// <summary>
        /// A3-91-51-015 中转罐排污阀
        /// </summary>
        public bool RelayTankBlowdownValve { get { return this._RelayTankBlowdownValve; } set { this._RelayTankBlowdownValve = value; OnPropertyChanged("RelayTankBlowdownValve"); } }
        /// <summary>
        /// A3-91-51-016 液料空气吹扫阀
        /// </summary>
        public bool AirBlowingValveForLiquid { get { return this._AirBlowingValveForLiquid; } set { this._AirBlowingValveForLiquid = value; OnPropertyChanged("AirBlowingValveForLiquid"); } }
        /// <summary>
        /// A3-91-82-020 A油输送到塑料阀
        /// </summary>
        public bool ValveToA_P { get { return this._ValveToA_P; } set { this._ValveToA_P = value; OnPropertyChanged("ValveToA_P"); } }
        /// <summary>
        /// A3-91-82-022 B油输送到塑料阀
        /// </summary>
        public bool ValveToB_P { get { return this._ValveToB_P; } set { this._ValveToB_P = value; OnPropertyChanged("ValveToB_P"); } }

        /// <summary>
        /// A3-91-82-021 A油输送到液料阀
        /// </summary>
        public bool ValveToA_L { get { return this._ValveToA_L; } set { this._ValveToA_L = value; OnPropertyChanged("ValveToA_L"); } }
        /// <summary>
        /// A3-91-82-023 B油输送到液料阀
        /// </summary>
        public bool ValveToB_L { get { return this._ValveToB_L; } set { this._ValveToB_L = value; OnPropertyChanged("ValveToB_L"); } }

        public void Dispose()
        {
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Unlike the bucket and flag classes, these setters assign without comparing first; in
        /// both cases every write notifies.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }


}
