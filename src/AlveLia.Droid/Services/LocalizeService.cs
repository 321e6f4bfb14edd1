/*
 * Returns the Java default locale in language_COUNTRY form, such as "ja_JP".
 */
using AlveLia.Core.Services;

namespace AlveLia.Droid.Services
{
    internal class LocalizeService : ILocalizeService
    {
        public string GetCurrentLocale()
        {
            return Java.Util.Locale.Default.ToString();
        }
    }
}
