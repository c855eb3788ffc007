/*
 * Registers debug console commands in Start, each as a lambda that reads its arguments from
 * parArray, changes game, player or profile state and reports the result through Console.log with
 * red-tagged errors and green-tagged confirmations. Four static flags hold the on/off state of the
 * toggle commands, so repeated calls and every instance of this component share them. Each toggle
 * pushes its new state onto the players in GamePlayManager.Self.playingPlayers at that moment.
 * Other commands drop loot near the camera's watched ground point, kill or edit players found by
 * name, and adjust saved values such as coins, experience, quest and flask points and belief
 * trees.
 */
using UnityEngine;
using System;
using System.Linq;
using System.CodeDom.Compiler;
using System.Collections.Generic;

public class ConsoleGenericCommands : MonoBehaviour
{

	private static Dictionary<String, Int32> originalWalkSpeed;
	private static Dictionary<String, Int32> originalRunSpeed;
	private static Dictionary<String, Int32> originalSuperSpeed;
	private static Dictionary<String, Int32> originalAttackSpeed;
	private static Dictionary<String, Int32> originalAttackRange;
	private static Dictionary<String, Int32> originalAttackArea;
	private static Dictionary<String, Int32> originalSuperChargeSpeed;
	private static Dictionary<String, Int32> originalMaxHP;
	private static Dictionary<String, Int32> originalMaxMana;
	private static Dictionary<String, Int32> originalExhaustionCap;

	/// <summary>
	/// Current state of each toggle command. These are static, so they outlive this component being
	/// destroyed and recreated, and a bare toggle command flips whatever value is stored here.
	/// </summary>
	private static Boolean godmode = false;
	private static Boolean dogmode = false;
	private static Boolean super = false;
	private static Boolean killfield = false;

