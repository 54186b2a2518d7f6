// Namespaces the program's files import but take nothing from; each needs a type to exist.
namespace UiBinder { internal static class Namespace { } }
namespace AutoScale.UserControls.ScaleConfigs { internal static class Namespace { } }
