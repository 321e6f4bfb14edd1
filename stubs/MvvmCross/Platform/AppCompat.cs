// Stands in for MvvmCross's MvxActionBarDrawerToggle.
using System;
using Android.App;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace MvvmCross.Platforms.Android.Views.AppCompat;

public class MvxActionBarDrawerToggle : ActionBarDrawerToggle
{
    public MvxActionBarDrawerToggle(Activity activity, DrawerLayout drawerLayout, Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes)
        : base(activity, drawerLayout, toolbar, openDrawerContentDescRes, closeDrawerContentDescRes) { }

    public event EventHandler DrawerOpened;

    /// <summary>
    /// Only the opened event exists here; MvvmCross's toggle also raises closed, slide and
    /// state-change events.
    /// </summary>
    public override void OnDrawerOpened(View drawerView)
    {
        base.OnDrawerOpened(drawerView);
        DrawerOpened?.Invoke(this, EventArgs.Empty);
    }
}
