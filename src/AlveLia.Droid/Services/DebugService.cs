/*
 * Shows a short toast with the given text on the application context.
 */
using Android.App;
using Android.Widget;
using AlveLia.Core.Services;

namespace AlveLia.Droid.Services
{
    class DebugService : IDebugService
    {
        public void ToastMessage(string msg)
        {
            Toast.MakeText(Application.Context, msg, ToastLength.Short).Show();
        }
    }
}
