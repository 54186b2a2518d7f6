namespace ComponentParts
{
    /// <summary>
    /// Base of every Windows Forms screen the main window opens from its menu (the MEF contract
    /// of the form parts). It adds nothing to Form.
    /// </summary>
    public class IFormManageCompose : System.Windows.Forms.Form
    {
    }
}
