using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads the game's asset bundles of one variant (art for a screen width) and hands out their assets by the
/// bundle's name without the variant.
/// </summary>
public static class AssetBundleManagerLite
{
    private static Dictionary<string, AssetBundle> _bundles = new Dictionary<string, AssetBundle>();
    private static string _variant;

    /// <summary>
    /// Loads the bundles from the streaming assets' path.
    /// </summary>
    public static IEnumerator Init(string path, string[] bundles, string variant)
    {
        _variant = variant;
        foreach (var bundle in bundles)
        {
            _bundles[WithoutVariant(bundle)] = AssetBundle.LoadFromFile(Application.streamingAssetsPath + path + bundle);
            yield return null;
        }
    }

    /// <summary>
    /// The width, in pixels, the loaded variant's art is made for.
    /// </summary>
    public static float VariantWidth
    {
        get { return float.Parse(_variant.TrimEnd('p')); }
    }

    public static T LoadAsset<T>(string bundle, string name) where T : Object
    {
        return _bundles[bundle].LoadAsset<T>(name);
    }

    public static T[] LoadAssets<T>(string bundle) where T : Object
    {
        return _bundles[bundle].LoadAllAssets<T>();
    }

    public static void LoadLevel(string scene)
    {
        SceneManager.LoadScene(scene);
    }

    private static string WithoutVariant(string bundle)
    {
        var dot = bundle.LastIndexOf('.');
        return dot < 0 ? bundle : bundle.Substring(0, dot);
    }
}
