/*
 * Lets a joypad edit an RGB triple and shows it on two labels. Three buttons pick the red, green
 * or blue channel, and two others add or subtract one per frame while held. Every value is then
 * clamped to 0–255.
 */
using UnityEngine;
using UnityEngine.UI;

public class PS4JoypadColors : MonoBehaviour {

    public int selectedChannel;
    public int[] rgb;
    public Text labelChan;
    public Text labelRgb;
    public AudioSource audioSource;

	void Start () {

        rgb = new int[3];
	}
	
	void Update () {

        if (Input.GetKey(KeyCode.Joystick1Button1)) selectedChannel = 0;
        if (Input.GetKey(KeyCode.Joystick1Button3)) selectedChannel = 1;
        if (Input.GetKey(KeyCode.Joystick1Button0)) selectedChannel = 2;
        string text = "CHANNEL: ";
        switch (selectedChannel)
        {
            case 0: text += "R"; break;
            case 1: text += "G"; break;
            case 2: text += "B"; break;
        }
        labelChan.text = text;

        // The label is set before this frame's button changes, so it shows the previous frame's
        // values.
        labelRgb.text = "R: " + rgb[0] + " G: " + rgb[1] + " B: " + rgb[2];

        if (Input.GetKey(KeyCode.Joystick1Button5))
        {
            rgb[selectedChannel] += 1;
            
        }
        if (Input.GetKey(KeyCode.Joystick1Button4))
        {
            rgb[selectedChannel] -= 1;
            
        }
        
        
        for (int i = 0;i<rgb.Length; i++)
        {
            rgb[i] = Mathf.Clamp(rgb[i], 0, 255);
        }
	}
}
