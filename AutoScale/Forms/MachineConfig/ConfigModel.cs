namespace AutoScale.Forms.MachineConfig
{
    /// <summary>Shared by AppConfig and its dialogs: IsSave tells that a dialog changed the settings.</summary>
    public class ConfigModel
    {
        public bool IsSave { get; set; }
    }
}
