/*
 * Shows the FAQ help page in a WebView inside the main container, with a blue back-style action
 * bar. The page address is built from two resource strings. HelpWebViewClient keeps link
 * navigation inside the same WebView.
 */
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Webkit;
using AndroidX.AppCompat.Widget;
using AlveLia.Core.Models;
using AlveLia.Core.ViewModels.Help;
using AlveLia.Core.Properties;
using MvvmCross;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using AlveLia.Core.ViewModels.Main;

namespace AlveLia.Droid.Views.Help
{
    [MvxFragmentPresentation(
        typeof(MainContainerViewModel),
        Resource.Id.mainContainer,
        addToBackStack: true,
        popBackStackImmediateFlag: MvvmCross.Platforms.Android.Presenters.Attributes.MvxPopBackStack.Inclusive)]
    public class HtmlHelpFragment : BaseFragment<HtmlHelpViewModel>
    {
        protected override int FragmentLayoutId => Resource.Layout.fragment_html_help;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            Activity.Title = Core.Properties.Resources.TaStr0179;
            SetActionBarStyle(true, true, ActionBarStyleType.BlueBack);

            //webView設定
            var webView = (WebView)view.FindViewById(Resource.Id.webViewHelp);
            // Without a WebViewClient, tapping a link may hand the address to an external browser
            // app.
            webView.SetWebViewClient(new HelpWebViewClient());
            // WebChromeClient supplies callbacks such as JavaScript alert dialogs and progress,
            // which a bare WebView does not handle.
            webView.SetWebChromeClient(new WebChromeClient());
            webView.Settings.JavaScriptEnabled = true;

            //表示させたいページのURLを開く
            string url = Core.Properties.Resources.FolderFAQ + Core.Properties.Resources.FileFAQ;
            // The two resource strings are joined with no separator, so FolderFAQ must already end
            // with one for the address to be valid.
            webView.LoadUrl(url);
        }
        
    }

    //リンクはWebView内で開く
    internal class HelpWebViewClient : WebViewClient
    {
        public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
        {
            // Returning false tells the WebView to load the requested address itself.
            return false;
        }
    }
}
