using System.IO;
using System.Linq;
using GameHost;
using UnityEngine;
using Xunit;
using static Play;

// Playing a level: the generated Challenge level and the Arena, entered from the menus and played with the
// keys a player presses, on the level data of StreamingAssets (scenes, rooms, logics).
public class LevelTests
{
	/// <summary>
	/// Set by ToPlayMode and read by NoException at the end of each test; one static is enough
	/// because tests never run in parallel.
	/// </summary>
	static StringWriter log;

	// The boot, a profile in slot 1, PLAY, 1, then the mode's button.
	static void ToPlayMode(string mode)
	{
		// ToPlayMenu sends the standard error into this writer until NoException sets it back.
		log = ToPlayMenu("level");
		Run("click " + mode, 60);
	}

	// The keyboard player joins as Coso; the world map's ENTER plays the volcano's first level.
	static void ToChallenge()
	{
		ToPlayMode("CHALLENGE");
		Run("press Return", 5);
		// The first two Returns are the ones TestBoot.ToWorldMap presses to reach the world map;
		// this third one is the map's ENTER.
		Run("press Return", 300);
		Run("press Return", 300);
		Assert.Equal("Game", GameHost.Screen.StateName());
	}

	// A pawn of the level put down beside the player, on its right.
	static NPCController PawnBesideThePlayer()
	{
		// First throws if no pawn is left alive.
		NPCController pawn = Object.FindObjectsOfType<NPCController>().First(n => !n.isDead());
		// 0.8 on x only, so the pawn stands on the player's row.
		pawn.transform.position = Player().transform.position + new Vector3(0.8f, 0, 0);
		return pawn;
	}

	/// <summary>
	/// 1000 damage that cannot be dodged, well above the 100 life a player starts with, so one call
	/// kills.
	/// </summary>
	static void Kill(CharacterController who, CharacterController by, DamageDealerTypes how = DamageDealerTypes.Bullet)
	{
		DamageDealer.dealGenericDamage(who.damageReceiver, 1000, 0, string.Empty, "true", by, how, DamageDealer.HitFlags.CannotBeDodged, 0);
	}

	// The generator's scene draws a course of the tileset's rooms (start, four rooms, exit) with a door between each two;
	// the rooms' spawn points leave their pawns to the generator; the loading screen closes on the player at the start,
	// under the hud. The world map left frees its puppets and their equipment once each.
	[Fact]
	public void TheChallengeLevelIsGeneratedAndThePlayerStandsAtTheStart()
	{
		ToChallenge();
		// The course runs along x, so after this ordering rooms[0] is the start and rooms[5] the
		// exit.
		RoomBehaviour[] rooms = Object.FindObjectsOfType<RoomBehaviour>().OrderBy(r => r.transform.position.x).ToArray();
		Assert.Equal(6, rooms.Length);
		Assert.Equal(RoomType.spawn, rooms[0].metadata.type);
		Assert.Equal(RoomType.exit, rooms[5].metadata.type);
		// Six rooms in a row have five gaps, one door each.
		Assert.Equal(5, Object.FindObjectsOfType<DoorBehaviour>().Length);
		Assert.Empty(Object.FindObjectsOfType<RoomSingleSpawnPointBehaviour>());
		Assert.True(Object.FindObjectsOfType<NPCController>().Length >= 4);
		Assert.Null(LoadingGui.Self);

		// The start is where the first player spawn's registered unit stands.
		GameUnitConnector start = SceneManager.Self.getRegisteredGameUnit(GamePlayManager.Self.playerSpawns[0], "placeholder");
		Assert.Equal(start.transform.position, Player().transform.position);
		Assert.Equal(new[] { Text("HUD_LIFE"), "100/100", Text("HUD_MANA"), "100/100" }, Labels().Take(4));
		Assert.Contains(Text("HUD_LIVES"), Labels());
		Assert.DoesNotContain("Items/Equipment not present in pooler", log.ToString());
		NoException(log);
	}

	// D walks the player right until the closed door stops it; standing on the room's plate opens the door, and D
	// takes the player into the next room.
	[Fact]
	public void WasdMovesThePlayerWhomAClosedDoorStopsTillThePlateOpensIt()
	{
		ToChallenge();
		PlayerController player = Player();
		DoorBehaviour door = Object.FindObjectsOfType<DoorBehaviour>().OrderBy(d => d.transform.position.x).First();
		Run("hold D", 300);
		Run("release D");
		// Above 4 shows that D moved the player; below the door less 0.5 shows that the closed
		// door stopped it.
		Assert.InRange(player.transform.position.x, 4f, door.transform.position.x - 0.5f);
		Assert.False(door.getIsOpen());

		// A then S take the player onto the plate; the 90 frames after releasing S give the door
		// time to open.
		Run("hold A", 60);
		Run("release A");
		Run("hold S", 30);
		Run("release S", 90);
		Assert.True(door.getIsOpen());
		Run("hold W", 30);
		Run("release W");
		Run("hold D", 200);
		Run("release D");
		Assert.True(player.transform.position.x > door.transform.position.x + 0.5f);
		// Two decimal places: the walk keeps the player on the floor row.
		Assert.Equal(0, player.transform.position.y, 2);
		NoException(log);
	}

