// Config (crystals gift, coin limits, update check) and localization, through the Preloader and Level.
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ConfigTests : GameTest {
	/// <summary>A config server folder: versions.json, and update 1.1 or 1.10 giving level 0 with only two coins.</summary>
	string ConfigFolder(string appKey, string update) {
		string cfg = Path.Combine(data, "cfg");
		string levels = Path.Combine(cfg, "updates", update, "levels");
		Directory.CreateDirectory(levels);
		File.WriteAllText(Path.Combine(cfg, "versions.json"), "{\"version\":1,\"" + appKey + "\":\"" + update + "\"}");
		File.WriteAllText(Path.Combine(cfg, "updates", update, "levels.csv"), "0");
		string level = File.ReadAllText(Path.Combine(Root, "Assets", "Resources", "levels", "level_0.csv"));
		int third = level.IndexOf("; coin", level.IndexOf("; coin", level.IndexOf("; coin") + 1) + 1);
		File.WriteAllText(Path.Combine(levels, "level_0.csv"), level.Substring(0, third) + level.Substring(third).Replace("; coin", ""));
		return "file://" + cfg;
	}

	string UpdatedLevel {
		get { return Path.Combine(data, "data", "levels", "level_0.csv"); }
	}

	void Boot() {
		Open("Bootstrap");
		Assert.True(RunUntil(() => GameObject.Find("Root/Canvas/Game Button") != null, 3));
		Engine.RunFrames(1);
	}

	/// <summary>Starts level 0 from the Preloader and answers its coin placeholders.</summary>
	int StartLevel0() {
		Do("wait 1", "click Root/Canvas/Game Button");
		Assert.True(RunUntil(() => PlayerPrefs.HasKey("level_prefs_0"), 3));
		return GameSettings.settings.LoadLevelPreferences("0").savedAvailableCoinPlaceholders.Count;
	}

	[Fact]
	public void FirstStartGivesCrystalsAndUpdateReplacesLevel() {
		Scenes.configUrl = ConfigFolder("1.0", "1.1");
		Boot();
		Assert.Equal(2, StartLevel0());
		Assert.Equal(5, Soomla.Store.StoreInventory.GetItemBalance("crystals"));
		Assert.Equal(1, PlayerPrefs.GetInt("started"));
		Assert.Equal("1.1", PlayerPrefs.GetString("settings_latestUpdateVersion"));
		Assert.True(File.Exists(UpdatedLevel));
		// The gift is for the first start only.
		Restart();
		Assert.Equal(1, PlayerPrefs.GetInt("started"));
		Boot();
		Assert.Equal(5, Soomla.Store.StoreInventory.GetItemBalance("crystals"));
	}

	[Theory]
	[InlineData(null, "1.0", "1.1", true)]
	[InlineData("1.9", "1.0", "1.10", true)]
	[InlineData("1.1", "1.0", "1.1", false)]
	[InlineData(null, "2.0", "1.1", false)]
	public void Config_UpdateTakesOnlyANewerVersionForThisApp(string latest, string appKey, string update, bool applied) {
		if (latest != null) PlayerPrefs.SetString("settings_latestUpdateVersion", latest);
		Scenes.configUrl = ConfigFolder(appKey, update);
		Boot();
		Assert.Equal(applied ? 2 : 4, StartLevel0());
		Assert.Equal(applied, File.Exists(UpdatedLevel));
	}

	/// <summary>A config server on this machine that serves the config folder; while dropLevels is set it
	/// closes a request for levels.csv without any response, as a lost connection does.</summary>
	volatile bool dropLevels = true;

	string ServeOnLoopback(string folder) {
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		new Thread(() => {
			while (true) {
				using (TcpClient client = listener.AcceptTcpClient()) {
					NetworkStream stream = client.GetStream();
					string path = new StreamReader(stream).ReadLine().Split(' ')[1];
					if (dropLevels && path.EndsWith("levels.csv")) continue;
					byte[] body = File.ReadAllBytes(Path.Combine(folder, path.TrimStart('/')));
					byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
					stream.Write(head, 0, head.Length);
					stream.Write(body, 0, body.Length);
				}
			}
		}) { IsBackground = true }.Start();
		return "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
	}

	/// <summary>An update whose levels list is lost on the way is not taken as applied: the next
	/// check, once the server answers, applies it.</summary>
	[Fact]
	public void Config_UpdateLostOnTheWayIsAppliedAtTheNextCheck() {
		Scenes.configUrl = ServeOnLoopback(new System.Uri(ConfigFolder("1.0", "1.1")).LocalPath);
		Boot();
		Engine.RunSeconds(1);
		Assert.Equal("", PlayerPrefs.GetString("settings_latestUpdateVersion"));
		Assert.False(File.Exists(UpdatedLevel));
		dropLevels = false;
		Engine.RunSeconds(600);
		Assert.Equal("1.1", PlayerPrefs.GetString("settings_latestUpdateVersion"));
		Assert.True(File.Exists(UpdatedLevel));
	}

	[Fact]
	public void LanguageTableFillsLabelsAndDialogs() {
		Boot();
		Assert.Equal("Игра", Find("Root/Canvas/Game Button/Text").GetComponent<Text>().text);
		StartLevel0();
		Do("wait 1", "click Root/UI/Game/Top Panel/Pause Button", "wait 0.2");
		Assert.Equal("Пауза", Find("Root/UI/Dialogs/Dialog_PausedGame(Clone)/Window/Title").GetComponent<Text>().text);
	}
}
