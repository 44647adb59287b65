// Stand-in for Xamarin.FFImageLoading.Forms: CachedImage is a Forms Image with the cache settings the
// app gives it (images are not drawn on this device, so nothing is cached).
using System;
using FFImageLoading.Cache;
using Xamarin.Forms;

namespace FFImageLoading.Cache
{
    public enum CacheType { Memory, Disk, All, None }
}

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public CacheType? CacheType { get; set; }
        public TimeSpan? CacheDuration { get; set; }
        public bool DownsampleToViewSize { get; set; }
    }
}

namespace FFImageLoading.Forms.Platform
{
    public static class CachedImageRenderer
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(bool? enableFastRenderer) => IsInitialized = true;
    }
}
