/// <summary>
/// The parts of a dialog box built by GuiHelper: its frame, the portrait of who talks and the text.
/// </summary>
public class Dialog {
	public EvilGuiPanel backGround;
	public EvilGuiImage character;
	public EvilGuiLabel dialog;
}
