/*
 * Shows a button label over two lines by splitting the text at its first newline. For example,
 * "Start\nNew game" puts "Start" on top and "New game" below. Text without a newline leaves the
 * bottom label empty, and any lines after the second are dropped.
 */
using UnityEngine;

public class SimpleGameMenuButtonTwoLinesBehaviour : SimpleGameMenuButtonBehaviour {


    public UILabel bottomLabel;

    public override void setLabel(string text) {
        string topLabel = string.Empty;
        string botLabel = string.Empty;
        string[] parts = text.Split(new string[] { "\n" }, System.StringSplitOptions.None);
        topLabel = parts[0];
        if (parts.Length > 1) {
            botLabel = parts[1];
        }

        base.setLabel(topLabel);
        this.bottomLabel.text = botLabel;
    }

}
