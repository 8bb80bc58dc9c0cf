using System.Collections;
using System.Collections.Generic;
using System.Text;
using MiniJSON;
using System;
using System.IO;
using Soomla.Store;
using UnityEngine;

/// <summary>
/// Loads up everything from configuration server
/// </summary>
public class ConfigManager : MonoBehaviour
{
	public string absoluteConfigPath;
	public int updateCheckingInterval;

    public struct LevelCoinsLimits
    {
        public int capacity;
        public int placeholders;
    }

	private bool updating;
    private Dictionary<string, LevelCoinsLimits> coinsLimits;

    public string latestUpdateVersion {
        get
        {
            return PlayerPrefs.GetString("settings_latestUpdateVersion");
        }
        private set
        {
            PlayerPrefs.SetString("settings_latestUpdateVersion", value);
        }
    }


    public static ConfigManager _instance;
	public static ConfigManager instance
	{
		get
		{
			return _instance;
		}
	}
    
	void Awake()
	{
		if(_instance != null)
		{
			Destroy(gameObject);
		}
		else
		{
			_instance = this;
			DontDestroyOnLoad(_instance.gameObject);
            LoadLevelsCoinsLimits();
		}
	}

	IEnumerator Start()
	{
		if (!SoomlaStore.Initialized)
		{
			if (!PlayerPrefs.HasKey("started"))
			{
				StoreEvents.OnSoomlaStoreInitialized += () => 
				{		
					StoreInventory.GiveItem("crystals", 5);
					RAnalytics.SendCommonAction(RAnalytics.CommonActionsTypes.StoreEarn, "CRYSTAL_GIFT", String.Empty, 5, string.Empty, "crystal");					
					PlayerPrefs.SetInt("started", 1);
                    PlayerPrefs.Save();
				}
				;
			}
			SoomlaStore.Initialize(new Shop());
		}
        
        LoadLevelsCoinsLimits();

		while(true)
		{	
#if !UNITY_IOS
			if (! updating)
			{
				StartCoroutine("UpdateConfig");
			}
#endif
			yield return new WaitForSeconds(updateCheckingInterval);
		}
	}

	public string LoadContentsForLevel(string levelID)
	{
		var path = Path.Combine(levelsLookupFolder, "level_" + levelID + ".csv");

		if(File.Exists(path))
		{
			Debug.Log("Loaded contents from " + path);
			return File.ReadAllText(path);
		}

		TextAsset levelFile = (TextAsset)Resources.Load("levels/level_" + levelID, typeof(TextAsset));

		if (levelFile != null)
		{
			return levelFile.text;
		}

		return null;
	}

    public LevelCoinsLimits GetLevelCoinsLimits(string levelId)
    {
        if (coinsLimits.ContainsKey(levelId))
        {
            return coinsLimits[levelId];
        }
        else
            return new LevelCoinsLimits()
            {
                capacity = 0,
                placeholders = 0
            };
    }

    private void LoadLevelsCoinsLimits()
    {
        string capacityPath = Path.Combine(dataLookupFolder, "capacity.csv");
        string capacityContents = null;

        if (File.Exists(capacityPath))
        {
            capacityContents = File.ReadAllText(capacityPath);
        }
        else
        {
            TextAsset internalCapacityAsset = (TextAsset)Resources.Load("settings/capacity", typeof(TextAsset));
            if (internalCapacityAsset != null)
            {
                capacityContents = internalCapacityAsset.text;
            }
        }

        coinsLimits = new Dictionary<string, LevelCoinsLimits>();

        if(!string.IsNullOrEmpty(capacityContents))
        {
            string[,] grid = CSVReader.SplitCsvGrid(capacityContents);
            
            for (int i = 0; i < grid.GetUpperBound(1); i++)
            {
                string id = grid[0, i];
                if (string.IsNullOrEmpty(id))
                    continue;
                int capacity = Convert.ToInt32(grid[1, i]);
                int placeholders = Convert.ToInt32(grid[2, i]);
                coinsLimits[id] = new LevelCoinsLimits() 
                { 
                     capacity = capacity,
                     placeholders = placeholders
                };
            }
        }
    }

	IEnumerator UpdateConfig()
	{
		updating = true;
		WWW versionDownloader = new WWW(absoluteConfigPath + "/versions.json");
		yield return versionDownloader;

		if(versionDownloader.error != null)
		{
			updating = false;
			yield break;
		}

		var versions = Json.Deserialize(Encoding.UTF8.GetString(versionDownloader.bytes)) as Dictionary<string,object>;

		if(versions == null || ! versions.ContainsKey("version"))
		{
			Debug.Log("Invalid versions.json");
			updating = false;
			yield break;
		}

		var appver = GetApplicationVersion();

		string update = null;
			
		if(!versions.ContainsKey(appver))
		{
			Debug.Log("No updates for app version " + appver);
            updating = false;
            yield break;
		}
		else
		{
			update = versions[appver].ToString();
		}

		if(latestUpdateVersion != null && latestUpdateVersion != string.Empty)
		{
			Version lastVersion = new Version(latestUpdateVersion);
			Version updateVersion = new Version(update);

			if(updateVersion > lastVersion)
			{
				yield return StartCoroutine(ApplyLatestUpdate(update));
			}
			else
			{
				Debug.Log("No fresh updates");
				latestUpdateVersion = update;
			}
		}
		else
		{
			yield return StartCoroutine(ApplyLatestUpdate(update));
		}

		// ApplyLatestUpdate records the version only when the whole update went through, so a
		// failed one is tried again at the next check.
		updating = false;
	}

