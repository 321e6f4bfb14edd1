/*
 * Frees image memory by clearing the FFImageLoading memory cache and then forcing a full garbage
 * collection on the main thread.
 */
using FFImageLoading;
using AlveLia.Core.Services;
using System;

namespace AlveLia.Droid.Services
{
    internal class GcService : IGcService
    {
        public void GcCollectFFImageLoading()
        {
            var handler = new Android.OS.Handler(Android.App.Application.Context.MainLooper);
            // The work is posted, so it runs later on the main looper, after the caller has
            // returned.
            handler.Post(()=>{
                ImageService.Instance.InvalidateMemoryCache();
                GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
            });
        }
    }
}
