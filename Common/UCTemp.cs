using System.Windows.Forms;

namespace Common
{
    /// <summary>Base of the parameter panels the setting screens host; OnRefresh reads the panel's values again.</summary>
    public class UCTemp : UserControl
    {
        public virtual void OnRefresh()
        {
        }
    }
}
