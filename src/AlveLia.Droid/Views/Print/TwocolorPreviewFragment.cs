/*
 * Two-colour print preview image screen. It reuses the print-mode title that ScanFragment or
 * WaitFragment stored on MainContainerActivity, so one of those must have run first for the title
 * to be meaningful, and it applies the blue action bar style with both flags on.
 */
using Android.App;
using Android.OS;
using Android.Views;
using FFImageLoading.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using AlveLia.Core.ViewModels.Main;
using AlveLia.Core.ViewModels.Print;
using AlveLia.Droid.Views.Main;

namespace AlveLia.Droid.Views.Print
{
    /// <summary>
    /// 2色印刷プレビュー画像画面
    /// </summary>
    [MvxFragmentPresentation(typeof(MainContainerViewModel), Resource.Id.mainContainer, AddToBackStack = true)]
    public class TwocolorPreviewFragment : BaseFragment<TwoColorPreviewViewModel>
    {
        protected override int FragmentLayoutId => Resource.Layout.activity_twocolorpreview;
        
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // The cast requires the hosting activity to be MainContainerActivity.
            Activity.Title = ((MainContainerActivity)Activity).PrintModeDisplayTitle;

            // Actionbarスタイルをセットする
            SetActionBarStyle(true, true, ActionBarStyleType.BlueBack);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return base.OnCreateView(inflater, container, savedInstanceState);
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
        }
    }
}
