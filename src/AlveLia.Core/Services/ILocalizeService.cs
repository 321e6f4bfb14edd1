/*
 * Returns the device locale, which picks the how-to-use manual's language.
 */
namespace AlveLia.Core.Services
{
    /// <summary>
    /// 端末のロケール
    /// </summary>
    public interface ILocalizeService
    {
        string GetCurrentLocale();
    }
}
