/*
 * Duplex print preview. It reuses the print-mode title that ScanFragment or WaitFragment stored on
 * MainContainerActivity, and it fills two text views with per-drum labels built from string
 * resources and colour names supplied by the view model.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using FFImageLoading.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using AlveLia.Core.ViewModels.Main;
using AlveLia.Core.ViewModels.Print;
using AlveLia.Droid.Views.Main;

namespace AlveLia.Droid.Views.Print
{
    /// <summary>
    /// Duplex Preview Activity
    /// </summary>
    [MvxFragmentPresentation(typeof(MainContainerViewModel), Resource.Id.mainContainer, AddToBackStack = true)]
    public class DuplexPreviewFragment : BaseFragment<DuplexPreviewViewModel>
    {
        protected override int FragmentLayoutId => Resource.Layout.activity_duplexpreview;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // The title comes from whichever earlier print screen last stored it, and the cast
            // requires the host to be MainContainerActivity.
            Activity.Title = ((MainContainerActivity)Activity).PrintModeDisplayTitle;

            // Actionbarスタイルをセットする
            SetActionBarStyle(true, true, ActionBarStyleType.BlueBack);

            // Each label is resource text followed by the colour in full-width parentheses. If the
            // resource gives A and DrumColorString1 is B, the text is A（B）, and a null colour
            // string leaves the parentheses empty.
            string drumColor1 = GetString(Resource.String.TaStr0232) + "（" + ViewModel.DrumColorString1 + "）";
            // FindViewById returns null when the inflated layout has no view with this id, and
            // SetText on the next line would then throw.
            TextView drum1 = view.FindViewById<TextView>(Resource.Id.tv_drum1text);
            drum1.SetText(drumColor1, TextView.BufferType.Normal);

            string drumColor2 = GetString(Resource.String.TaStr0231) + "（" + ViewModel.DrumColorString2 + "）";
            TextView drum2 = view.FindViewById<TextView>(Resource.Id.tv_drum2text);
            drum2.SetText(drumColor2, TextView.BufferType.Normal);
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
