/*
 * Sets up developer console tooling at Start. It registers a "loot" command that lists loot or
 * rolls a named loot a given number of times, and adds shortcut buttons that each issue a preset
 * console command string.
 */
using UnityEngine;

public class TORLETRAConsoleButtons : MonoBehaviour {

    // Use this for initialization
	void Start () {
        //	Console commands
        Console.registerCommand("loot", delegate(string command, string param, string[] parArray) {
            // parArray[1] is read as the subcommand, so fewer than two entries means none was
            // given.
            if (parArray.Length < 2)
            {
                Console.log("usage: loot <list|roll name numrolls>");
                return;
            }
            if (parArray[1] == "list")
            {
                Loot.ConsoleListLoot();
            }
            // A subcommand other than list or roll falls through both checks and does nothing,
            // without printing the usage text.
            if (parArray[1] == "roll")
            {
                if (parArray.Length < 4)
                {
                    Console.log("usage: loot <list|roll name numrolls>");
                    return;
                }
                // int.Parse throws FormatException if the roll count is not an integer.
                Loot.ConsoleCheckLoot(parArray[2], int.Parse(parArray[3]));
            }
        }, "usage: loot <list|roll name numrolls>");

        //	Console buttons
        Console.registerButton("Help", "help");
        Console.registerButton("Levelinfo", "levelinfo courses list");
        Console.registerButton("win", "winchallenge");
        // This button's command string holds several comma-separated commands.
        Console.registerButton("fullCheat", "openDoors,dogmode,godmode,killfield,super");
        Console.registerButton("TestBoss Fire", "spawn volcanoBossSpawner");
        Console.registerButton("TestBoss Hills", "spawn hillsBossSpawner");
        Console.registerButton("TestBoss Crypt", "spawn cryptBossSpawner");
        Console.registerButton("10 Lives", "addLives 10");
        Console.registerButton("SpawnCharEquip", "spawnEquip 0 5,spawnEquip 1 9,spawnEquip 2 7,spawnEquip 3 5,spawnEquip 4 2");
	}
}
