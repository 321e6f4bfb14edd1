/*
 * Help detail screen that keeps whatever title the activity had when the view was first built. On
 * later view creations it puts that title back, for example when returning from the back stack
 * after another screen changed the title.
 */
using Android.OS;
using Android.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using AlveLia.Core.ViewModels.Main;
using AlveLia.Core.ViewModels.Menu;

namespace AlveLia.Droid.Views.Menu
{
    /// <summary>
    /// ヘルプ詳細画面Activity
    /// </summary>
    [MvxFragmentPresentation(typeof(MainContainerViewModel), Resource.Id.mainContainer, AddToBackStack = true)]
    public class HelpFragment : BaseFragment<HelpViewModel>
    {
        protected override int FragmentLayoutId => Resource.Layout.activity_help;
        /// <summary>
        /// Null until the first OnViewCreated. It lives on the fragment instance, so it survives
        /// view destruction while the fragment sits on the back stack.
        /// </summary>
        private string ActivityTitle { get; set; }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            if (ActivityTitle == null)
            {
                ActivityTitle = Activity.Title;
            }
            else
            {
                Activity.Title = ActivityTitle;
            }

            // Actionbarスタイルをセットする
            SetActionBarStyle(false, false, ActionBarStyleType.BlueBack);
        }
    }
}
