/*
 * Shows a label and stores a comma-separated command list, and a press sends each command in order
 * to Console.Self.onCommand.
 */
using UnityEngine;

public class ConsoleButton : MonoBehaviour {


    public UILabel label;
    public UIButton button;

    public string[] commandsToExecute;

    public void initialize(string text, string commands)
    {
        label.text = text;
        // Empty entries are kept, and onCommand ignores them as blank lines.
        commandsToExecute = commands.Split(new string[] { "," }, System.StringSplitOptions.None);
    }

    public void onPress()
    {
        for (int i = 0; i < commandsToExecute.Length; i++)
        {
            Console.Self.onCommand(commandsToExecute[i]);
        }
    }


}