	// A pawn near the player notices it and bites: the life on the hud drops and the damage flies over the player.
	// The sword (Mouse0, aimed at the pawn) kills it; it drops coins, and the player who walks over one has it on the
	// hud and in the profile.
	[Fact]
	public void APawnBitesThePlayerWhoStrikesItDeadAndTakesItsCoins()
	{
		ToChallenge();
		NPCController pawn = PawnBesideThePlayer();
		// Polls at most 60 times 5 frames, stopping at the first bite.
		for (int i = 0; i < 60 && Player().healthPoints == 100; i++)
			Run("frames 5");
		Run("frames 10");
		// One bite from 100 to 90; the "10" below is that damage flying over the player.
		Assert.Equal(90, Player().healthPoints);
		Assert.Contains("90/100", Labels());
		Assert.Contains("10", Labels());

		// Aims to the right, where the pawn was put.
		Run("mouse 1000 360");
		// At most 20 swings of 20 frames each.
		for (int i = 0; i < 20 && !pawn.isDead(); i++)
			Run("press Mouse0", 20);
		Assert.True(pawn.isDead());
		Run("frames 120");
		MoneyBehaviour coin = Object.FindObjectsOfType<MoneyBehaviour>().First(m => m.currencyType == CurrencyType.Money);
		int value = coin.currencyValue;
		// The coin is gone once it is destroyed (Unity's null) or made inactive; at most 10 tries.
		for (int i = 0; i < 10 && coin != null && coin.gameObject.activeInHierarchy; i++)
		{
			// in from outside: a coin touched while it could not be taken yet is taken as the player comes in again
			Player().transform.position = new Vector3(coin.transform.position.x - 2, 0, coin.transform.position.z);
			Run("frames 2");
			Player().transform.position = new Vector3(coin.transform.position.x, 0, coin.transform.position.z);
			Run("frames 5");
		}
		// At least this coin's value, since other coins can be taken along the way.
		Assert.True(PlayerController.globalSalami >= value);
		Assert.Equal(PlayerController.globalSalami, TorletraProfileSavegame.getProfileSalami());
		// The count is the label right after HUD_COINS.
		Assert.Equal(PlayerController.globalSalami.ToString(), Labels()[Labels().ToList().IndexOf(Text("HUD_COINS")) + 1]);
		NoException(log);
	}

	// F picks up a stunned pawn, Mouse1 throws it away; picked again, G puts it down, and F held eats it. Space
	// spends mana on the super, Q and E turn the belt.
	[Fact]
	public void TheKeysPickThrowDropAndEatAStunnedPawnAndUseTheSuper()
	{
		ToChallenge();
		PlayerController player = Player();
		NPCController pawn = PawnBesideThePlayer();
		// Closer than the helper's 0.8, for the pick.
		pawn.transform.position = player.transform.position + new Vector3(0.5f, 0, 0);
		// Only a stunned pawn can be picked.
		pawn.stun(100);
		Run("press F", 30);
		Assert.Equal(pawn.transform, player.getPickedObject());
		Run("mouse 1000 360");
		Run("press Mouse1", 60);
		Assert.Null(player.getPickedObject());
		Assert.True(pawn.transform.position.x > player.transform.position.x + 1);

		NPCController thrown = pawn;
		// Another living pawn, since the thrown one has landed out of reach.
		pawn = Object.FindObjectsOfType<NPCController>().First(n => !n.isDead() && n != thrown);
		pawn.transform.position = player.transform.position + new Vector3(0.5f, 0, 0);
		pawn.stun(100);
		Run("press F", 30);
		Run("press G", 30);
		Assert.Null(player.getPickedObject());
		// G left the pawn where it was dropped; it is set beside the player again before the
		// second pick.
		pawn.transform.position = player.transform.position + new Vector3(0.5f, 0, 0);
		Run("press F", 30);
		// The message prints the pawn's state if the pick fails.
		Assert.True(pawn.transform == player.getPickedObject(), "stunned " + pawn.isStunned() + " picked " + pawn.canBePicked() + " at " + pawn.transform.position + " player " + player.transform.position);
		Run("hold F", 80);
		Run("release F", 30);
		Assert.Null(player.getPickedObject());
		// An eaten pawn may be destroyed, which Unity's equality reports as null.
		Assert.True(pawn == null || pawn.isDead());

		Run("press Space", 60);
		// The super takes about half of the 100 mana.
		Assert.InRange(player.manaPoints, 50, 55);
		Assert.Contains(player.manaPoints + "/100", Labels());
		Run("press Q", 30);
		Run("press E", 30);
		NoException(log);
	}

