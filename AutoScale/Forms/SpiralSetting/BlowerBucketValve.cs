/*
 * Holds a numbered valve handle and a boolean Value for data binding. Each setter stores a changed
 * value and raises PropertyChanged with the property's name, and an unchanged assignment raises
 * nothing. Dispose releases nothing.
 */
using System;
using System.ComponentModel;

namespace AutoScale.Forms.SpiralSetting
{
    public class BlowerBucketValve : System.ComponentModel.INotifyPropertyChanged, System.IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }


        private int _Handle = 0;
        public int Handle
        {
            get => _Handle; set
            {
                if (_Handle != value)
                {
                    _Handle = value;

                    OnPropertyChanged("Handle");
                }
            }
        }

        private bool _Value = false;
        public bool Value
        {
            get => _Value; set
            {
                if (_Value != value)
                {
                    _Value = value;

                    OnPropertyChanged("Value");
                }
            }
        }



        /// <summary>
        /// Assigning through the property rather than the field raises PropertyChanged for Handle,
        /// except when the handle is 0, which equals the field's default.
        /// </summary>
        public BlowerBucketValve(int Handle)
        {
            this.Handle = Handle;
        }



        public void Dispose()
        {

        }
    }
}
