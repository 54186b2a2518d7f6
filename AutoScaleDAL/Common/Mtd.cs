namespace AutoScale.Common
{
    /// <summary>
    /// The data access's name for the program's settings: the same static fields as
    /// global::Common.Mtd, which start-up fills, so both names read one state.
    /// </summary>
    public class Mtd : global::Common.Mtd
    {
        protected Mtd() { }
    }
}