	// A dead player comes back beside where the leader was, for a life; with no life left the level ends on the
	// game-over screen, whose WORLD MAP goes back to the map.
	[Fact]
	public void ADeadPlayerRespawnsForALifeAndWithNoneLeftTheChallengeIsOver()
	{
		ToChallenge();
		PlayerController player = Player();
		Vector3 place = player.transform.position;
		// No killer and the Logic type: a death not scored to anyone.
		Kill(player, null, DamageDealerTypes.Logic);
		Run("frames 90");
		Assert.False(player.isDead());
		// One life spent.
		Assert.Equal(4, Gameplay.lives);
		Assert.True(Vector3.Distance(place, player.transform.position) < 0.5f);
		Assert.Contains(Text("HUD_LIVES"), Labels());

		// No life left, so the next death is the last; the 150 frames let the respawn settle
		// first.
		Gameplay.lives = 0;
		Run("frames 150");
		Kill(player, null, DamageDealerTypes.Logic);
		Run("frames 150");
		Assert.Contains(Text("CHALLENGE_GAMEOVER"), Labels());
		Assert.Contains(Text("CHALLENGE_RETRY"), Labels());
		Run("click " + Text("CHALLENGE_WORLDMAP"), 300);
		Assert.Equal("WorldMap", GameHost.Screen.StateName());
		NoException(log);
	}

	// Walking into the exit ends the level (its logic's LEBChallengeComplete): the volcano's second level is generated,
	// and its exit leads back to the world map with the volcano done.
	[Fact]
	public void TheExitLeadsToTheNextLevelAndAfterTheLastToTheWorldMap()
	{
		ToChallenge();
		Player().transform.position = Object.FindObjectOfType<TriggerBehaviour>().transform.position;
		Run("frames 500");
		Assert.Equal("Game", GameHost.Screen.StateName());
		// Zero-based: 1 is the volcano's second level.
		Assert.Equal(1, BelsalorGameplay.Self.activeLevel.levelNumber);
		// The second level's course is longer: eight rooms.
		Assert.Equal(8, Object.FindObjectsOfType<RoomBehaviour>().Length);

		Player().transform.position = Object.FindObjectOfType<TriggerBehaviour>().transform.position;
		Run("frames 400");
		Assert.Equal("WorldMap", GameHost.Screen.StateName());
		Assert.True(TorletraProfileSavegame.getLevelUnlocked("CH_VOLCANO"));
		NoException(log);
	}

	// A kill gives the pawn's experience, shown on the hud; past the level's points the team levels up, on the hud and
	// in the profile saved.
	[Fact]
	public void KillsGiveExperienceAndALevelUpShownAndKeptInTheProfile()
	{
		ToChallenge();
		Kill(PawnBesideThePlayer(), Player());
		Run("frames 30");
		// One kill: 10 of the 150 points that level 1 needs.
		Assert.Contains("10/150", Labels());

		// 10 + 140 = 150 reaches level 2; the next kill's 10 leaves 10 of level 2's 200.
		TorletraProfileSavegame.addExperiencePoints(140);
		Kill(PawnBesideThePlayer(), Player());
		Run("frames 30");
		Assert.Equal("2", Labels()[Labels().ToList().IndexOf(Text("HUD_LEVEL")) + 1]);
		Assert.Contains("10/200", Labels());
		TorletraProfileSavegame.saveAll();
		// Read back from the saved file of slot 1.
		Assert.Equal(2, TorletraProfileSavegame.deserialize("1").experienceLevel);
		NoException(log);
	}

	// Two players (the keyboard and a gamepad) in the Arena: the two minutes run on the hud, a player killed by the
	// other scores the killer a point, and when the time is up the winner's screen shows.
	[Fact]
	public void InTheArenaTheTimerRunsAKillScoresAndTheEndShowsTheWinner()
	{
		ToPlayMode("ARENA");
		Run("press Return", 60);
		Run("press Return", 5);
		Run("press Return", 5);
		Run("joystick");
		// After "joystick" plugs in a pad, joystickCount is that pad's number (Reset makes the
		// first one Joystick1).
		Run("press Joystick" + Rewired.ReInput.controllers.joystickCount + "Button0", 5);
		Run("press Joystick" + Rewired.ReInput.controllers.joystickCount + "Button0", 400);
		Assert.Equal("Game", GameHost.Screen.StateName());
		// The timer starts at two minutes, so it reads 1:5x during its first ten seconds.
		Assert.Contains("1:5", string.Join(" ", Labels()));

		// Player 0 kills player 1, so the point goes to player 0.
		Kill(Player(1), Player(0));
		Run("frames 60");
		Assert.Equal(1, ArenaGameplay.Self.getPlayerScore(0));
		Assert.Contains("1", Labels());

		// Well past the two minutes.
		Run("frames 7200");
		Assert.Contains(Text("ARENA_REMATCH"), Labels());
		// The winner's screen names the winning character.
		Assert.Contains(Labels(), l => l.StartsWith("Coso"));
		NoException(log);
	}
}
