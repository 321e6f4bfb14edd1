/*
 * Exposes the licence text from the app resources for display.
 */
using AlveLia.Core.Properties;

namespace AlveLia.Core.ViewModels.Menu
{
    /// <summary>
    /// ライセンス表示
    /// </summary>
    public class LicenceViewModel : BaseViewModel
    {
        public string LicenceText => Resources.LicenceText;
    }
}
