// The default style of ControllerDisplay lives in Themes/Generic.xaml of this assembly.
[assembly: System.Windows.ThemeInfo(System.Windows.ResourceDictionaryLocation.None, System.Windows.ResourceDictionaryLocation.SourceAssembly)]

// Namespaces the program's files import but take nothing from; each needs a type to exist.
namespace UiBinder { internal static class Namespace { } }
namespace AutoScale.UserControls.ScaleConfigs { internal static class Namespace { } }
namespace AutoScale.Config { internal static class Namespace { } }
namespace AutoScale.Forms.CommonSetting { internal static class Namespace { } }
namespace AutoScale.Forms.RecipeSetting { internal static class Namespace { } }
namespace Controller.Model { internal static class Namespace { } }
namespace Controller.Model.Interface { internal static class Namespace { } }
namespace CSScale.Model.Scale { internal static class Namespace { } }
namespace AutoScale.Components { internal static class Namespace { } }
namespace AutoScale.Components.Trans { internal static class Namespace { } }
namespace AutoScale.Utils { internal static class Namespace { } }
namespace AutoScale.Singleton { internal static class Namespace { } }
namespace AutoScale.AppCode { internal static class Namespace { } }