	IEnumerator ApplyLatestUpdate(string update)
	{
		// URL for version folder
		// - levels.csv
		// - levels/*.csv
		var updateFolder = BuildUpdateFolderPath(update);

		if(!IsInsideFolder(Path.Combine(Application.persistentDataPath, "updates"), updateFolder))
		{
			Debug.Log("Invalid update version '" + update + "'");
			yield break;
		}

		// create update folder in data storage
		if(!Directory.Exists(updateFolder))
		{
			try
			{
				Directory.CreateDirectory(updateFolder);
			}
			catch(Exception e)
			{
				Debug.Log("Can't create directory '" + updateFolder + "' " + e.ToString());
				yield break;
			}
		}

		string levelsFolder = Path.Combine(updateFolder, "levels");

		// get levels.csv
		WWW www = new WWW(absoluteConfigPath + "/updates/" + update + "/levels.csv");
		yield return www;
		if(string.IsNullOrEmpty(www.error))
		{
			string[] levels = Encoding.UTF8.GetString(www.bytes).Split(',');
			Debug.Log("Loaded levels.csv with " + levels.Length);

			// ensure levels folder exists
			if(!Directory.Exists(levelsFolder))
			{
				try
				{
					Directory.CreateDirectory(levelsFolder);
				}
				catch(Exception e)
				{
					Debug.Log("Can't create directory '" + levelsFolder + "' " + e.ToString());
					yield break;
				}
			}

			foreach(var levelId in levels)
			{
				// get level file
				www = new WWW(absoluteConfigPath + "/updates/" + update + "/levels/level_" + levelId + ".csv");
				yield return www;
			
				if(www.error != null)
				{
					Debug.Log("Error downloading file " + www.url);
					yield break;
				}
			
				string levelPath = Path.Combine(levelsFolder, "level_" + levelId + ".csv");
				if(!IsInsideFolder(levelsFolder, levelPath))
				{
					Debug.Log("Invalid level id '" + levelId + "'");
					yield break;
				}

				try
				{
					File.WriteAllBytes(levelPath, www.bytes);
				}
				catch(Exception e)
				{
					Debug.Log("Can't write file to " + Path.Combine(levelsFolder, "level_" + levelId + ".csv") + " > " + e.ToString());
					yield break;
				}
			}
		}
		else
		{
			Debug.Log("Http error '" + www.error + "' for " + absoluteConfigPath + "/updates/" + update + "/levels.csv");
			yield break;
		}

		// ensure the folder exists
		if(!Directory.Exists(levelsLookupFolder))
		{
			try
			{
				Directory.CreateDirectory(levelsLookupFolder);
			}
			catch(Exception e)
			{
				Debug.Log("Can't create directory '" + levelsLookupFolder + "' " + e.ToString());
				yield break;
			}
		}

		// just move files over
		foreach(String levelFile in Directory.GetFiles(levelsFolder))
		{
			var dst = Path.Combine(levelsLookupFolder, Path.GetFileName(levelFile));
	
			try
			{			
                if(File.Exists(dst))
                    File.Delete(dst);

				File.Move(levelFile, dst);
			}
			catch(Exception e)
			{
				Debug.Log("Can't move file " + e.ToString());
				yield break;
			}
		}

		latestUpdateVersion = update;
	}
	
	private static bool IsInsideFolder(string baseFolder, string path)
	{
		try
		{
			string basePath = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			return Path.GetFullPath(path).StartsWith(basePath, StringComparison.Ordinal);
		}
		catch(Exception)
		{
			return false;
		}
	}

	private static string BuildUpdateFolderPath(string updateVersion)
	{
		return Path.Combine(Path.Combine(Application.persistentDataPath, "updates"), updateVersion);
	}

	private static string BuildLevelsLookupFolderPath()
	{
		return Path.Combine(Path.Combine(Application.persistentDataPath, "data"), "levels");
	}

    private string levelsLookupFolder
    {
        get
        {
            return Path.Combine(dataLookupFolder, "levels");
        }
    }

    private string dataLookupFolder
    {
        get
        {
            return Path.Combine(Application.persistentDataPath, "data");
        }
    }

	public static string GetApplicationVersion()
	{
		var appver = Application.version;

		// remove build number
		if(appver.IndexOf('.') != appver.LastIndexOf('.'))
		{
			appver = appver.Substring(0, appver.LastIndexOf('.'));
		}

		return appver;
	}
}
