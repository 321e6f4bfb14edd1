/*
 * Lets other code reach an activity's drawer layout and support action bar, and hide its soft
 * keyboard.
 */
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;

namespace AlveLia.Droid.Views.Helpers
{
    public interface IDrawerActivity
    {
        DrawerLayout DrawerLayout { get; }

        ActionBar SupportActionBar { get; }

        void HideSoftKeyboard();
    }
}
