/*
 * Provides the objects that bound screen elements read: a grid-row length holder, a run-state
 * holder that owns twelve per-bucket entries, a bool-to-text converter, and the per-bucket entry
 * itself. Each class raises PropertyChanged through a private helper. Most setters raise it on
 * every assignment, even when the stored value is unchanged, so bindings refresh whenever a value
 * is written. BucketRunNotify.StretchLenth has no field and is recomputed from BucketSetting, so
 * the setters of BucketSetting and BucketSelect also announce StretchLenth.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows;

namespace AutoScale.Forms.SpiralSetting
{
    /// <summary>
    /// 底部提示
    /// </summary>
    public class BlowerGridRowNotify : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts at zero star size, so a row bound to it takes no space until a larger length is
        /// assigned.
        /// </summary>
        private GridLength _StretchLenth = new GridLength(0, GridUnitType.Star);

        /// <summary>
        /// 底部通知
        /// </summary>
        public GridLength StretchLenth
        {
            get
            {
                return _StretchLenth;
            }
            set
            {
                if (_StretchLenth != value)
                {
                    _StretchLenth = value;
                }

                // Raised outside the change check, so each assignment notifies, even when the new
                // length equals the old one.
                OnPropertyChanged("StretchLenth");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// 主界面顶部蓝色和绿色的类
    /// </summary>
    public class BlowerRunNotify : INotifyPropertyChanged
    {
        /// <summary>
        /// Fills BucketRunNotifys with twelve separate entries so indexed reads find objects rather
        /// than null. Any exception is written to the system log instead of being thrown.
        /// </summary>
        public BlowerRunNotify()
        {
            try
            {
                this.BucketRunNotifys = new BucketRunNotify[12];
                for (int i = 0; i < BucketRunNotifys.Length; i++)
                {
                    this.BucketRunNotifys[i] = new BucketRunNotify();
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.Sys);
            }
        }

        /// <summary>
        /// Has a public setter, so a caller can replace the twelve-entry array built in the
        /// constructor.
        /// </summary>
        public BucketRunNotify[] BucketRunNotifys { get; set; }


        /// <summary>
        /// Uses the codes listed on SuctionState; 0, idle, is the start value.
        /// </summary>
        private int _SuctionState = 0;

        /// <summary>
        /// Starts as true, unlike the other flags here, which start false.
        /// </summary>
        private bool _SuctionSetting = true;

        /// <summary>
        /// 1 吸送料状态,然后开始运输  
        /// 1:正在吸料
        /// 2:正在删料
        /// 3:暂停; 
        /// 0:空闲
        /// </summary>
        public int SuctionState
        {
            get
            {
                return _SuctionState;
            }
            set
            {
                if (_SuctionState != value)
                {
                    _SuctionState = value;
                }

                // Notifies on every write, so writing the same code again still refreshes bound
                // views.
                OnPropertyChanged("SuctionState");
            }
        }

        /// <summary>
        /// 系统的吸送料状态安排
        /// </summary>
        public bool SuctionSetting
        {
            get
            {
                return _SuctionSetting;
            }
            set
            {
                if (_SuctionSetting != value)
                {
                    _SuctionSetting = value;
                }

                OnPropertyChanged("SuctionSetting");
            }
        }

        private bool _Pause = false;
        public bool Pause
        {
            get
            {
                return _Pause;
            }
            set
            {
                if (_Pause != value)
                {
                    _Pause = value;
                }

                OnPropertyChanged("Pause");
            }
        }


        /// <summary>
        /// Starts at four star units, so a grid row bound to this takes four shares of the star
        /// space from its first layout, unlike the zero-size default in BlowerGridRowNotify.
        /// </summary>
        private GridLength _StretchLenth = new GridLength(4, GridUnitType.Star);

        /// <summary>
        /// 底部通知
        /// </summary>
        public GridLength StretchLenth
        {
            get
            {
                return _StretchLenth;
            }
            set
            {
                if (_StretchLenth != value)
                {
                    _StretchLenth = value;
                }

                OnPropertyChanged("StretchLenth");
            }
        }




        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

    }

    /// <summary>
    /// Turns a bool into text taken from the application's resources: true gives the resource keyed
    /// W1392, and false or null gives W1393.
    /// </summary>
    public class BoolConvertString : System.Windows.Data.IValueConverter
    {
        object System.Windows.Data.IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null input is shown as false would be, instead of failing in the cast below.
            if (value == null) return (string)Application.Current.TryFindResource("W1393");
            // Any non-null value that is not a bool throws InvalidCastException here.
            bool b = (bool)value;
            if (b)
            {
                // TryFindResource yields null when the key is not found, so the binding then
                // receives null text.
                return (string)Application.Current.TryFindResource("W1392");
            }
            else
            {
                return (string)Application.Current.TryFindResource("W1393");
            }
        }

        /// <summary>
        /// Only one-way use is served: the reverse conversion always returns null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Describes one bucket's selection, setting, suction and level flags, its numbers and
    /// material, and whether its tank indicator is shown. BlowerRunNotify.BucketRunNotifys holds
    /// twelve of these.
    /// </summary>
    public class BucketRunNotify : INotifyPropertyChanged
    {
        private bool _BucketSelect = false;

        /// <summary>
        /// 是否选择
        /// </summary>
        public bool BucketSelect
        {
            get
            {
                return _BucketSelect;
            }
            set
            {
                if (_BucketSelect != value)
                {
                    _BucketSelect = value;

                    // StretchLenth is announced too, so bindings re-read it when the selection
                    // changes, even though its value depends only on BucketSetting.
                    OnPropertyChanged("StretchLenth");
                }

                OnPropertyChanged("BucketSelect");
            }
        }

        private bool _BucketSetting = false;
        /// <summary>
        /// 是否有设置
        /// </summary>
        public bool BucketSetting
        {
            get
            {
                return _BucketSetting;
            }
            set
            {
                if (_BucketSetting != value)
                {
                    _BucketSetting = value;

                    // StretchLenth is computed from this flag, so a change must be announced under
                    // that name or bound lengths stay stale.
                    OnPropertyChanged("StretchLenth");
                }

                OnPropertyChanged("BucketSetting");
            }
        }

        private bool _AbsorbState = false;

        /// <summary>
        /// 是否在吸料
        /// </summary>
        public bool AbsorbState
        {
            get
            {
                return _AbsorbState;
            }
            set
            {
                if (_AbsorbState != value)
                {
                    _AbsorbState = value;
                }

                OnPropertyChanged("AbsorbState");
            }
        }

        /// <summary>
        /// Recomputed on each read: a set bucket gives one star share and an unset one gives zero,
        /// which collapses a star-sized row or column bound to it. If twelve entries size twelve
        /// star rows of one grid, three set buckets take a third each.
        /// </summary>
        public GridLength StretchLenth
        {
            get
            {
                return new GridLength(this.BucketSetting ? 1 : 0, GridUnitType.Star);
            }
        }

        /// <summary>
        /// Starts as empty text rather than null.
        /// </summary>
        private string _MaterialNo = "";

        /// <summary>
        /// 物料编号
        /// </summary>
        public string MaterialNo
        {
            get
            {
                return _MaterialNo;
            }
            set
            {
                if (_MaterialNo != value)
                {
                    _MaterialNo = value;
                }

                OnPropertyChanged("MaterialNo");
            }
        }

        private int _ChannelNo = 0;
        /// <summary>
        /// 通道编号
        /// </summary>
        public int ChannelNo
        {
            get
            {
                return _ChannelNo;
            }
            set
            {
                if (_ChannelNo != value)
                {
                    _ChannelNo = value;
                }

                OnPropertyChanged("ChannelNo");
            }
        }


        private int _PLCBucketNo = 0;

        /// <summary>
        /// PLCBucketNo
        /// </summary>
        public int PLCBucketNo
        {
            get
            {
                return _PLCBucketNo;
            }
            set
            {
                if (_PLCBucketNo != value)
                {
                    _PLCBucketNo = value;
                }

                OnPropertyChanged("PLCBucketNo");
            }
        }

        /// <summary>
        /// Uses the codes 1 and 2 from the description below; 0, the start value, is neither.
        /// </summary>
        private int _AreaNo = 0;

        /// <summary>
        /// 料仓类型
        /// 1.中转料仓;2.新料仓
        /// 料筒仓的类型
        /// 1：余料仓储料筒（与上料船通过余料输送机连接通过螺旋提升机上料）
        /// 2：新料仓储料筒（与桨叶破碎机 出料螺旋输送机连接）
        /// </summary>
        public int AreaNo
        {
            get
            {
                return _AreaNo;
            }
            set
            {
                if (_AreaNo != value)
                {
                    _AreaNo = value;
                }

                OnPropertyChanged("AreaNo");
            }
        }


        private bool _HighLevel = false;

        /// <summary>
        /// 高料位
        /// </summary>
        public bool HighLevel
        {
            get
            {
                return _HighLevel;
            }
            set
            {
                if (_HighLevel != value)
                {
                    _HighLevel = value;
                }

                OnPropertyChanged("HighLevel");
            }
        }

        private bool _LowLevel = false;

        /// <summary>
        /// 低料位
        /// </summary>
        public bool LowLevel
        {
            get
            {
                return _LowLevel;
            }
            set
            {
                if (_LowLevel != value)
                {
                    _LowLevel = value;
                }

                OnPropertyChanged("LowLevel");
            }
        }

        private int _BucketNo = 0;
        public int BucketNo
        {
            get
            {
                return _BucketNo;
            }
            set
            {
                if (_BucketNo != value)
                {
                    _BucketNo = value;
                }

                OnPropertyChanged("BucketNo");
            }
        }


        /// <summary>
        /// Starts collapsed, so the indicator takes no layout space until it is set to Visible.
        /// </summary>
        private System.Windows.Visibility _ShowTank = Visibility.Collapsed;

        /// <summary>
        /// 是否显示是不是全自动换罐
        /// 吸出料罐才需要显示
        /// </summary>
        public Visibility ShowTank
        {
            get
            {
                return _ShowTank;
            }
            set
            {
                if (_ShowTank != value)
                {
                    _ShowTank = value;
                }

                OnPropertyChanged("ShowTank");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
