/*
 * Static builders for EvilGui widgets: a sliding toast message, left and right dialog boxes with a
 * character image, and a modal window with buttons. Positions use relative coordinates. The
 * message destroys itself when its fade ends. Dialogs are returned as a Dialog holding their three
 * parts, and the modal stays until destroyModal is called.
 */
using UnityEngine;
/// <summary>
/// Magic box that creates Guis in a fast way.
/// </summary>
public class GuiHelper {

	/// <summary>
	/// Create a message hat slides to the left
	/// </summary>
	/// <returns>The last <see cref="Easing"/></returns>
	/// <param name="message">String to show</param>
	/// <param name="stayTime">Time it will be on screen</param>
	/// <param name="appearTime">Appear and disappear time</param>
	/// <param name="xDistance">The amount of free space that the message will use to slide</param>
	public static Easing message(string message, float stayTime, float appearTime, float xDistance) {
		// A random suffix below 10000 gives each message its own name.
		EvilGuiLabel 	lb = EvilGuiLabel.create("Message.msg_"+ UnityEngine.Random.Range(0,10000), message, 0, 0.07f);
		lb.setCoordsType(EvilGuiComponent.CoordsType.Relative);
		lb.setSkin("GAME_Message_Text");
		lb.setAlignment(EvilGuiComponent.Align.Top,EvilGuiComponent.Align.Middle);		
		lb.Update();		


		lb.appear (appearTime);
		// Adds 2000 to zorder, more than the 1000 the modal background adds.
		lb.zorder+=2000;
		// Timeline for appearTime 0.9 and stayTime 2: the label slides in from xDistance over 0.3
		// s, the fade-out starts at 2.3 s and lasts 0.3 s, then the component is destroyed from
		// the Message gui.
		Easing a = lb.slideFrom (new Vector2(xDistance,lb.y), appearTime/3, EasingType.OutCubic);	
		lb.disappear (appearTime/3).setOnEasingComplete(delegate(Easing _es) {
			EvilGui.Self.destroyGuiComponent("Message",lb.name);
		}).setDelay(appearTime/3+stayTime);
		
		// The exit slide toward -xDistance is queued behind the slide-in and is the easing
		// returned to the caller.
		Easing e = lb.slideInOut (new Vector2(0,lb.y), new Vector2(-xDistance,lb.y), appearTime/4, EasingType.InCubic).setDelay(stayTime);
		a.queueEasing(e);
		return e;
	}

	public static Dialog dialogBoxLeft (string text, string image, float x, float y) {
		// One random id below 1000000 is shared by the panel, image and label names of a single
		// dialog.
		int componentId = Random.Range(0,1000000);
		// The panel is 0.7 wide and 0.25 high, anchored top-left at (x, y).
		EvilGuiPanel backGround = EvilGuiPanel.create ("DialogBox.P_" + componentId,x,y, 0.7f, 0.25f, null, EvilGuiComponent.Align.Top,EvilGuiComponent.Align.Left);
		backGround.setCoordsType(EvilGuiComponent.CoordsType.Relative);
		backGround.setSkin ("Dialog_Box");
		
		
		// The image has no parent and is offset by -0.05 and -0.11 from the panel position, so it
		// is placed independently of the panel.
		EvilGuiImage character = EvilGuiImage.create ("DialogBox.I_" + componentId, ResourceManager.loadTexture (image),x - 0.05f, y-0.11f, -1f, 0.35f, null, EvilGuiComponent.Align.Top, EvilGuiComponent.Align.Left);
		character.setCoordsType(EvilGuiComponent.CoordsType.Relative);
		

		// The label is a child of the panel at offset (0.3, 0.06).
		EvilGuiLabel dialog = EvilGuiLabel.create ("DialogBox_L_" + componentId,text,0.3f, 0.06f, backGround);
		dialog.setCoordsType(EvilGuiComponent.CoordsType.Relative);		
		dialog.setSkin ("Dialog_Label");
		dialog.setAlignment(EvilGuiComponent.Align.Middle,EvilGuiComponent.Align.Left);
		dialog.setFontSize(0.2f);

		Dialog d = new Dialog ();
		d.backGround = backGround;
		d.character = character;
		d.dialog = dialog;

		return d;
	}

