namespace ComponentParts
{
    /// <summary>
    /// Base of every WPF window the main window opens from its menu (the MEF contract of the
    /// window parts). It adds nothing to Window.
    /// </summary>
    public class IWindowCompose : System.Windows.Window
    {
    }
}
