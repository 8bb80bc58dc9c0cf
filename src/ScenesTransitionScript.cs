/*
 * Switches scenes behind a fade. The static SwitchToScene call records the target in static fields
 * and loads the Transition scene additively. When an instance of this script starts, it fades in.
 * Once the fade ends, the Transition coroutine shows a looping loader, destroys the Root object,
 * loads the target scene additively, and unfades. After the unfade, the instance destroys its own
 * GameObject.
 */
using UnityEngine;
using System.Collections;
using AssetBundles;

public class ScenesTransitionScript : MonoBehaviour
{
    private static string sceneToLoad;
    private static bool sameScene = false;

    public static string loadedSceneName;

    private static bool transitioning = false;

    public Fader fader;
    public PNGAnimator loader;

    public static bool use_bundles = false;

    public static void SwitchToScene(string sceneName)
    {
        // The flag is cleared only near the end of Transition, so any call made during a switch is
        // ignored.
        if (transitioning)
            return;

        transitioning = true;

        /// restore default values. very important for physics &object rotation
        Time.timeScale = 1;

        // Reloading the scene that is already loaded skips Resources.UnloadUnusedAssets later on.
        sameScene = loadedSceneName == sceneName;

        sceneToLoad = sceneName;

        if (ScenesTransitionScript.use_bundles)
            AssetBundleManager.LoadLevelAsync("scene/transition", "Transition", true);
        else
            Application.LoadLevelAdditiveAsync("Transition");
    }

    IEnumerator Start()
    {
        loader.gameObject.SetActive(false);
        fader.gameObject.SetActive(true);
        fader.evFaderDidFade += OnFaderDidFade;
        fader.evFaderDidUnfade += OnFaderDidUnfade;
       
        fader.Fade();

        yield return 1;
    }

    private void OnFaderDidFade(Fader fader)
    {
        StartCoroutine("Transition");
    }

    private IEnumerator Transition()
    {
        var uicamera = GameObject.FindGameObjectWithTag("UI Camera").GetComponent<Camera>();
        uicamera.clearFlags = CameraClearFlags.SolidColor; 

        loader.gameObject.SetActive(true);
        loader.repeat = true;
        loader.Play();

        // Because scenes are loaded additively, the old content under Root must be removed
        // explicitly.
        Destroy(GameObject.Find("Root"));

        if (!sameScene)
        {
            Resources.UnloadUnusedAssets();
        }

        // A null result means the scene is loaded without a bundle.
        string bundleToLoad = GetBundleNameForScene(sceneToLoad);

        AsyncOperation sceneLoadingOperation = null;
        if (bundleToLoad == null)
        {
            sceneLoadingOperation = Application.LoadLevelAdditiveAsync(sceneToLoad);
            while (!sceneLoadingOperation.isDone)
            {
                yield return 1;
            }
        }
        else
        {
            AssetBundleLoadOperation op = AssetBundleManager.LoadLevelAsync(bundleToLoad, sceneToLoad, true);
            while (!op.IsDone())
            {
                yield return 1;
            }
        }

        loadedSceneName = sceneToLoad;
        loader.Stop();
        loader.gameObject.SetActive(false);
        // The flag is cleared before the unfade, so a new switch can begin while the fade-out is
        // still running.
        transitioning = false;
        fader.Unfade();
    }

    private void OnFaderDidUnfade(Fader fader)
    {
        DestroyImmediate(this.gameObject);
    }

    private static string GetBundleNameForScene(string sceneName)
    {
        if( !ScenesTransitionScript.use_bundles)
            return null;

        // Only Map and Level have bundles; any other scene logs a warning and loads without a
        // bundle.
        if (sceneName == "Map")
        {
            return "scene/map";
        }

        if (sceneName == "Level")
        {
            return "scene/level";
        }

        Debug.LogWarning("Bundle name not found for scene " + sceneName);

        return null;
    }
}
