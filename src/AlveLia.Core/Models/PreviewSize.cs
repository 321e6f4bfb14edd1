/*
 * Holds the pixel width and height of a preview image.
 */
namespace AlveLia.Core.Models
{
    /// <summary>
    /// プレビュー画像のサイズ(px)
    /// </summary>
    public class PreviewSize
    {
        public int WidthPx { get; set; }
        public int HeightPx { get; set; }
    }
}
