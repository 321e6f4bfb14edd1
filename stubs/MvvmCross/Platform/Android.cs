// Stands in for MvvmCross's IMvxAndroidCurrentTopActivity (the Android application tracks the activity resumed last).
using Android.App;

namespace MvvmCross.Platforms.Android;

public interface IMvxAndroidCurrentTopActivity
{
    Activity Activity { get; }
}
