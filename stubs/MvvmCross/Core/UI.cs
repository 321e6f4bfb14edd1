// Stands in for MvvmCross's MvxVisibility.
namespace MvvmCross.UI;

public enum MvxVisibility
{
    Visible,
    Collapsed,
    Hidden
}