	/// <summary>
	/// The commands exist only once this component's Start has run. In every handler, index 1 of
	/// parArray holds the first argument, so a length below 2 means no argument was given.
	/// </summary>
	void Start ()
	{

		Console.registerCommand("setDifficulty", 
                (String command, String param, String[] parArray) =>
                {
                    Int32 val = 0;
                    // TryParse leaves val at 0 when it fails, but that case takes the error
                    // branch, so 0 is stored only when it was actually typed.
                    if(parArray.Length < 2 || !Int32.TryParse(parArray[1],out val) )
                    {
                        Console.log("[ff0000]Specify difficulty override level, -1 to reset[-]");
                    }
                    else
                    {
                        // The value is clamped into -1..6: "setDifficulty 9" stores 6 and
                        // "setDifficulty -4" stores -1, which the help text gives as the reset
                        // value.
                        BelsalorGameplay._difficultyDebugOverride = Mathf.Clamp(val, -1,6);
                        Console.log("[00ff00]Setting difficulty override to "+BelsalorGameplay._difficultyDebugOverride+"[-]");
                    }
                },
                "Set a difficulty level override, -1 to reset to current level");

        Console.registerCommand("super", 
               (String command, String param, String[] parArray) =>
               {
                   Boolean value = true;

                   // With no argument the current flag is flipped: with super false, "super" turns
                   // it on and typing it again turns it off.
                   if(parArray.Length < 2 )
                   {
                        value = !super;
                   }
                   else
                   {
                       switch(parArray[1])
                       {
                           case "on":   value = true;  break;
                           case "off":  value = false; break;
                           // Any other word returns before super is touched, so a mistyped
                           // argument leaves both the flag and the players unchanged.
                           default:
                               Console.log("[ff0000]Invalid parameter, valid parameters are: NULL on off[-]");
                               return;
                       }
                   }
                   
                   super = value;

                   if(super)
                   {
                       Console.log("[00ff00]InfiniteSuper Activated[-]");
                   }
                   else
                   {
                       Console.log("[00ff00]InfiniteSuper Deactivated[-]");
                   }
                       
                   // Only players in playingPlayers right now get infiniteMana set. The flag
                   // itself is not read anywhere else in this class.
                   foreach (GamePlayManager.PlayerEntity player in GamePlayManager.Self.playingPlayers)
                   {
                       if(super)
                       {
                           player.playerController.infiniteMana = true;
                       }
                       else
                       {
                           player.playerController.infiniteMana = false;
                       }
                   }
               },
               "Gives players infinite super charges, valid parameters are: NULL on off");

        Console.registerCommand("godmode", 
                (String command, String param, String[] parArray) =>
                {
                    Boolean value = true;

                    if(parArray.Length < 2 )
                    {
                        value = !godmode;
                    }
                    else
                    {
                        switch(parArray[1])
                        {
                            case "on":   value = true;  break;
                            case "off":  value = false; break;
                            default:
                                Console.log("[ff0000]Invalid parameter, valid parameters are: NULL on off[-]");
                                return;
                        }
                    }

                    godmode = value;

					if(godmode)
					{
						Console.log("[00ff00]Godmode Activated[-]");
					}
					else
					{
						Console.log("[00ff00]Godmode Deactivated[-]");
					}
						
                    // The same perk name is added on "on" and removed on "off", so the two strings
                    // must stay identical for removal to find what was added.
                    foreach (GamePlayManager.PlayerEntity player in GamePlayManager.Self.playingPlayers)
                    {
                        if(godmode)
                        {
                            player.playerController.connector.gameUnit.addPerk("godmode");
                        }
                        else
                        {
							player.playerController.connector.gameUnit.removePerk("godmode", true);
                        }
                    }
                },
                "Gives players damage immunity, valid parameters are: NULL on off");

        Console.registerCommand("dogmode", 
                (String command, String param, String[] parArray) =>
                {
                    Boolean value = true;

                    if(parArray.Length < 2 )
                    {
                        value = !dogmode;
                    }
                    else
                    {
                        switch(parArray[1])
                        {
                            case "on":   value = true;  break;
                            case "off":  value = false; break;
                            default:
                                Console.log("[ff0000]Invalid parameter, valid parameters are: NULL on off[-]");
                                return;
                        }
                    }

                    dogmode = value;

					if(dogmode)
					{
						Console.log("[00ff00]Dogmode Activated[-]");
					}
					else
					{
						Console.log("[00ff00]Dogmode Deactivated[-]");
					}
						
                    // Works like godmode but with the "dogmode" perk on each current player's game
                    // unit.
                    foreach (GamePlayManager.PlayerEntity player in GamePlayManager.Self.playingPlayers)
                    {
                        if(dogmode)
                        {
                            player.playerController.connector.gameUnit.addPerk("dogmode");
                        }
                        else
                        {
							player.playerController.connector.gameUnit.removePerk("dogmode", true);
                        }
                    }
                },
                "Gives players the ability to eat all, walk on everything and be immune to stun, valid parameters are: NULL on off");

        Console.registerCommand("killfield", 
                (String command, String param, String[] parArray) =>
                {
                    Boolean value = true;

                    if(parArray.Length < 2 )
                    {
                        value = !killfield;
                    }
                    else
                    {
                        switch(parArray[1])
                        {
                            case "on":   value = true;  break;
                            case "off":  value = false; break;
                            default:
                                Console.log("[ff0000]Invalid parameter, valid parameters are: NULL on off[-]");
                                return;
                        }
                    }

                    killfield = value;

					if(killfield)
					{
						Console.log("[00ff00]Kill Field Activated[-]");
					}
					else
					{
						Console.log("[00ff00]Kill Field Deactivated[-]");
					}
						
                    foreach (GamePlayManager.PlayerEntity player in GamePlayManager.Self.playingPlayers)
                    {
                        if(killfield)
                        {
                            // The perk is named "killingField" while the command is "killfield".
                            // Both addPerk and removePerk must use the perk name, not the command
                            // name.
                            player.playerController.connector.gameUnit.addPerk("killingField");
                        }
                        else
                        {
							player.playerController.connector.gameUnit.removePerk("killingField", true);
                        }
                    }
                },
                "Gives players an aura that kills all nearby enemies instantly");


        Console.registerCommand("spawn", 
                (String command, String param, String[] parArray) =>
                {
                    // Returns without a message when no CameraController exists, because the drop
                    // position is taken from it.
                    if(CameraController.Self == null)
                    {
                        return;
                    }
                    
                    // Check arguments
                    if(parArray.Length < 2 )
                    {
                        Console.log("[ff0000]Invalid parameter, specify a gameUnit name[-]");
                        return;
                    }
                    // Amount defaults to 1. A non-numeric third word makes TryParse write 0, so
                    // "spawn NAME abc" loops zero times and still reports x0.
                    Int32 amount = 1;
                    if(parArray.Length > 2)
                    {
                        Int32.TryParse(parArray[2],out amount);
                    }
                    Boolean failed = false;
                    for(int i=0; i<amount; i++)
                    {
                        // Each drop lands at a random horizontal offset within 2 units of the
                        // watched ground point and 1.1 units above it (0.1 plus the 1 in the
                        // offset vector).
                        Vector2 randomPos = UnityEngine.Random.insideUnitCircle * 2;
                        // parArray[1] is passed to rollAndDropLoot as the loot name, together with
                        // the active level's signature tagset and tier.
                        List<GameUnit> spawned = LootSystem.rollAndDropLoot(parArray[1],CameraController.Self.groundWatchedPoint+Vector3.up*0.1f+new Vector3(randomPos.x, 1, randomPos.y), null, BelsalorGameplay.Self.activeLevel.levelConfiguration.signatureTagset, BelsalorGameplay.Self.activeLevel.levelConfiguration.levelTier);
                        // The first empty roll stops the loop and marks the whole command failed,
                        // even if earlier iterations already dropped units.
                        if(spawned == null || spawned.Count == 0)
                        {
                            failed = true;
                            break;
                        }
                    }

                    if(failed)
                    {
                        Console.log("[ff0000]Invalid parameter, unable to find gameUnit \""+parArray[1]+"\"[-]");
                        return;
                    }
                    else
                    {
                        Console.log("[00ff00]Spawned gameUnit \""+parArray[1]+"\" x"+amount+"[-]");
                    }
                },
                "Spawns desired gameUnit at leading player's position, syntax: spawn NAME AMOUNT");

        Console.registerCommand("spawnEquip", 
                (String command, String param, String[] parArray) =>
                {
                    if(CameraController.Self == null)
                    {
                        return;
                    }
                    
                    // Check arguments
                    Int32 magicLevel = 0;
                    if(parArray.Length < 2 )
                    {
                        // Random.Range with int bounds excludes the upper bound, so a random level
                        // falls in 0..4, the same range the clamp below enforces.
                        magicLevel = UnityEngine.Random.Range(0,5);
                    }
                    else
                    {
                        // Unparseable text gives 0 from TryParse. Numbers outside 0..4 are
                        // clamped, so "spawnEquip 9" uses level 4.
                        Int32.TryParse(parArray[1],out magicLevel);
                        magicLevel = Mathf.Clamp(magicLevel,0,4);
                    }

                    Int32 amount = 1;
                    if(parArray.Length > 2)
                    {
                        Int32.TryParse(parArray[2],out amount);
                    }
                    for(int i=0; i<amount; i++)
                    {
                        Vector2 randomPos = UnityEngine.Random.insideUnitCircle * 2;
                        // Always rolls the "debugLoot" table and passes magicLevel as the extra
                        // argument.
                        List<GameUnit> spawned = LootSystem.rollAndDropLoot("debugLoot",CameraController.Self.groundWatchedPoint+Vector3.up*0.1f+new Vector3(randomPos.x, 1, randomPos.y), null, BelsalorGameplay.Self.activeLevel.levelConfiguration.signatureTagset, BelsalorGameplay.Self.activeLevel.levelConfiguration.levelTier, magicLevel);
                        // An empty roll ends the loop with no error message.
                        if(spawned == null || spawned.Count == 0)
                        {
                            break;
                        }
                    }

                    // Reports the requested amount and level rather than a count of what was
                    // dropped.
                    Console.log("[00ff00]Spawned gameUnit of Magic Level "+magicLevel+ " x"+amount+"[-]");
                },
                "Spawns random Equipment at leading player's position, syntax: spawn NAME MAGICLEVEL AMOUNT");
        
        Console.registerCommand("suicide", 
                (String command, String param, String[] parArray) =>
                {
                    // Check arguments
                    if(parArray.Length < 2 )
                    {
                        Console.log("[ff0000]Invalid parameter, insert player name[-]");
                        return;
                    }

                    bool success = false;
                    foreach(GamePlayManager.PlayerEntity playerEntity in GamePlayManager.Self.playingPlayers)
                    {
                        // Both names are lowered before comparing, so "ABC" matches a player named
                        // "abc". The loop stops at the first match.
                        if(playerEntity.playerController.playerName.ToLower() == parArray[1].ToLower())
                        {
                            playerEntity.playerController.suicideCharacter();
                            Console.log("[00ff00]Killed "+parArray[1]+"[-]");
                            success = true;
                            break;
                        }
                    }

                    if(!success)
                    {
                        Console.log("[ff0000]Player "+parArray[1]+" not found[-]");
                        return;
                    }
                },
                "Instantly kills a player");

        Console.registerCommand("lose", 
                (String command, String param, String[] parArray) =>
                {
                    // Allowed only while a ChallengeGameplay instance exists.
                    if(ChallengeGameplay.Self == null)
                    {
                        Console.log("[ff0000]Only allowed in Challenge Mode[-]");
                        return;
                    }

                    // Endless lives are turned off and lives are set to zero before the suicides,
                    // so every death happens with no lives left.
                    Gameplay.endlessLives = false;
                    Gameplay.lives = 0;
                    foreach(GamePlayManager.PlayerEntity playerEntity in GamePlayManager.Self.playingPlayers)
                    {
                        playerEntity.playerController.suicideCharacter();
                    }
                    Console.log("[00ff00]Done[-]");
                },
                "Instantly lose challenge level");

        Console.registerCommand("openDoors", 
                (String command, String param, String[] parArray) =>
                {
                    // Sets a static flag on DoorBehaviour. No command here sets it back to false.
                    DoorBehaviour.openOnTriggerCheat = true;
                    Console.log("[00ff00]openDoors cheat Activated");
                },
                "Unlock all doors");

        Console.registerCommand("setstat", 
                (String command, String param, String[] parArray) =>
                {
                    // Check arguments
                    if(parArray.Length < 2 )
                    {
                        Console.log("[ff0000]Invalid parameter, insert player name[-]");
                        return;
                    }

                    if(parArray.Length < 3 )
                    {
                        Console.log("[ff0000]Invalid parameter, insert GROUP.STAT[-]");
                        return;
                    }

                    if(parArray.Length < 4 )
                    {
                        Console.log("[ff0000]Invalid parameter, insert replaceValue[-]");
                        return;
                    }

                    bool success = false;
                    foreach(GamePlayManager.PlayerEntity playerEntity in GamePlayManager.Self.playingPlayers)
                    {
                        if(playerEntity.playerController.playerName.ToLower() == parArray[1].ToLower())
                        {
                            // "setstat abc attack.speed 2.5" splits into "attack" and "speed" and
                            // writes 2.5 into objectStats["attack"]["speed"].
                            string[] rpgGroup = parArray[2].Split('.');
                            playerEntity.playerController.connector.gameUnit.rpgUnit.objectStats[rpgGroup[0]][rpgGroup[1]].asFloat = float.Parse(parArray[3]);
                            // recalcPerks runs after the write, so the recalculation sees the new
                            // stat value.
                            playerEntity.playerController.connector.gameUnit.rpgUnit.recalcPerks();
                            success = true;
                            break;
                        }
                    }

                    if(!success)
                    {
                        Console.log("[ff0000]Player "+parArray[1]+" not found[-]");
                    }
                    else
                    {
                        Console.log("[00ff00]Done[-]");
                    }
                },
                "Replaces Player ObjectStat");


        Console.registerCommand("testCoins", 
                (String command, String param, String[] parArray) =>
                {
                    // Check arguments
                    if(parArray.Length < 2 )
                    {
                        Console.log("[ff0000]Invalid parameter, insert coin amount[-]");
                        return;
                    }

                    // rollResource turns the coin amount into a sequence of loot names. Each is
                    // dropped as its own pile at ground height within 1 unit of the watched point,
                    // with an empty tagset and tier 1.
                    foreach(string coinPile in LootSystem.rollResource(Int32.Parse(parArray[1]),ResourceType.Coins, 1.0f))
                    {
                        Vector2 randomPos = UnityEngine.Random.insideUnitCircle;
                        LootSystem.rollAndDropLoot(coinPile,CameraController.Self.groundWatchedPoint+new Vector3(randomPos.x, 0, randomPos.y), null, String.Empty, 1);
                    }
                },
                "TEST COINS");

        Console.registerCommand("toggleGui", 
                (String command, String param, String[] parArray) =>
                {
                    if(GameGui.Self != null)
                    {
                        GameGui.Self.toggleGui();
                    }
                },
                "TOGGLE GUI");
        
        Console.registerCommand("demo", 
                (String command, String param, String[] parArray) =>
                {
                    // Check arguments
                    if(parArray.Length < 2 )
                    {
                        // Without a subcommand, usage text is printed instead of an error.
                        Console.log("[00ff00]Demo Mode command use:\nsave - saves current savegames in the demo savegames folder \nload - manually loads demo savegames as current savegames \nclear - clears current demo savegames \nenable - enable demo mode \ndisable - disable demo mode[-]");
                        return;
                    }
                    // save and load report success or failure from the boolean the profile
                    // returns. enable and disable only set GameOptions.Self.demoMode. clear always
                    // reports success.
                    switch(parArray[1])
                    {
                        case "save":
                            if (TorletraProfileSavegame.exportDemoSavegames())
                                Console.log("[00ff00]Demo Saves Exported[-]");
                            else
                                Console.log("[ff0000]Demo Saves Exporting Failed[-]");
                            break;
                        case "load":
                            if (TorletraProfileSavegame.importDemoSavegames())
                                Console.log("[00ff00]Demo Saves Imported[-]");
                            else
                                Console.log("[ff0000]Demo Saves Importing Failed[-]");
                            break;
                        case "enable":
                                GameOptions.Self.demoMode = true;
                                Console.log("[00ff00]Demo Mode Enabled[-]");
                            break;
                        
                        case "disable":
                                GameOptions.Self.demoMode = false;
                                Console.log("[00ff00]Demo Mode Disabled[-]");
                            break;
                        case "clear":
                            TorletraProfileSavegame.clearDemoSavegames();
                            Console.log("[00ff00]Demo Mode Saves Cleared[-]");
                            break;
                        default:
                            Console.log("[ff0000]Invalid parameter, insert save/load/enable/disable/clear[-]");
                            return;
                    }
                },
                "Import, Export, Clear Demo savegames. Enable or disable demo mode");

        Console.registerCommand("addCoins", 
                (String command, String param, String[] parArray) =>
                {
                    if (parArray.Length < 2)
                    {
                        Console.log ("[ff0000]Missing parameter: value[-]");
                        return;
                    }

                    // Adds with no lower bound, so a negative value subtracts. setCoins below
                    // clamps instead.
                    PlayerController.globalDogCoins += Int32.Parse (parArray [1]);
                    Console.log ("[00ff00]Adding Dog Coins[-]");

                },"addCoins [value]");

        Console.registerCommand("setCoins", 
                (String command, String param, String[] parArray) =>
                {
                    if (parArray.Length < 2)
                    {
                        Console.log ("[ff0000]Missing parameter: value[-]");
                        return;
                    }

                    // Clamped at zero: "setCoins -10" stores 0 and "setCoins 50" stores 50.
                    PlayerController.globalDogCoins = Mathf.Max(0, Int32.Parse (parArray [1]));
                    Console.log ("[00ff00]Setting Dog Coins[-]");

                },"setCoins [value]");

        Console.registerCommand("addExp", 
                (String command, String param, String[] parArray) =>
                {
                    if (parArray.Length < 2)
                    {
                        Console.log ("[ff0000]Missing parameter: value[-]");
                        return;
                    }

                    TorletraProfileSavegame.addExperiencePoints(Int32.Parse (parArray [1]));
                    Console.log ("[00ff00]Adding Experience[-]");

                },"addExp [value]");

        Console.registerCommand("resetExp", 
                (String command, String param, String[] parArray) =>
                {
                    TorletraProfileSavegame.resetExperience();
                    Console.log ("[00ff00]Resetting Experience[-]");

                },"resetExp");

        Console.registerCommand("respec", 
                (String command, String param, String[] parArray) =>
                {
                    TorletraProfileSavegame.resetBeliefsAndPoints(true, null, false);
					Console.log ("[00ff00]Resetting Belief Trees[-]");

                 },"resetExp");


        Console.registerCommand("addQuestPoints", 
                (String command, String param, String[] parArray) =>
                {
                    if (parArray.Length < 2)
                    {
                        Console.log ("[ff0000]Missing parameter: value[-]");
                        return;
                    }

                    TorletraProfileSavegame.addDogPointsFromQuests(Int32.Parse (parArray [1]));
                    Console.log ("[00ff00]Adding Quest Points[-]");

                },"addQuestPoints [value]");


        Console.registerCommand("addFlaskPoints", 
                (String command, String param, String[] parArray) =>
                {
                    if (parArray.Length < 2)
                    {
                        Console.log ("[ff0000]Missing parameter: value[-]");
                        return;
                    }

                    TorletraProfileSavegame.addDogPointsFromFlasks(Int32.Parse (parArray [1]));
                    Console.log ("[00ff00]Adding Flask Points[-]");

                },"addFlaskPoints [value]");


        Console.registerCommand("unlockAllTrees", 
                (String command, String param, String[] parArray) =>
                {
                    // unlockTree takes an int, so each belief enum value is cast before the call.
                    // The seven trees are unlocked one call at a time.
                    BeliefTreeManager.unlockTree ((int)BeliefTreeManager.Belief.BELIEF_CARAVAN);
                    BeliefTreeManager.unlockTree ((int)BeliefTreeManager.Belief.BELIEF_VAGABONDS);
                    BeliefTreeManager.unlockTree ((int)BeliefTreeManager.Belief.BELIEF_MARKSMEN);
                    BeliefTreeManager.unlockTree ((int)BeliefTreeManager.Belief.BELIEF_PEAKS);
                    BeliefTreeManager.unlockTree ((int)BeliefTreeManager.Belief.BELIEF_ANATOMISTS);
                    BeliefTreeManager.unlockTree ((int)BeliefTreeManager.Belief.BELIEF_TESLA);
                    BeliefTreeManager.unlockTree ((int)BeliefTreeManager.Belief.BELIEF_TREASURES);

					Console.log ("[00ff00]Done[-]");

                 },"unlock all belief trees [value]");

    }

}
