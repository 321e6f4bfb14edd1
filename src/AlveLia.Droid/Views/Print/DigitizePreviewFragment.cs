/*
 * Digitize preview image screen, shown in the main container and bound to DigitizePreviewViewModel
 * through BaseFragment with the activity_digitizepreview layout. When the view is created, it
 * hands the shared toast service this layout, copies the host's print-mode title into the activity
 * title, and applies the blue-back action bar style.
 */
using Android.App;
using Android.OS;
using Android.Views;
using MvvmCross;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using AlveLia.Core.ViewModels.Main;
using AlveLia.Core.ViewModels.Print;
using AlveLia.Droid.Views.Main;

namespace AlveLia.Droid.Views.Print
{
    /// <summary>
    /// 電子化プレビュー画像画面
    /// </summary>
    [MvxFragmentPresentation(typeof(MainContainerViewModel), Resource.Id.mainContainer, AddToBackStack = true)]
    public class DigitizePreviewFragment : BaseFragment<DigitizePreviewViewModel>
    {
        protected override int FragmentLayoutId => Resource.Layout.activity_digitizepreview;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Toastのセット
            var containerLayout = view.FindViewById(Resource.Id.tContainerLayout);
            // The toast service is resolved from the MvvmCross container and given this screen's
            // tContainerLayout, so it is pointed at this layout each time the view is created.
            Mvx.IoCProvider.Resolve<Core.Services.IToastService>().SetView(containerLayout);

            // The cast requires the host to be MainContainerActivity; any other host throws
            // InvalidCastException.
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