	/// <summary>
	/// Mirrors dialogBoxLeft but anchors to the right. Its label sits at 0.03 instead of 0.3 and is
	/// created with middle-left alignment.
	/// </summary>
	public static Dialog dialogBoxRight (string text, string image, float x, float y) {
		int componentId = Random.Range(0,1000000);
		EvilGuiPanel backGround = EvilGuiPanel.create ("DialogBox.P_" + componentId,x,y, 0.7f, 0.25f, null, EvilGuiComponent.Align.Top,EvilGuiComponent.Align.Right);
		backGround.setCoordsType(EvilGuiComponent.CoordsType.Relative);
		backGround.setSkin ("Dialog_Box");
		
		
		EvilGuiImage character = EvilGuiImage.create ("DialogBox.I_" + componentId, ResourceManager.loadTexture (image),x - 0.05f, y-0.11f, -1f, 0.35f, null, EvilGuiComponent.Align.Top,EvilGuiComponent.Align.Right);
		character.setCoordsType(EvilGuiComponent.CoordsType.Relative);

		EvilGuiLabel dialog = EvilGuiLabel.create ("DialogBox_L_" + componentId,text,0.03f, 0.06f, backGround, EvilGuiComponent.Align.Middle, EvilGuiComponent.Align.Left);
		dialog.setCoordsType(EvilGuiComponent.CoordsType.Relative);		
		dialog.setSkin ("Dialog_Label");
		dialog.setAlignment(EvilGuiComponent.Align.Middle,EvilGuiComponent.Align.Left);
		dialog.setFontSize(0.2f);
		
		Dialog d = new Dialog ();
		d.backGround = backGround;
		d.character = character;
		d.dialog = dialog;
		
		return d;
	}
	
	/// <summary>
	/// buttons and delegates are paired by index, so delegates needs at least as many entries as
	/// buttons.
	/// </summary>
	public static void modalWindow (string title, string text, string[] buttons, EvilGuiComponent.EvilGuiEvent[] delegates) {
		// A full-screen container, raised by 1000 in zorder, that gathers clicks and moves beneath
		// the panel.
		EvilGuiContainer bg = EvilGuiContainer.create ("Modal.bg", 0,0,1,1);
		bg.setCoordsType(EvilGuiComponent.CoordsType.Relative);
		bg.zorder += 1000;
		bg.gatherClicks = true;
		bg.gatherMoves = true;
		
		// Every part uses a fixed Modal. name, and destroyModal destroys the gui named Modal.
		EvilGuiPanel panel = EvilGuiPanel.create ("Modal.panel", 0f,0f, 0.5f, 0.5f, bg, EvilGuiComponent.Align.Middle, EvilGuiComponent.Align.Middle);
		panel.setCoordsType(EvilGuiComponent.CoordsType.Relative);
		panel.setSkin ("Dialog_Box");
		panel.setColor (Color.white);
		
		
		EvilGuiLabel Title = EvilGuiLabel.create ("Modal.title",title,0f, 0.03f, panel, EvilGuiComponent.Align.Top, EvilGuiComponent.Align.Middle);
		Title.setCoordsType(EvilGuiComponent.CoordsType.Relative);		
		Title.setSkin ("GAME_MenuButton");		
		Title.setAlignment(EvilGuiComponent.Align.Top,EvilGuiComponent.Align.Middle);
		Title.setFontSize(0.08f);
		
		EvilGuiLabel msg = EvilGuiLabel.create ("Modal.text",text,0.03f, 0.2f, panel);
		msg.setCoordsType(EvilGuiComponent.CoordsType.Relative);		
		msg.setSkin ("Dialog_Label");
		msg.setAlignment(EvilGuiComponent.Align.Top,EvilGuiComponent.Align.Left);
		msg.setFontSize(0.1f);
		
		EvilGuiImage imgbg = EvilGuiImage.create ("Modal.imgBg", ResourceManager.loadTexture ("Textures/Gui/bar_modal"), 0f,-0.1f,1.3f,-1,panel, EvilGuiComponent.Align.Bottom, EvilGuiComponent.Align.Middle);
		imgbg.setCoordsType(EvilGuiComponent.CoordsType.Relative);		
		
		
		
		EvilGuiContainer cnt = EvilGuiContainer.create ("Modal.cnt",0f, 0f, 0.6f, 1f, imgbg, EvilGuiComponent.Align.Middle, EvilGuiComponent.Align.Middle);
		cnt.setCoordsType(EvilGuiComponent.CoordsType.Relative);		
		
		int i = 0;
		foreach (string s in buttons) {
			EvilGuiImage im = EvilGuiImage.create ("Modal.imgbt" + i, ResourceManager.loadTexture ("Textures/Gui/button_modal"),0,0,-1f,0.7f,cnt, EvilGuiComponent.Align.Middle, EvilGuiComponent.Align.Left);
			im.setCoordsType(EvilGuiComponent.CoordsType.Relative);			
			EvilGuiLabel lbl = EvilGuiLabel.create ("Modal.label" + i,s,0,0,im, EvilGuiComponent.Align.Middle, EvilGuiComponent.Align.Middle);	
			lbl.setCoordsType(EvilGuiComponent.CoordsType.Relative);
			lbl.setSkin ("GAME_MenuButton");
			lbl.setFontSize (0.8f);
			// Each button image fires its delegate on onMouseUp.
			im.registerDelegate("onMouseUp",delegates[i]);
			i++;
		}
		// The layout is applied once, after every button is added, spreading the buttons
		// horizontally.
		cnt.setLayout (EvilGuiContainer.ContainerLayout.HorizontalDistributed, EvilGuiComponent.Align.Left);

		
	}

	public static void destroyModal() {
		EvilGui.Self.destroyGui ("Modal");
	}
}
