using UnityEngine;

/// <summary>
/// A game unit: a blueprint (id, prefab, RPG type) registered in GameUnitFactory, and its clones that live in the
/// scene with a body (the prefab's GameObject and its GameUnitConnector) and an RPGUnit holding stats and perks.
/// A unit is a message receiver of the MessageDispatcher and can be tagged for group messages.
/// </summary>
public class GameUnit : IMessageReceiver {

	public string gameUnitID;
	public string prefabName;
	public string rpgUnitName;

	public RPGUnit rpgUnit;
	public GameObject gameObject;
	public GameUnitConnector connector;

	//true when the unit's AI may be replaced by the one saved with the scene
	public bool overrideDefaultAi;
	public bool loadedFromSavedata;

	protected int id;

	public GameUnit(string _gameUnitID, string _prefabName, string _rpgUnitName) {
		gameUnitID = _gameUnitID;
		prefabName = _prefabName;
		rpgUnitName = _rpgUnitName;
	}

	//a clone of the blueprint with its RPG unit and no body
	public GameUnit cloneEmpty() {
		GameUnit gu = new GameUnit(gameUnitID, prefabName, rpgUnitName);
		gu.overrideDefaultAi = overrideDefaultAi;
		gu.rpgUnit = new RPGUnit();
		gu.rpgUnit.parentGameUnit = gu;
		gu.rpgUnit.init(rpgUnitName);
		return gu;
	}

	//a clone of the blueprint living in the given object, or in a pooled instance of the blueprint's prefab
	public GameUnit cloneAndFill(GameObject prefab) {
		GameUnit gu = cloneEmpty();
		gu.gameObject = prefab != null ? prefab : ResourceManager.loadAndInstantiateGameObject(prefabName);
		gu.connector = gu.gameObject.GetComponent<GameUnitConnector>();
		if (gu.connector == null) {
			//a pooled body loses its connector when freed: the new one gets the prefab's logic back
			gu.connector = gu.gameObject.AddComponent<GameUnitConnector>();
			GameObject body = prefab == null ? ResourceManager.loadGameObject(prefabName) : null;
			GameUnitConnector original = body != null ? body.GetComponent<GameUnitConnector>() : null;
			if (original != null) {
				gu.connector.aiFileName = original.aiFileName;
				gu.connector.restartAi = original.restartAi;
			}
		}
		gu.connector.gameUnit = gu;
		return gu;
	}

	public StatGroup this[string key] {
		get { return rpgUnit.computedStats[key]; }
	}

	public bool checkStat(string groupID, string ID) {
		return rpgUnit.checkStat(groupID, ID);
	}

	public bool checkStatGroup(string groupID) {
		return rpgUnit.checkStatGroup(groupID);
	}

	public void refillPooledStatToMax(string statName) {
		rpgUnit.refillPooledStatToMax(statName);
	}

	public void setLogic(string aiFileName, bool paused) {
		connector.loadAI(aiFileName, paused);
	}

	public void lateUpdate() {
		if (rpgUnit != null) rpgUnit.lateUpdate();
	}

	#region perks
	public Perk addPerk(string perkName, GameUnit perkOrigin = null) {
		return rpgUnit.addPerk(perkName, perkOrigin != null ? perkOrigin.rpgUnit : null);
	}

	public void removePerk(string perkType, bool ignoreUniquesMultiplicity = false) {
		rpgUnit.removePerk(perkType, ignoreUniquesMultiplicity);
	}

	public void addSharedPerk(Perk perk) {
		rpgUnit.addSharedPerk(perk);
	}

	public void removeSharedPerk(Perk perk) {
		rpgUnit.removeSharedPerk(perk);
	}

	public Perk getPerk(string perkType) {
		return rpgUnit.getPerk(perkType);
	}

	public bool hasPerk(string perkType) {
		return rpgUnit.hasPerk(perkType);
	}

	public Perk[] getAllPerks() {
		return rpgUnit.getAllPerks();
	}

	public Perk[] getAllPerksWithTag(string tag) {
		return rpgUnit.getAllPerksWithTag(tag);
	}
	#endregion

	#region messages and tags
	public void setID(int _id) {
		id = _id;
	}

	public int getID() {
		return id;
	}

	public void onMessageReceived(MDMessage message) {
		if (connector != null) connector.onMessageReceived(message);
	}

	public void tag(string tagName) {
		MessageDispatcher.tagReceiver(this, tagName);
	}

	public void untag(string tagName) {
		MessageDispatcher.untagReceiver(this, tagName);
	}

	public bool isTagged(string tagName) {
		return MessageDispatcher.isTagged(this, tagName);
	}
	#endregion
}
