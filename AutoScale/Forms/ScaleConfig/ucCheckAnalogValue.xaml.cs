/*
 * WPF control whose AnalogGrid uses the given RealValueNotify object as its DataContext, so the
 * grid's bindings show that object's values.
 */
using Common;
using System.Windows;
using System.Windows.Controls;
using static ControllerModel.E_Language;

namespace AutoScale.Forms.ScaleConfig
{
    /// <summary>
    /// ucCheckAnalogValue.xaml 的交互逻辑
    /// </summary>
    public partial class ucCheckAnalogValue : UserControl
    {
        public ucCheckAnalogValue(RealValueNotify realValueNotifies)
        {
            InitializeComponent();            
            AnalogGrid.DataContext = realValueNotifies;
        }
    }
}
