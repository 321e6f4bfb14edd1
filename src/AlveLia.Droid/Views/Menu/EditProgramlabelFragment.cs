/*
 * Program label editing screen shown in the main container. It sets a fixed resource title and the
 * white-back action bar style, and it persists the view model's edits from OnPause.
 */
using Android.OS;
using Android.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using AlveLia.Core.ViewModels.Main;
using AlveLia.Core.ViewModels.Menu;

namespace AlveLia.Droid.Views.Menu
{
    /// <summary>
    /// Cash Registerプログラムのラベルを編集画面
    /// </summary>
    [MvxFragmentPresentation(typeof(MainContainerViewModel), Resource.Id.mainContainer, AddToBackStack = true)]
    public class EditProgramlabelFragment : BaseFragment<EditProgramLabelViewModel>
    {
        protected override int FragmentLayoutId => Resource.Layout.activity_editprogramlabel;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            Activity.SetTitle(Resource.String.TaStr0155);

            // Actionbarスタイルをセットする
            SetActionBarStyle(true, false, ActionBarStyleType.WhiteBack);
        }

        /// <summary>
        /// Saving here covers going back, moving to another fragment and the app going to the
        /// background, because each of these pauses the fragment first.
        /// </summary>
        public override void OnPause()
        {
            base.OnPause();

            ViewModel.SaveData();
        }

    }
}
