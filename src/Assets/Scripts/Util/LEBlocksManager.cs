/*
 * Keeps a static catalog of logic block class names grouped by category, filled once by the static
 * constructor, and creates block instances from those names. Groups keep the order in which they
 * were first registered, and blocks keep their registration order within each group. Lookups and
 * instantiation work on plain class-name strings, so every entry must match a class name exactly.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Has only static members and is used through the class name.
/// </summary>
public class LEBlocksManager {
	
	/// <summary>
	/// Maps each group name to its block class names, in registration order.
	/// </summary>
	private static Dictionary<string, List<string>> blocks 		= new Dictionary<string, List<string>>();
	/// <summary>
	/// Group names in first-registration order, kept separately because Dictionary enumeration
	/// order is not guaranteed.
	/// </summary>
	private static List<string> blockKeys = new List<string>();
	
	
	/// <summary>
	/// Runs once before the first use of any static member, so the catalog is complete before any
	/// caller reads it.
	/// </summary>
	static LEBlocksManager() {
		// Logic
		addBlock("Logic", "LEBPropagate");
		addBlock("Logic", "LEBDisable");
		addBlock("Logic", "LEBPropagateBool");
		addBlock("Logic", "LEBPropagateGameUnit");
		
		addBlock("Logic", "LEBAnd");
		addBlock("Logic", "LEBIf");	
		
		addBlock("Logic", "LEBVariableDemux");	
				
		addBlock("Logic", "LEBDemux");
		addBlock("Logic", "LEBDemuxSignal");

		addBlock("Logic", "LEBSetSavegameData");
		addBlock("Logic", "LEBSetGlobalVar");
		addBlock("Logic", "LEBSetLocalVar");

		addBlock("Logic", "LEBSendValue");
		// Spelled as the declared class LEBReciveValue, because Type.GetType matches names
		// exactly.
		addBlock("Logic", "LEBReciveValue");
		
		addBlock("Logic", "LEBEvilSound");
		addBlock("Logic", "LEBEvilMusic");
	
		// Flow
		addBlock("Flow", "LEBSequencer");
		addBlock("Flow", "LEBRandomSequencer");
		addBlock("Flow", "LEBProgression");
		addBlock("Flow", "LEBSequencerExt");
		addBlock("Flow", "LEBRandom");
		
		// Timers
		addBlock("Timers", "LEBTimer");
		addBlock("Timers", "LEBDelay");
		addBlock("Timers", "LEBRandomDelay");
		
		// Flow already exists from the sequencer entries, so these join the Flow list and Flow
		// keeps its place ahead of Timers in the group order.
		addBlock("Flow", "LEBCooldown");
		addBlock("Flow", "LEBNTimes");
		addBlock("Flow", "LEBEnableDisable");

		// Message
		addBlock("Messages", "LEBReceiveMessage");
		addBlock("Messages", "LEBSendMessage");
		addBlock("Messages", "LEBMessageSwitch");		

		// Debug
		addBlock("Debug", "LEBLog");
		addBlock("Debug", "LEBResetGraph");
		
		// GameUnit
		addBlock("GameUnit", "LEBTag");
		addBlock("GameUnit", "LEBUntag");
	
		// SoundEffects
		addBlock("Effects", "LEBPlaySound");
		
		// GameObjectHandling
		addBlock("GameObjectHandling", "LEBCallFunction");
		addBlock("GameObjectHandling", "LEBAddComponent");
		addBlock("GameObjectHandling", "LEBPlayAnimation");
		addBlock("GameObjectHandling", "LEBRemoveComponent");
		addBlock("GameObjectHandling", "LEBSpawnGameUnit");
		addBlock("GameObjectHandling", "LEBSpawnPrefab");
		addBlock("GameObjectHandling", "LEBFollowPath");
		addBlock("GameObjectHandling", "LEBMoveToPlaceholder");
		addBlock("GameObjectHandling", "LEBCallMethod");
		addBlock("GameObjectHandling", "LEBTranslatePosition");
		
		// Camera
		addBlock("Camera", "LEBNewCamera");
		addBlock("Camera", "LEBDestroyCamera");
		addBlock("Camera", "LEBCameraFollowPath");
		addBlock("Camera", "LEBShakeCamera");
		addBlock("Camera", "LEBSetMainCamera");
		addBlock("Camera", "LEBFadeInOutCamera");
		addBlock("Camera", "LEBCinemaMode");
		addBlock("Camera", "LEBPlayVideo");
		addBlock("Camera", "LEBSetVideoSub");
		addBlock("Camera", "LEBToggleBlackCurtain");
		addBlock("Camera", "LEBManageCameraTargets");
		
		// GameObjectDialog
		addBlock("Dialog", "LEBGameDialog");
		addBlock("Dialog", "LEBOpenGameDialog");
		addBlock("Dialog", "LEBCloseGameDialog");
		
		addBlock("Dialog", "LEBGameDialogAnswer");
		addBlock("Dialog", "LEBGameDialogSay");
		addBlock("Dialog", "LEBGameDialogChoice");
		
		addBlock("Dialog", "LEBOpenBaloon");
		
		addBlock("Dialog", "LEBToggleDialogPause");
		addBlock("Dialog", "LEBTalkBaloon");	
		// Must match the declared class name LEBPropagateLastOwerGameUnit exactly, spelling
		// included, for instantiateBlock to find the type.
		addBlock("Dialog", "LEBPropagateLastOwerGameUnit");
		
		addBlock("Dialog", "LEBOpenPlayerInterface");
				
		// PlayerGui
		addBlock("PlayerGui", "LEBCreateGui");
		addBlock("PlayerGui", "LEBCloseGui");
		addBlock("PlayerGui", "LEBGuiElement");
		addBlock("PlayerGui", "LEBShowPlayerGui");
		
		// Player
		addBlock("Player", "LEBSetPlayerGuiLabel");
		addBlock("Player", "LEBSetPlayerHintImage");
		addBlock("Player", "LEBMovePlayerTo");
		addBlock("Player", "LEBPlayerFall");
		addBlock("Player", "LEBAttachToInteractionPoint");
		addBlock("Player", "LEBUseInteractionPoint");
		addBlock("Player", "LEBDetachFromInteractionPoint");
		addBlock("Player", "LEBLockPlayer");
		addBlock("Player", "LEBPlayerAnimator");
		addBlock("Player", "LEBSearchInInventory");
		
		// GameGui
		addBlock("GameGui", "LEBShowStars");
		addBlock("GameGui", "LEBHideStars");
		addBlock("GameGui", "LEBResetStars");
		addBlock("GameGui", "LEBAddStarsToScore");
		addBlock("GameGui", "LEBSetStar");
		addBlock("GameGui", "LEBSelectStar");
		addBlock("GameGui", "LEBDecrementStar");
		
		addBlock("GameGui", "LEBShowTimeBar");
		addBlock("GameGui", "LEBHideTimeBar");

		addBlock("GameGui", "LEBSetAiFace");
		addBlock("GameGui", "LEBSetFlasher");
		
		// EvilGui
		addBlock("EvilGui", "LEBSimpleMenu");
		addBlock("EvilGui", "LEBSimpleMenuItem");
		addBlock("EvilGui", "LEBDrawSimpleMenu");
		addBlock("EvilGui", "LEBClearSimpleMenu");
		addBlock("EvilGui", "LEBSetGuiLabel");
		addBlock("EvilGui", "LEBSetGuiImage");
		addBlock("EvilGui", "LEBFadeGuiPanel");
		addBlock("EvilGui", "LEBKeyPressed");
		
		
		// Game
		addBlock("Game", "LEBBecameSpawnPoint");
		addBlock("Game", "LEBRoomIsClear");
		addBlock("Game", "LEBChallengeComplete");
		addBlock("Game", "LEBRoomCompleted");
		addBlock("Game", "LEBGetGameplayMode");
		addBlock("Game", "LEBGetDifficultyLevel");
		
		addBlock("Game", "LEBGetPlayersNumber");
		
		addBlock("Game", "LEBGenericDamage");
		
		addBlock("Game", "LEBRemovePerk");
		
		addBlock("Game", "LEBGenericFlyingGui");
		addBlock("Game", "LEBGotoWorldMap");
		
		addBlock("Game", "LEBGotoCurrentLevelDepth");
		
		addBlock("Game", "LEBRespecBeliefTrees");
		addBlock("Game", "LEBPayCurrency");
		
		addBlock("Game", "LEBRemoveIfPlayerExists");
		
		// Story
		addBlock("Story", "LEBOpenNameReaders");
		addBlock("Story", "LEBStoryAchievement");
	}
	
	
	/// <summary>
	/// Creates a group when its first block arrives and appends the group to blockKeys. Duplicate
	/// class names are not checked and would be listed twice.
	/// </summary>
	public static void addBlock(string blocksGroup, string className) {
		if (!blocks.ContainsKey(blocksGroup)) {
			blocks[blocksGroup] = new List<string>();
			blockKeys.Add(blocksGroup);
		}
		blocks[blocksGroup].Add(className);
	}

	
	/// <summary>
	/// Returns the internal list itself, so any change a caller makes alters the registry.
	/// </summary>
	public static List<string> getBlockGroups() {
		return blockKeys;
	}
	
	/// <summary>
	/// Throws KeyNotFoundException for a group name that was never registered.
	/// </summary>
	public static List<string> getBlocksForGroup(string groupName) {
		return blocks[groupName];
	}
	
	public static LEBlock instantiateBlock(string blockName) {
		// Without a namespace or assembly, Type.GetType searches only the calling assembly and the
		// core library. It returns null when nothing matches, which makes CreateInstance throw
		// ArgumentNullException.
		Type blockType = Type.GetType(blockName);
		// Needs a public parameterless constructor, and the cast throws if the type is not an
		// LEBlock. The block is only constructed; nothing here calls its setup or init.
		LEBlock block = (LEBlock)Activator.CreateInstance(blockType);
		return block;
	}
}
