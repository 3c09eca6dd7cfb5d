// Stand-in for Unity's AssetBundleManager sample (AssetBundles), called only from LoadAssetBundle's unused methods:
// the called members, doing nothing more.
using System.Collections;

namespace AssetBundles
{
    public abstract class AssetBundleLoadOperation : IEnumerator
    {
        public abstract object Current { get; }

        public abstract bool MoveNext();

        public abstract void Reset();
    }

    public class AssetBundleManager
    {
        public static string[] ActiveVariants { get; set; }

        public static void SetSourceAssetBundleURL(string absolutePath)
        {
        }

        public static AssetBundleLoadOperation Initialize()
        {
            return null;
        }

        public static AssetBundleLoadOperation LoadLevelAsync(string assetBundleName, string levelName, bool isAdditive)
        {
            return null;
        }
    }
}
