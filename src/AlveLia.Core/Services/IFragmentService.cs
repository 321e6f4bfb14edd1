/*
 * Reports whether a fragment with the given name is currently present.
 */
namespace AlveLia.Core.Services
{
    /// <summary>
    /// フラグメントの表示状態
    /// </summary>
    public interface IFragmentService
    {
        bool IsExsistFragment(string fragmentName);
    }
}
