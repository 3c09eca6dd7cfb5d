using Assets.Config;

namespace Assets.AssetManager
{
    public static class AssetManager
    {
        /// <summary>
        /// A size in the loaded art variant's pixels, in the design's pixels.
        /// </summary>
        public static float DesignValue(float size)
        {
            return size * GlobalSettings.Instance.DesignWidth / AssetBundleManagerLite.VariantWidth;
        }
    }
}
