/*
 * Holds one scale's displayed state as change-notifying properties for data binding. Every setter
 * goes through Set, which stores the value and raises PropertyChanged under the property's own
 * name.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ControllerLib.Business.Enum;

namespace ControllerLib.Business.Scales
{
    /// <summary>A scale and what it shows; the screens bind to it while the scale's threads update it.</summary>
    public class ScaleAttribute : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling property's name. The event fires on every set,
        /// even when the value is unchanged, and runs on the thread that set it, so handlers see
        /// each update from the scale threads.
        /// </summary>
        private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private ScaleTypeEnum scaleType;
        public ScaleTypeEnum ScaleType { get { return scaleType; } set { Set(ref scaleType, value); } }

        private bool sharedPipeline;
        public bool SharedPipeline { get { return sharedPipeline; } set { Set(ref sharedPipeline, value); } }

        /// <summary>
        /// Starts at 2. Nothing in this class applies it to ScaleValue, MiddleScaleValue or
        /// SetValue, which are stored as given.
        /// </summary>
        private int decimalDigit = 2;
        public int DecimalDigit { get { return decimalDigit; } set { Set(ref decimalDigit, value); } }

        private double scaleValue;
        public double ScaleValue { get { return scaleValue; } set { Set(ref scaleValue, value); } }

        private double middleScaleValue;
        public double MiddleScaleValue { get { return middleScaleValue; } set { Set(ref middleScaleValue, value); } }

        private string tankNo;
        /// <summary>The bin the scale is taking material from.</summary>
        public string TankNo { get { return tankNo; } set { Set(ref tankNo, value); } }

        private string materialNo;
        public string MaterialNo { get { return materialNo; } set { Set(ref materialNo, value); } }

        private string materialName;
        public string MaterialName { get { return materialName; } set { Set(ref materialName, value); } }

        private double setValue;
        public double SetValue { get { return setValue; } set { Set(ref setValue, value); } }

        private bool bucketAsking;
        /// <summary>The scale is asking whether its bin may feed.</summary>
        public bool BucketAsking { get { return bucketAsking; } set { Set(ref bucketAsking, value); } }
    }
}
