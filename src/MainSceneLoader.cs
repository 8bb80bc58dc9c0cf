/*
 * Downloads an asset bundle from SceneBundleURL through the cache (version 1) and shows the
 * percentage while it loads. It then opens the scene named Level, or shows the error text and
 * stops.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MainSceneLoader : MonoBehaviour {
    public string SceneBundleURL;
    private WWW downloader;
    public Text txt;

    IEnumerator Start() {
        Debug.Log("Downloading scene from " + SceneBundleURL);
        downloader = WWW.LoadFromCacheOrDownload(SceneBundleURL, 1);

        yield return downloader;

        if (downloader.error != null)
        {
            txt.text = "Download error " + downloader.error;
            // Clearing the downloader stops Update from overwriting the error message with
            // progress.
            downloader = null;
            yield break;
        }


        if (downloader != null)
        {
            var bundle = downloader.assetBundle;
            Application.LoadLevel("Level");
        }
    }

    void Update() {
        if ( downloader != null ) {
             // Progress runs from 0 to 1, so 0.374 shows as 37.
             txt.text = ((int)(downloader.progress*100)).ToString();
        }
    }
}
