/// <summary>
/// Gives players a happy perk that adds 5 per other player to combat, tactical and magic power, and
/// turns negative while this player is dead. Update rebuilds the perk whenever the player count or
/// this player's dead state changes. In arena games only this player gets it, and on destroy the
/// perk is removed from every playing player.
/// </summary>
public class ContagiousHappinessScript : PerkScript {

	private int numberOfPlayers;
	private bool deadChar;
	private float buffBaseValue = 5f;

	void Update () {
		if (BelsalorGameplay.Self != null) {
			// The fields start at 0 and false, so the first frame with any players triggers a
			// rebuild.
			if (numberOfPlayers != BelsalorGameplay.Self.getPlayersNumber()) { updateHappinessBuff(); }
			if (deadChar != playerController.isDead()) { updateHappinessBuff(); }
		}
	}
	
	void OnDestroy () {
		if (GamePlayManager.Self != null) {
			foreach (GamePlayManager.PlayerEntity player in GamePlayManager.Self.playingPlayers) {
				if (player.playerController == null) { continue; }
				player.playerController.removePerk("happy", playerController, false);
			}
		}
	}

	void updateHappinessBuff () {
		numberOfPlayers = BelsalorGameplay.Self.getPlayersNumber();
		deadChar = playerController.isDead();
		foreach (GamePlayManager.PlayerEntity player in GamePlayManager.Self.playingPlayers) {
			if (player.playerController == null) { continue; }
			// In arena games, every player other than the holder is skipped.
			if (ArenaGameplay.Self != null && player.playerController != playerController) { continue; }
			Perk perk = player.playerController.applyPerk("happy", playerController, false);
			float multiplier = 1f;
			if (deadChar) { multiplier = -1f; }
			// With four players and the holder alive, each stat gets 5*(4-1)*1 = 15; if the holder
			// is dead it gets -15. A single player gets 0.
			perk.hijackStatFloatValue(StatType.add, "StatsTier1.combatPower", buffBaseValue * (numberOfPlayers - 1) * multiplier, false);
			perk.hijackStatFloatValue(StatType.add, "StatsTier1.tacticalPower", buffBaseValue * (numberOfPlayers - 1) * multiplier, false);
			perk.hijackStatFloatValue(StatType.add, "StatsTier1.magicPower", buffBaseValue * (numberOfPlayers - 1) * multiplier, false);
		}
	}

}
