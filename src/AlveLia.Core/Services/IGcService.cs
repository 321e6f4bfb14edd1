/*
 * Triggers collection of the FFImageLoading image cache.
 */
namespace AlveLia.Core.Services
{
    /// <summary>
    /// 画像キャッシュのGC
    /// </summary>
    public interface IGcService
    {
        void GcCollectFFImageLoading();
    }
}
