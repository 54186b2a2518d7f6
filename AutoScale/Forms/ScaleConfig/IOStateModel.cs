/*
 * Holds bindable state for a set of IO points. IOStateModel owns two fixed-length arrays, one for
 * inputs and one for outputs. Each entry is an IOStateNotify. The constructor fills every slot, so
 * callers can index straight into either array and assign SNo, Description, Address or Status
 * without null checks. Each IOStateNotify setter raises PropertyChanged with its own property
 * name, so a bound view can update one point at a time.
 */
using Common;
using Opc.Ua.Reference.Client;

namespace AutoScale.Forms.ScaleConfig
{
    public class IOStateModel : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The counts set both array lengths once. A count of 0 gives an empty array. A negative
        /// count makes the array creation throw OverflowException before any slot is filled.
        /// </summary>
        public IOStateModel(int inputcount, int outputcount)
        {
            InputStateNotifys = new IOStateNotify[inputcount];
            for (int i = 0; i < InputStateNotifys.Length; i++)
            {
                InputStateNotifys[i] = new IOStateNotify();
            }
            OutPutStateNotifys = new IOStateNotify[outputcount];
            for (int i = 0; i < OutPutStateNotifys.Length; i++)
            {
                OutPutStateNotifys[i] = new IOStateNotify();
            }
        }
        /// <summary>
        /// 输入IO状态发生变化
        /// </summary>
        public IOStateNotify[] InputStateNotifys { get; set; }

        /// <summary>
        /// 输出IO状态发生变化
        /// </summary>
        public IOStateNotify[] OutPutStateNotifys { get; set; }
    }

    public class IOStateNotify : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises only when at least one handler is attached. The name passed must match the
        /// property name for a binding to pick up the change.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        private int _SNo = 0;
        public int SNo
        {
            get
            {
                return _SNo;
            }
            set
            {
                _SNo = value;
                OnPropertyChanged("SNo");
            }
        }

        private string _Description = string.Empty;
        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                _Description = value;
                OnPropertyChanged("Description");
            }
        }

        private string _Address = string.Empty;
        public string Address
        {
            get
            {
                return _Address;
            }
            set
            {
                _Address = value;
                OnPropertyChanged("Address");
            }
        }

        private bool _Status = false;
        public bool Status
        {
            get
            {
                return _Status;
            }
            set
            {
                // Every assignment raises the event, even when the new value equals the old one,
                // so writing the same Status twice notifies twice.
                _Status = value;
                OnPropertyChanged("Status");
            }
        }
    }
}
