namespace AutoScale.ComposeParts
{
    /// <summary>The loader of control parts, kept in GlobalParams.ControlParts; no part of the program loads one yet.</summary>
    public class AddInControlParts
    {
    }
}
