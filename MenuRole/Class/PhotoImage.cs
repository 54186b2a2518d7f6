namespace MenuRole.Class
{
    /// <summary>Menu pictures and how a menu entry opens.</summary>
    public class PhotoImage
    {
        /// <summary>How a menu entry opens (its Type in Menu.xml).</summary>
        public enum 菜单打开方式
        {
            Window = 1,
            Class = 2,
            Control = 3
        }
    }
}
