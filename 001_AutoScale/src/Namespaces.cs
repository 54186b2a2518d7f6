// Namespaces the program's files import but take nothing from; each needs a type to exist.
namespace UiBinder { internal static class Namespace { } }
namespace AutoScale.UserControls.ScaleConfigs { internal static class Namespace { } }
namespace AutoScale.Config { internal static class Namespace { } }
namespace AutoScale.Forms.CommonSetting { internal static class Namespace { } }
namespace AutoScale.Forms.RecipeSetting { internal static class Namespace { } }
namespace Controller.Model { internal static class Namespace { } }
namespace Controller.Model.Interface { internal static class Namespace { } }
namespace CSScale.Model.Scale { internal static class Namespace { } }
