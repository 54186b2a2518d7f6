namespace FilesOperation
{
    /// <summary>
    /// The licence code's name for the program's logger: the same class, instance and files as
    /// Common.Log.
    /// </summary>
    public class Log : Common.Log
    {
        protected Log() { }
    }
}
