/*
 * Startup coroutine that prepares asset bundles and then opens the Preloader scene. It reads the
 * Android display density to choose the sd or hd bundle variant, then loads the bundle manifest
 * and selects that variant. If the stored app version differs from the running one, it clears the
 * cache. While the bundlesCached key is absent, it downloads each listed bundle into the cache
 * with a progress display. Two PlayerPrefs keys carry state between runs: latestVersion and
 * bundlesCached. A failed download shows the error panel and ends the coroutine before any scene
 * is loaded.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using AssetBundles;

public class Bootstrap : MonoBehaviour {
	public Text progressText;
	public Image progressFiller;
    public RectTransform errorPanel;
    
	// Use this for initialization
	IEnumerator Start ()
	{
        ScenesTransitionScript.use_bundles = true;
        // These stay 0 unless the Java calls below fill them. With densityDPI at 0, the sd variant
        // is chosen.
        float density = 0f;
        int densityDPI = 0;
        int widthPixels = 0;
        int heightPixels = 0;
        float xdpi = 0f;
        float ydpi = 0f;
        float scaledDensity = 0f;
        // Walks from the current activity to its window manager and default display, then has
        // getMetrics fill a DisplayMetrics instance. Each using block releases its Java reference.
        using (AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaClass displaymetricsClass = new AndroidJavaClass("android.util.DisplayMetrics"))
            {
                using (AndroidJavaObject metricsInstance = new AndroidJavaObject("android.util.DisplayMetrics"))
                {
                        using (AndroidJavaObject activityInstance = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity"))
                        {
                            using (AndroidJavaObject windowManagerInstance = activityInstance.Call<AndroidJavaObject>("getWindowManager"))
                            {
                                using (AndroidJavaObject displayInstance = windowManagerInstance.Call<AndroidJavaObject>("getDefaultDisplay"))
                                {
                                        displayInstance.Call("getMetrics",metricsInstance);

                                        density = metricsInstance.Get<float>("density");
                                        densityDPI = metricsInstance.Get<int>("densityDpi");
                                        heightPixels = metricsInstance.Get<int>("heightPixels");
                                        widthPixels = metricsInstance.Get<int>("widthPixels");
                                        scaledDensity = metricsInstance.Get<float>("scaledDensity");
                                        xdpi = metricsInstance.Get<float>("xdpi");
                                        ydpi = metricsInstance.Get<float>("ydpi");


                                }
                            }
                        }
                    
                }
            }
        }
        string variant = "hd";
        // The variant depends only on densityDpi. For example, 160 gives "sd" and 240 gives "hd".
        if (densityDPI <= 200) {
            variant = "sd";
        }
        Debug.Log("Using resources "+variant+" DENS = "+density+" DPI "+densityDPI+" SCALED = "+scaledDensity+" SIZE "+widthPixels+"x"+heightPixels+" XDPI "+xdpi+" YDPI "+ydpi);


        

        
        
		AssetBundleManager.SetSourceAssetBundleDirectory("/Android/");
		// The manifest must finish loading before the variant is set and before GetAssetBundleHash
		// is used below, hence the wait on the operation.
		AssetBundleLoadManifestOperation op = AssetBundleManager.Initialize();
		yield return StartCoroutine(op);
        AssetBundleManager.ActiveVariants = new string[] { variant };

        string latestVersion = PlayerPrefs.GetString("latestVersion");
        // A fresh install or a version change empties the cache and drops bundlesCached, which
        // forces every bundle below to be fetched again.
        if (string.IsNullOrEmpty(latestVersion) || latestVersion != Application.version) {
            Caching.CleanCache();
            PlayerPrefs.DeleteKey("bundlesCached");
            PlayerPrefs.SetString("latestVersion", Application.version);
        }

        // New cache entries are stored without recompression.
        Caching.compressionEnabled = false;
        if (!PlayerPrefs.HasKey("bundlesCached")) {
            string[] bundles = { "dialogs", "main", "map", "shared", "textures", "tutorial", "preloader" };
            for (int bundleIndex = 0; bundleIndex < bundles.Length; ++bundleIndex) {
                // The remapped name serves both for the URL and for the manifest hash lookup, so
                // the two stay in step.
                string bundleName = AssetBundleManager.RemapVariantName(bundles[bundleIndex]);
                string url = AssetBundleManager.BaseDownloadingURL + bundleName;
                
                Hash128 hash = AssetBundleManager.m_AssetBundleManifest.GetAssetBundleHash(bundleName);
                
                // Passing the manifest hash lets a cached copy with the same hash load without
                // downloading. A CRC of 0 skips the CRC check.
                WWW download = WWW.LoadFromCacheOrDownload(url, hash, 0);
                // A download that ends with an error goes round once more, so the check below sees it.
                while (!download.isDone || !string.IsNullOrEmpty(download.error)) {
                    // Waits one frame between progress checks.
                    yield return 1;
                    if (!string.IsNullOrEmpty(download.error)) {
                        // bundlesCached stays unset, so the next start retries the whole list,
                        // including bundles already cached.
                        errorPanel.gameObject.SetActive(true);
                        yield break;
                    }
                    
                    UpdateProgress(bundleIndex, bundles.Length, download.progress);
                }
                // Shows this bundle as complete. The bundle and its assets are then unloaded,
                // because only the cache entry is needed here.
                UpdateProgress(bundleIndex, bundles.Length, 1.0f);
                download.assetBundle.Unload(true);
            }
            // Set only after every bundle has loaded without error.
            PlayerPrefs.SetInt("bundlesCached", 1);
        }
        // Recorded before the scene load starts.
        ScenesTransitionScript.loadedSceneName = "Preloader";
        yield return AssetBundleManager.LoadLevelAsync("scene/preloader", "Preloader", false);
	}

	/// <summary>
	/// Maps bundle index and in-bundle progress onto one overall fraction. With 7 bundles, index 2
	/// and progress 0.5, each bundle is worth 0.1429, so the total is 2.5 × 0.1429 = 0.357, shown
	/// as "35.71%" with the filler at 0.357.
	/// </summary>
	void UpdateProgress(int numberOfLoadedBundles, int totalBundles, float currentBundleProgress) {
		float bundlePortion = 1.0f/totalBundles;
		float totalPercents = numberOfLoadedBundles*bundlePortion + currentBundleProgress * bundlePortion;
		progressText.text = ((totalPercents * 100.0f).ToString("0.00"))+"%";
		progressFiller.fillAmount = totalPercents;
	}
}
