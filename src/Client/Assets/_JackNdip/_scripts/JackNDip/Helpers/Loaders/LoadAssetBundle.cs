/*
 * Startup loader that picks a texture resolution variant from the screen width, initializes
 * AssetBundleManagerLite with the matching bundles, then loads the main menu scene and logs a
 * scene-load event. Load, Initialize and InitializeLevelAsync go through the separate
 * AssetBundles.AssetBundleManager instead, loading its manifest, setting active variants and
 * loading the same scene from the scenes bundle.
 */
using Assets.AssetManager;
using Assets.Config;
using Assets.Services;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;

public class LoadAssetBundle : MonoBehaviour
{
    private const string variantSceneAssetBundle = "variants/scenes";
    private const string variantSceneName = "MainMenu";

    void Awake()
    {
        string variant = string.Empty;
        // Thresholds are checked from largest down, so a 1080-pixel-wide screen gets "1080p" (at
        // least 900, under 1260) and anything under 600 gets "480p".
        if (Screen.width >= 1260) variant = "1440p";
        else if (Screen.width >= 900) variant = "1080p";
        else if (Screen.width >= 600) variant = "720p";
        else variant = "480p";

        // Every texture bundle carries the variant suffix; the scenes bundle name is the same for
        // all variants.
        string[] bundles = new string[] { "variants/textures." + variant, variantSceneAssetBundle,
            "variants/textures/symbols/classic." + variant,
            "variants/textures/symbols/sweets." + variant,
            "variants/textures/symbols/beach." + variant,
            "variants/textures/symbols/wizardry." + variant };
        StartCoroutine(Init(bundles, variant));
    }

    private IEnumerator Init(string[] bundles, string variant)
    {
        string outputPath = "/AssetBundles/";
        // The scene load waits until the manager's initialization coroutine has finished.
        yield return StartCoroutine(AssetBundleManagerLite.Init(outputPath, bundles, variant));
        AssetBundleManagerLite.LoadLevel(variantSceneName);

        Analytics.CustomEvent("SceneLoad", new Dictionary<string, object>
        {
            { "SceneName", variantSceneName }
        });
    }

    private IEnumerator Load(string[] variants)
    {
        // Wait for the AssetBundleManager to initialize.
        yield return StartCoroutine(Initialize());

        // Set between manifest initialization and the level load request.
        AssetBundles.AssetBundleManager.ActiveVariants = variants;

        // Load level from the AssetBundle.
        yield return StartCoroutine(InitializeLevelAsync(variantSceneName, false));
    }

    protected IEnumerator Initialize()
    {
        // Don't destroy this gameObject as we depend on it to run the loading script.
        DontDestroyOnLoad(gameObject);

        // AssetBundles are embedded in the project via the StreamingAssets folder.
        AssetBundles.AssetBundleManager.SetSourceAssetBundleURL(Application.streamingAssetsPath + "/AssetBundles/");

        // Initialize AssetBundleManifest which loads the AssetBundleManifest object.
        var request = AssetBundles.AssetBundleManager.Initialize();
        // A null request means there is nothing to wait for, so the coroutine ends at once.
        if (request != null)
            yield return StartCoroutine(request);
    }

    protected IEnumerator InitializeLevelAsync(string levelName, bool isAdditive)
    {
        // Load level from the underlying platform.
        AssetBundles.AssetBundleLoadOperation request = AssetBundles.AssetBundleManager.LoadLevelAsync(variantSceneAssetBundle, levelName, isAdditive);
        // With no load operation returned there is nothing to yield on, so the coroutine stops
        // here.
        if (request == null)
            yield break;

        yield return request;
    }
}
