/*
 * Holds on/off flags for twenty numbered valve channels as boolean properties that all start
 * false. Each change is announced through INotifyPropertyChanged so bound views can refresh. Every
 * setter stores the new value and then raises PropertyChanged with its own property name through
 * one shared helper. The flags are independent of each other, and setters need no particular call
 * order.
 */
using System;
using System.ComponentModel;

namespace AutoScale.Forms.Manual
{
    public class ValveNotify : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Raised after every valve setter; stays null until a binding or handler subscribes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Central raise point for all twenty setters; the null-conditional call makes a change
        /// with no subscribers a no-op instead of a NullReferenceException.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region 阀门通道属性

        /// <summary>
        /// Each backing field starts false, so every channel reads as off until its setter runs;
        /// the same pattern repeats for channels 02 through 20.
        /// </summary>
        private bool _Valve_01 = false;
        public bool Valve_01
        {
            get { return _Valve_01; }
            // The setter does not compare against the old value, so assigning the same value again
            // still raises PropertyChanged.
            set
            {
                // Storing before notifying matters: a handler that reads the property inside the
                // PropertyChanged callback sees the new value, not the old one.
                _Valve_01 = value;
                // The name string must match the property name exactly, or a listener that filters
                // by name will miss the change; each later setter passes its own name the same
                // way.
                OnPropertyChanged("Valve_01");
            }
        }

        private bool _Valve_02 = false;
        public bool Valve_02
        {
            get { return _Valve_02; }
            set
            {
                _Valve_02 = value;
                OnPropertyChanged("Valve_02");
            }
        }

        private bool _Valve_03 = false;
        public bool Valve_03
        {
            get { return _Valve_03; }
            set
            {
                _Valve_03 = value;
                OnPropertyChanged("Valve_03");
            }
        }

        private bool _Valve_04 = false;
        public bool Valve_04
        {
            get { return _Valve_04; }
            set
            {
                _Valve_04 = value;
                OnPropertyChanged("Valve_04");
            }
        }

        private bool _Valve_05 = false;
        public bool Valve_05
        {
            get { return _Valve_05; }
            set
            {
                _Valve_05 = value;
                OnPropertyChanged("Valve_05");
            }
        }

        private bool _Valve_06 = false;
        public bool Valve_06
        {
            get { return _Valve_06; }
            set
            {
                _Valve_06 = value;
                OnPropertyChanged("Valve_06");
            }
        }

        private bool _Valve_07 = false;
        public bool Valve_07
        {
            get { return _Valve_07; }
            set
            {
                _Valve_07 = value;
                OnPropertyChanged("Valve_07");
            }
        }

        private bool _Valve_08 = false;
        public bool Valve_08
        {
            get { return _Valve_08; }
            set
            {
                _Valve_08 = value;
                OnPropertyChanged("Valve_08");
            }
        }

        private bool _Valve_09 = false;
        public bool Valve_09
        {
            get { return _Valve_09; }
            set
            {
                _Valve_09 = value;
                OnPropertyChanged("Valve_09");
            }
        }

        private bool _Valve_10 = false;
        public bool Valve_10
        {
            get { return _Valve_10; }
            set
            {
                _Valve_10 = value;
                OnPropertyChanged("Valve_10");
            }
        }

        private bool _Valve_11 = false;
        public bool Valve_11
        {
            get { return _Valve_11; }
            set
            {
                _Valve_11 = value;
                OnPropertyChanged("Valve_11");
            }
        }

        private bool _Valve_12 = false;
        public bool Valve_12
        {
            get { return _Valve_12; }
            set
            {
                _Valve_12 = value;
                OnPropertyChanged("Valve_12");
            }
        }

        private bool _Valve_13 = false;
        public bool Valve_13
        {
            get { return _Valve_13; }
            set
            {
                _Valve_13 = value;
                OnPropertyChanged("Valve_13");
            }
        }

        private bool _Valve_14 = false;
        public bool Valve_14
        {
            get { return _Valve_14; }
            set
            {
                _Valve_14 = value;
                OnPropertyChanged("Valve_14");
            }
        }

        private bool _Valve_15 = false;
        public bool Valve_15
        {
            get { return _Valve_15; }
            set
            {
                _Valve_15 = value;
                OnPropertyChanged("Valve_15");
            }
        }

        private bool _Valve_16 = false;
        public bool Valve_16
        {
            get { return _Valve_16; }
            set
            {
                _Valve_16 = value;
                OnPropertyChanged("Valve_16");
            }
        }

        private bool _Valve_17 = false;
        public bool Valve_17
        {
            get { return _Valve_17; }
            set
            {
                _Valve_17 = value;
                OnPropertyChanged("Valve_17");
            }
        }

        private bool _Valve_18 = false;
        public bool Valve_18
        {
            get { return _Valve_18; }
            set
            {
                _Valve_18 = value;
                OnPropertyChanged("Valve_18");
            }
        }

        private bool _Valve_19 = false;
        public bool Valve_19
        {
            get { return _Valve_19; }
            set
            {
                _Valve_19 = value;
                OnPropertyChanged("Valve_19");
            }
        }

        private bool _Valve_20 = false;
        public bool Valve_20
        {
            get { return _Valve_20; }
            set
            {
                _Valve_20 = value;
                OnPropertyChanged("Valve_20");
            }
        }
        #endregion

        /// <summary>
        /// Dispose has an empty body, so calling it leaves the flags and any PropertyChanged
        /// subscribers in place.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
