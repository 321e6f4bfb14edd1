/*
 * Reports whether a fragment of a given name is already on the back stack of the
 * MainContainerActivity on top. It does this by matching the name against each back-stack entry.
 */
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using MvvmCross;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Views.Fragments;
using AlveLia.Core.Services;
using System;
using System.Linq;
using MvvmCross.Navigation;
using AlveLia.Droid.Views.Main;

namespace AlveLia.Droid.Services
{
    internal class FragmentService : IFragmentService
    {
        public bool IsExsistFragment(string fragmentName)
        {
            try
            {
                var mvxAndroidCurrentTopActivity = Mvx.IoCProvider?.Resolve<IMvxAndroidCurrentTopActivity>();
                var manager = (mvxAndroidCurrentTopActivity.Activity as MainContainerActivity).SupportFragmentManager;
                var count = manager.BackStackEntryCount;
                for (int i = 0; i < count; i++)
                {
                    var backStackEntry = manager.GetBackStackEntryAt(i);
                    string name = backStackEntry.Name;
                    // This is a substring match, so "Help" also matches an entry named
                    // "HelpDetailChangeInkFragment". A null entry name throws, which lands in the
                    // catch and returns false.
                    if (name.Contains(fragmentName))
                    {
                        //既に表示済みのFragment
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Core.Models.LogModel.WriteLog("Error : " + e.ToString());
            }
            return false;
        }
    }
}
