namespace ControllerLib.Business.Component
{
    /// <summary>The machine's settings and state, shared by the whole program.</summary>
    public static class MachineAttribute
    {
        /// <summary>The logged-in user, written into the weighing records.</summary>
        public static string UserName;

        /// <summary>The state the run button stands in.</summary>
        public static SRunEnum SystemButtonRun = SRunEnum.完成;
    }

    /// <summary>
    /// The run button's states. The button shows the next command, so while the machine runs it
    /// stands in 暂停, 清料 or 清料停止; Start, Handle and Bucket name those running states.
    /// </summary>
    public enum SRunEnum
    {
        自动启动,
        剂量启动,
        暂停,
        清料,
        清料停止,
        完成,
        Start = 暂停,
        Handle = 清料,
        Bucket = 清料停止
    }
}
