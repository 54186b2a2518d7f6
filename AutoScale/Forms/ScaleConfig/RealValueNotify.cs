/*
 * Wraps a single decimal value so that a bound control is told when it changes.
 */
using System;
using System.ComponentModel;

namespace AutoScale.Forms.ScaleConfig
{
    public class RealValueNotify : INotifyPropertyChanged, IDisposable
    {
        // Declare the event
        public event PropertyChangedEventHandler PropertyChanged;
        // Create the OnPropertyChanged method to raise the event
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private decimal _RealValue = 0M;
        public decimal RealValue
        {
            get
            {
                return _RealValue;
            }
            set
            {
                // Notifies only on a real change. Decimal equality ignores scale, so setting 1.00M
                // over a stored 1.0M raises nothing and keeps 1.0M.
                if (_RealValue != value)
                {
                    _RealValue = value;
                    OnPropertyChanged("RealValue");
                }
            }
        }

        public void Dispose()
        {

        }
    }
}
