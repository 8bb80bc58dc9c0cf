// Boot and the small scenes, through the Bootstrap, Preloader, Transition and small scenes.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BootTests : GameTest {
	/// <summary>A data root of the test's own: Assets/ copied without the given StreamingAssets/Android files.</summary>
	protected string RootWithout(params string[] missing) {
		// The copy sits under the test's own data folder, so Dispose removes it; File.Copy does
		// not overwrite, so this can run at most once per test.
		string root = Path.Combine(data, "root");
		foreach (string dir in new string[] { "Resources", "StreamingAssets" }) {
			string from = Path.Combine(Root, "Assets", dir);
			foreach (string f in Directory.GetFiles(from, "*", SearchOption.AllDirectories)) {
				// Subfolders are kept, so StreamingAssets/Android/map.sd lands at
				// root/Assets/StreamingAssets/Android/map.sd.
				string to = Path.Combine(root, "Assets", dir, Path.GetRelativePath(from, f));
				Directory.CreateDirectory(Path.GetDirectoryName(to));
				File.Copy(f, to);
			}
		}
		foreach (string m in missing) {
			// A name may carry a subfolder, as "scene/level" does below.
			File.Delete(Path.Combine(root, "Assets", "StreamingAssets", "Android", m));
		}
		return root;
	}

	static string Text(string path) {
		return Find(path).GetComponent<Text>().text;
	}

	/// <summary>Whether the object at path exists and shows the text.</summary>
	protected static bool Shows(string path, string text) {
		GameObject go = GameObject.Find(path);
		// Unlike Text, this returns false while the object is absent, so it can poll inside
		// RunUntil.
		return go != null && go.GetComponent<Text>().text == text;
	}

	bool InPreloader() {
		// The Preloader's game button is taken as the sign that boot has finished.
		return GameObject.Find("Root/Canvas/Game Button") != null;
	}

	[Fact]
	public void BootCachesBundlesThenModesOpenGameAndEditorWithFade() {
		Open("Bootstrap");
		List<string> progress = new List<string>();
		// Each distinct progress text is recorded as frames run, for up to 5 simulated seconds
		// (300 frames).
		Assert.True(RunUntil(() => {
			GameObject p = GameObject.Find("Root/Canvas/Progress Text");
			if (p != null && !progress.Contains(p.GetComponent<Text>().text)) progress.Add(p.GetComponent<Text>().text);
			return InPreloader();
		}, 5));
		Engine.RunFrames(1);
		// More than seven distinct values show that the progress advanced in steps, with the last
		// one exactly 100.00%.
		Assert.True(progress.Count > 7);
		Assert.Equal("100.00%", progress[progress.Count - 1]);
		Assert.Equal(1, PlayerPrefs.GetInt("bundlesCached"));

		Do("click Root/Canvas/Editor Button", "wait 0.1");
		// Sampled 0.1 s after the click, the fader is mid-fade, neither clear nor opaque.
		float alpha = Find("Transition/Canvas/Fader").GetComponent<Image>().color.a;
		Assert.InRange(alpha, 0.05f, 0.95f);
		Assert.True(RunUntil(() => GameObject.Find("Root/LevelEditor/Canvas/Load Button") != null, 5));

		Do("wait 1", "scene Preloader");
		Do("click Root/Canvas/Game Button");
		Assert.True(RunUntil(() => Shows("Root/UI/Game/Top Panel/Level Number", "Level 0"), 5));
	}

	[Theory]
	[InlineData(160, "map.sd", true)]
	[InlineData(320, "map.sd", false)]
	[InlineData(320, "map.hd", true)]
	public void Boot_VariantByDpiAndErrorPanelOnMissingBundle(int dpi, string missing, bool error) {
		// Replaces the constructor's world with one over the trimmed copy; scenes must be
		// registered again afterwards, in the same order Restart uses.
		Engine.Reset(RootWithout(missing), data);
		Scenes.RegisterAll();
		// The cases show that 160 dpi loads the sd variant and 320 the hd one, since only a
		// missing file of the chosen variant stops boot. The finally restores 320, the
		// constructor's value, even if boot throws.
		Engine.ScreenDpi = dpi;
		try {
			Open("Bootstrap");
			RunUntil(() => InPreloader() || Find("Root/Canvas/Error Panel").activeSelf, 5);
		} finally {
			Engine.ScreenDpi = 320;
		}
		Assert.Equal(!error, InPreloader());
		Assert.Equal(!error, PlayerPrefs.HasKey("bundlesCached"));
		if (error) {
			// A failed boot leaves the progress short of 100.00%.
			Assert.NotEqual("100.00%", Text("Root/Canvas/Progress Text"));
		}
	}

	[Theory]
	[InlineData("1.0", true)]
	[InlineData("0.9", false)]
	public void Boot_BundlesCachedOnceUntilVersionChanges(string cachedForVersion, bool reachesPreloader) {
		// A bundle is missing: only a start that downloads the bundles again notices it.
		Engine.Reset(RootWithout("map.hd"), data);
		Scenes.RegisterAll();
		// With "1.0", the version boot writes back below, the cached flag is trusted and no
		// download meets the missing map.hd. With "0.9", boot downloads again and reaches the
		// error panel.
		PlayerPrefs.SetInt("bundlesCached", 1);
		PlayerPrefs.SetString("latestVersion", cachedForVersion);
		Open("Bootstrap");
		RunUntil(() => InPreloader() || Find("Root/Canvas/Error Panel").activeSelf, 5);
		Assert.Equal(reachesPreloader, InPreloader());
		Assert.Equal("1.0", PlayerPrefs.GetString("latestVersion"));
	}

	[Fact]
	public void SmallScenes() {
		Open("Preloader");
		Engine.RunFrames(2);
		Open("MainSceneLoader");
		Engine.RunFrames(1);
		// Read one frame after opening, the loader shows a percentage still between 1 and 99.
		Assert.InRange(int.Parse(Text("Root/Canvas/Text")), 1, 99);
		Assert.True(RunUntil(() => Shows("Root/UI/Game/Top Panel/Level Number", "Level 0"), 2));

		Open("LevelFailed");
		Do("click Restart level");
		Assert.True(RunUntil(() => Shows("Root/UI/Game/Top Panel/Level Number", "Level 0"), 2));
		Assert.Null(GameObject.Find("Root/LevelFailed"));

		Open("MonsterTest");
		Assert.True(Find("Root/Monster(Clone)/Small Model").GetComponent<Renderer>().enabled);
	}

	[Fact]
	public void MainSceneLoader_ShowsDownloadError() {
		Engine.Reset(RootWithout("scene/level"), data);
		Scenes.RegisterAll();
		Open("MainSceneLoader");
		Engine.RunSeconds(1);
		Assert.StartsWith("Download error Couldn't open file", Text("Root/Canvas/Text"));
		Assert.Null(GameObject.Find("Root/UI"));
	}
}
