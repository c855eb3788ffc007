/*
 * Gives an item object its behaviour from the "Fixed" stats reached through its GameUnitConnector.
 * On Start it spawns a sparkle effect chosen by rarity and keeps that effect unrotated every
 * frame. getAction builds a character action by reflection from the stored action name, and
 * attachPerks and detachPerks add or remove the comma-separated perk list on player characters
 * only. onLoadedWholeGameUnit swaps the loaded RPG unit for a fresh one from the factory and
 * rebuilds its affixes from values read off the old unit.
 */
using UnityEngine;

public class EquipmentBehaviour : MonoBehaviour
{
    GameUnitConnector _connector;
    GameObject lightRay;
    public CharacterPresetManager.Preset preset;

    void Start()
    {
        // The prefab name ends with LootSystem's rarity colour name; the effect is then parented
        // to the item, offset 0.075 on local z and set to unit local scale.
        lightRay = SceneManager.Self.AddGamePrefab("StaticObjects/Effects/Item_sparkling_"+LootSystem.getRarityColorName(connector), transform.position, Quaternion.identity).gameObject;
        lightRay.transform.parent = transform;
        lightRay.transform.localPosition = new Vector3(0f, 0f, 0.075f);
        lightRay.transform.localScale = Vector3.one;
    }

    void Update()
    {
        // Resetting world rotation each frame keeps the effect upright however the item turns.
        lightRay.transform.rotation = Quaternion.identity;
    }

    GameUnitConnector connector
    {
        get
        {
            // Caches GetComponent on first use; if the component is absent it logs "NULL" and
            // still returns null.
            if (_connector == null)
                _connector = GetComponent<GameUnitConnector>();
            if (_connector == null)
                Debug.LogError("NULL");
            return _connector;
        }
    }

    string itemActionType
    {
        get
        {
            // The action name gets a fixed prefix, so "Slash" becomes the type name
            // "CharacterActionSlash".
            return "CharacterAction" + connector["Fixed"]["action"].asString;
        }
    }

    string[] perks
    {
        get
        {
            // For example "a,,b" gives ["a","b"]; a null or empty value gives an empty array.
            string psPerks = connector["Fixed"]["perks"].asString;
            if (string.IsNullOrEmpty(psPerks))
            {
                return new string[0];
            }
            else
            {
                string[] perks = psPerks.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);

                return perks;
            }
        }
    }

    public string itemSet
    {
        get
        {
            return connector["Fixed"]["itemSet"].asString;
        }
    }

    public CharacterController.Action getAction()
    {
        if (string.IsNullOrEmpty(itemActionType)) return null;

        // With a bare type name, Type.GetType searches only the calling assembly and mscorlib, and
        // returns null when nothing matches.
        System.Type actionType = System.Type.GetType(itemActionType);
        if (actionType == null)
        {
            return null;
        }
        else
        {
            // Any failure while constructing or casting, such as no public parameterless
            // constructor or a type that is not an Action, yields null instead of an exception.
            try
            {
                CharacterController.Action action = (CharacterController.Action)System.Activator.CreateInstance(actionType);
                action.itemConnector = connector;
                return action;
            }
            catch
            {
                return null;
            }
        }
    }

    public void attachPerks(CharacterController character)
    {
        // Perks are re-read from the stats on each call, and detachPerks applies the same Player
        // filter, so adding and removing stay symmetric.
        if (character.characterType == CharacterController.CharacterType.Player)
        {
            foreach (string perk in perks)
            {
                character.connector.gameUnit.addPerk(perk);
            }
        }
    }

    public void detachPerks(CharacterController character)
    {
        if (character.characterType == CharacterController.CharacterType.Player)
        {
            foreach (string perk in perks) character.connector.gameUnit.removePerk(perk);
        }
    }

    public void onLoadedWholeGameUnit()
    {
        GameUnitConnector connector = GetComponent<GameUnitConnector>();
        RPGUnit loadedUnit = connector.gameUnit.rpgUnit;
        string ID = loadedUnit.objectStats["Generics"]["ID"].asString;
        string fileName = connector.gameUnit.rpgUnitName;
        int tier = loadedUnit.objectStats["Fixed"]["Tier"].asInt;
        string prefix = loadedUnit.objectStats["Info"]["Prefix"].asString;
        string suffix = loadedUnit.objectStats["Info"]["Suffix"].asString;
        string trait = loadedUnit.objectStats["Info"]["Trait"].asString;
        int magicLevel = loadedUnit.objectStats["Fixed"]["magicLevel"].asInt;
        connector.gameUnit.rpgUnit = GameUnitFactory.getRPGUnit(fileName);
        //load affixes
        connector.gameUnit.rpgUnit.objectStats["Generics"]["ID"].asString = ID;
        LootSystem.rebuildAffixesOnLoadedRpgUnit(connector.gameUnit.rpgUnit, tier, magicLevel, prefix, suffix, trait);
    }
}
