/*
 * Keeps the player's boost levels and equipment slots in a single MonoBehaviour instance that
 * survives scene loads and persists to PlayerPrefs. Awake claims the static instance, restores the
 * saved inventory or creates a default one, and adds entries for any boost types missing from the
 * saved data. Each change (level up, equip, unequip, first trigger) saves the whole inventory
 * right away, and the first three then fire the matching UnityEvent. Storage is BinaryFormatter
 * output of the private Inventory class, base64-encoded under the key "inventory".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

using UnityEngine;
using UnityEngine.Events;
using Soomla.Store;

public class InventoryScript : MonoBehaviour {

    [HideInInspector]
    public BoostEquippedEvent boostEquippedEvent;
    [HideInInspector]
    public BoostUnequippedEvent boostUnequippedEvent;
    [HideInInspector]
    public BoostLevelUpEvent boostLevelUpEvent;

    public Sprite[] smallIcons;
    public Sprite lockedBoostIcon;

    public Sprite[] bigIcons;
    public GameObject[] animations;
    /// <summary>
    /// Set by the first Awake; later copies remove themselves, so all static access goes through
    /// this one object.
    /// </summary>
    private static InventoryScript _instance;
    /// <summary>
    /// Serialized as a whole by BinaryFormatter, so changing its fields changes the stored binary
    /// layout and older data may no longer deserialize into it.
    /// </summary>
    [Serializable]
    private class Inventory
    {
        [SerializeField]
        public Dictionary<Boost.Type, Boost> boosts;
        /// <summary>
        /// Each entry is one slot's content; null means the slot is empty. The default inventory
        /// has three slots.
        /// </summary>
        [SerializeField]
        public List<Boost.Type?> equipementSlots;
    }
    private Inventory inventory;

    /// <summary>
    /// Cached enum-ordered view of inventory.boosts, built on first read of the boosts property and
    /// reset to null by LevelBoostUp.
    /// </summary>
    private System.Collections.Generic.List<Boost> _boosts;

    public static InventoryScript instance
    {
        get
        {
            return _instance;
        }
        private set
        {
            _instance = value;
        }
    }
    void Awake()
    {
        // A second instance removes only this component, not its GameObject.
        if (_instance != null)
            Destroy(this);
        else
        {
            _instance = this;
            DontDestroyOnLoad(_instance.gameObject);
            // inventory stays null when no key or an empty string is stored, which selects the
            // default path below.
            RestoreInventory();
            if (null == inventory)
            {
                inventory = CreateDefaultInventory();
                SaveInventory();
            }
            else
            {
                // Saved data may lack entries for some Boost.Type values; FixInventory fills them
                // in.
                FixInventory();
            }
        }
    }

    void SaveInventory()
    {
        Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
        MemoryStream memStream = new MemoryStream();
        BinaryFormatter binForm = new BinaryFormatter();
        binForm.Serialize(memStream, inventory);
        memStream.Flush();
        string inventoryString = System.Convert.ToBase64String(memStream.ToArray());
        // The whole inventory is rewritten on every save; PlayerPrefs.Save is not called here.
        PlayerPrefs.SetString("inventory", inventoryString);
        memStream.Close();
    }

    void RestoreInventory( )
    {
        Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
        if (PlayerPrefs.HasKey("inventory"))
        {
            string inventoryString = PlayerPrefs.GetString("inventory");
            // An empty stored string is treated like no save, leaving inventory null.
            if (null != inventoryString && inventoryString != String.Empty)
            {
                BinaryFormatter binForm = new BinaryFormatter();
                MemoryStream memStream = new MemoryStream(System.Convert.FromBase64String(inventoryString));
                inventory = (Inventory)binForm.Deserialize(memStream);
                memStream.Close();
            }
        }
    }

    private Inventory CreateDefaultInventory()
    {
        Inventory inventory = new Inventory
        {
            boosts = new Dictionary<Boost.Type, Boost>(),
            equipementSlots = new List<Boost.Type?>
            {
                null,
                null,
                null
            }
        };

        // Every Boost.Type starts at level 0, so GetBoost finds every key in a fresh inventory.
        foreach (Boost.Type bt in Enum.GetValues(typeof(Boost.Type)))
        {
            inventory.boosts[bt] = new Boost(bt, 0);
        }

        return inventory;
    }

    /// <summary>
    /// Only adds missing types; existing levels and slot contents stay as saved, and it saves only
    /// when something was added.
    /// </summary>
    private void FixInventory()
	{
		bool changesMade = false;
        
        foreach (Boost.Type bt in Enum.GetValues(typeof(Boost.Type)))
        {
			if (!inventory.boosts.ContainsKey(bt))
			{
				inventory.boosts[bt] = new Boost(bt, 0);
				changesMade = true;
			}
        }

		if (changesMade)
			SaveInventory();
	}

    public List<Boost> boosts
    {
        get
        {
            // Built in enum order rather than dictionary order, including only types present in
            // the dictionary.
            if (_boosts == null)
            {
                _boosts = new List<Boost>(inventory.boosts.Count);
                foreach (Boost.Type bt in Enum.GetValues(typeof(Boost.Type)))
                {
                    if (inventory.boosts.ContainsKey(bt))
                        _boosts.Add(inventory.boosts[bt]);
                }
            }
            return _boosts;
        }
    }

    public bool IsBoostEquipped(Boost.Type bt)
    {
        return null != GetEquipementSlot(bt);
    }
    /// <summary>
    /// Returns the lowest slot index holding bt, or null when no slot does.
    /// </summary>
    public int? GetEquipementSlot(Boost.Type bt)
    {
        for (int i = 0; i < inventory.equipementSlots.Count; ++i)
        {
            if (null != inventory.equipementSlots[i])
                if (inventory.equipementSlots[i].Value == bt)
                {
                    return i;
                }
        }

        return null;
    }

    /// <summary>
    /// slot must be within the slot count or the list indexer throws; an empty slot returns null.
    /// </summary>
    public Boost GetEquippedBoost(int slot)
    {
        Boost.Type? b = inventory.equipementSlots[slot];

        if (null == b)
            return null;
        return inventory.boosts[inventory.equipementSlots[slot].Value];
    }

    /// <summary>
    /// Only the first call for an equipped, untriggered boost sets triggered and saves; later calls
    /// just return WillTrigger again. An unequipped boost returns false without calling
    /// WillTrigger.
    /// </summary>
    public bool BoostEquippedAndWillTrigger(Boost.Type bt)
    {
        Boost b = GetBoost(bt);
        if (IsBoostEquipped(b.type))
        {
            if (!b.triggered)
            {
                bool res = b.WillTrigger();

                b.triggered = true;
                SaveInventory();

                return res;
            }
            else
                return b.WillTrigger();
        }
        else
            return false;
    }

    public Boost GetBoost(Boost.Type bt)
    {
        return inventory.boosts[bt];
    }

    public int GetNumberOfEquipementSlots()
    {
        return inventory.equipementSlots.Count;
    }

    /// <summary>
    /// Throws BoostLevelOutOfBoundsException at max level before changing anything; otherwise the
    /// new level is saved before analytics and the event run.
    /// </summary>
    public void LevelBoostUp(Boost.Type bt) {

        Boost b = inventory.boosts[bt];

        if (b.MaxLevelReached())
            throw new Boost.BoostLevelOutOfBoundsException();

        b.level++;
        // Clears the cached list so the next read of boosts rebuilds it.
        _boosts = null;
        SaveInventory();
		
		// Fire is the fallback, so any type other than Coal, Ice or Shaman is reported as
		// BOOST_UP_FIRE.
		string action = "BOOST_UP_FIRE";
        if (bt == Boost.Type.Coal) {
            action = "BOOST_UP_COAL";
        }
        else if (bt == Boost.Type.Ice) {
            action = "BOOST_UP_ICE";
        }
        else if (bt == Boost.Type.Shaman) {
            action = "BOOST_UP_SHAMAN";
        }
		
		// The price is looked up for the level just reached and sent as a negative amount;
		// Convert.ToInt32 throws if the price text is not an integer.
		string price = (StoreInfo.GetItemByItemId(Shop.GetBoostLevelUpId(b.level)) as PurchasableVirtualItem).PurchaseType.GetPrice();
		RAnalytics.SendCommonAction(GameSettings.settings.lastOpenedLevel, action,
			b.level.ToString(), -System.Convert.ToInt32(price), string.Empty);
        boostLevelUpEvent.Invoke(b.type, b.level);
    }

    /// <summary>
    /// Overwrites whatever the slot held without firing an unequip event for the replaced boost.
    /// </summary>
    public void EquipBoost(Boost.Type bt, int slot) {
        inventory.equipementSlots[slot] = bt;
        SaveInventory();
        boostEquippedEvent.Invoke(bt, slot);
    }

    public void UnequipBoost(Boost.Type bt, int slot) {
        inventory.equipementSlots[slot] = null;
        SaveInventory();
        boostUnequippedEvent.Invoke(bt, slot);
    }

    [Serializable]
    public class BoostEquippedEvent : UnityEvent<Boost.Type, int> {}
    [Serializable]
    public class BoostUnequippedEvent : UnityEvent<Boost.Type, int> {}
    [Serializable]
    public class BoostLevelUpEvent : UnityEvent<Boost.Type, int> {}

    /// <summary>
    /// Maps a level id string to the boost it unlocks (4, 8, 14, 20); any other id returns null.
    /// Reads through instance, so Awake must have run.
    /// </summary>
    public static Boost BoostUnlockedAtLevel(string levelId) {
        if ("4" == levelId) {
            return instance.GetBoost(Boost.Type.Fire);
        } else if ("8" == levelId) {
            return instance.GetBoost(Boost.Type.Ice);
        } else if ("14" == levelId) {
            return instance.GetBoost(Boost.Type.Coal);
        } else if ("20" == levelId) {
            return instance.GetBoost(Boost.Type.Shaman);
        }
        return null;
    }
    private static Boost BoostUnlockedAtEarlyLevel(string levelId) {
        if ("2" == levelId) {
            return instance.GetBoost(Boost.Type.Fire);
        } else if ("3" == levelId) {
            return instance.GetBoost(Boost.Type.Shaman);
        } else if ("4" == levelId) {
            return instance.GetBoost(Boost.Type.Coal);
        } else if ("5" == levelId) {
            return instance.GetBoost(Boost.Type.Ice);
        }
        return null;
    }
}
