/*
 * Frees an Android bitmap's pixel memory and then its managed wrapper, ignoring any exception
 * either call throws.
 */
using Android.Graphics;

namespace AlveLia.Droid.Common
{
    public class BitmapUtil
    {
        public static void RecycleBitmap(Bitmap bitmap)
        {
            // Null or already-recycled bitmaps are left untouched.
            if (bitmap != null && !bitmap.IsRecycled)
            {
                try
                {
                    bitmap.Recycle();
                    bitmap.Dispose();
                }
                catch
                {

                }
            }
        }
    }
}
