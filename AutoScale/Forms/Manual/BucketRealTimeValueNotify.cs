/*
 * Holds the live state of one bucket as bindable properties: seven on/off flags plus a PLC bucket
 * number and an area number, each raising PropertyChanged through one private helper. Every setter
 * stores a new value only when it differs, but it raises the event on every assignment, so a
 * binding refreshes even when the same value is written again. Dispose clears the speed, vibration
 * and valve flags and leaves the three setting flags, PLCBucketNo and AreaNo as they were.
 */
using System;
using System.ComponentModel;
using Opc.Ua.Reference.Client;
using AutoScale.SystemConfig;

namespace AutoScale.Forms.Manual
{
    public class BucketRealTimeValueNotify : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// The number is only stored. BucketNo has a plain auto-property setter that raises no
        /// change event, so a binding to it will not refresh if it is reassigned later.
        /// </summary>
        public BucketRealTimeValueNotify(int BucketNo)
        {
            this.BucketNo = BucketNo;
        }

        /// <summary>
        /// Backing fields start at false or 0, so a new instance shows every flag off and no PLC
        /// bucket or area until a value is written.
        /// </summary>
        private bool _HighSpeed = false;
        private bool _LowSpeed = false;
        private bool _Vibration = false;
        private bool _AbsorbingMaterialValve = false;
        private bool _AbsorbingMaterialValveSetting_01 = false;
        private bool _AbsorbingMaterialValveSetting_02 = false;
        private bool _AbsorbingMaterialValveSetting_03 = false;
        private int _PLCBucketNo = 0;
        private int _AreaNo = 0;
        /// <summary>
        /// 当前料斗编号（注意不是动态修改取值的料斗号LocalBucketNo）
        /// </summary>
        public int BucketNo { get; set; }
        /// <summary>
        /// 高速状态
        /// </summary>
        public bool HighSpeed { get { return this._HighSpeed; } set { if (this._HighSpeed != value) { this._HighSpeed = value; } OnPropertyChanged("HighSpeed"); } }
        /// <summary>
        /// 低速状态
        /// </summary>
        public bool LowSpeed { get { return this._LowSpeed; } set { if (this._LowSpeed != value) { this._LowSpeed = value; } OnPropertyChanged("LowSpeed"); } }
        /// <summary>
        /// 振动状态
        /// </summary>
        public bool Vibration { get { return this._Vibration; } set { if (this._Vibration != value) { this._Vibration = value; } OnPropertyChanged("Vibration"); } }
        /// <summary>
        /// 吸材阀
        /// </summary>
        public bool AbsorbingMaterialValve { get { return this._AbsorbingMaterialValve; } set { if (this._AbsorbingMaterialValve != value) { this._AbsorbingMaterialValve = value; } OnPropertyChanged("AbsorbingMaterialValve"); } }
        /// <summary>
        /// 挂钩状态
        /// </summary>
        public bool AbsorbingMaterialValveSetting_01 { get { return this._AbsorbingMaterialValveSetting_01; } set { if (this._AbsorbingMaterialValveSetting_01 != value) { this._AbsorbingMaterialValveSetting_01 = value; } OnPropertyChanged("AbsorbingMaterialValveSetting_01"); } }
        /// <summary>
        /// 拉伸度状态
        /// </summary>
        public bool AbsorbingMaterialValveSetting_02 { get { return this._AbsorbingMaterialValveSetting_02; } set { if (this._AbsorbingMaterialValveSetting_02 != value) { this._AbsorbingMaterialValveSetting_02 = value; } OnPropertyChanged("AbsorbingMaterialValveSetting_02"); } }
        /// <summary>
        /// 粘度状态
        /// </summary>
        public bool AbsorbingMaterialValveSetting_03 { get { return this._AbsorbingMaterialValveSetting_03; } set { if (this._AbsorbingMaterialValveSetting_03 != value) { this._AbsorbingMaterialValveSetting_03 = value; } OnPropertyChanged("AbsorbingMaterialValveSetting_03"); } }
        /// <summary>
        /// PLC料斗号
        /// </summary>
        public int PLCBucketNo
        {
            get
            {
                return this._PLCBucketNo;
            }
            set
            {
                // Only the store is guarded and the notification below always runs; for example,
                // writing 3 over 3 still raises PropertyChanged for PLCBucketNo.
                if (this._PLCBucketNo != value)
                {
                    this._PLCBucketNo = value;
                }
                OnPropertyChanged("PLCBucketNo");
            }
        }

        /// <summary>
        /// 区域编号
        /// </summary>
        public int AreaNo
        {
            get
            {
                return this._AreaNo;
            }
            set
            {
                // AreaNo follows the same rule: every write notifies, whether or not it changed
                // the value.
                if (this._AreaNo != value)
                {
                    this._AreaNo = value;
                }
                OnPropertyChanged("AreaNo");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Checks the delegate for null, so with no subscriber a setter just stores the value. The
        /// name passed must match the property name exactly, because bindings pick up the change by
        /// that name.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Each assignment goes through its setter, so subscribers get four PropertyChanged events
        /// carrying false, and calling Dispose again raises them again.
        /// </summary>
        public void Dispose()
        {
            HighSpeed = false;
            LowSpeed = false;
            Vibration = false;

            AbsorbingMaterialValve = false;

        }
    }
}
