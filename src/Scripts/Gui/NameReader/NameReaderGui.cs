using UnityEngine;

/// <summary>
/// The on-screen keyboard a player types his name with: the "Keyboard" panel adds letters, the
/// "Confirmation" panel confirms, clears or deletes the last letter. Confirming names the player
/// and calls back whoever opened the reader.
/// </summary>
public class NameReaderGui : MonoBehaviour {
    public delegate void Callback();

    public NameReaderPanel keyboardPanel;
    public NameReaderPanel confirmationPanel;
    public UILabel nameLabel;
    public UILabel titleLabel;
    public int maxNameLength = 10;

    [HideInInspector]
    public string moveSrcContainer;
    [HideInInspector]
    public int moveSrcSlot;

    private PlayerController ownerPlayerController;
    private Callback callback;
    private string playerName = string.Empty;

    public void open(PlayerController playerController, int playerNumber, Callback _callback) {
        ownerPlayerController = playerController;
        callback = _callback;
        playerName = string.Empty;
        gameObject.SetActive(true);
        if (titleLabel != null)
            titleLabel.text = "P" + playerNumber;

        keyboardPanel.init(this, playerController);
        confirmationPanel.init(this, playerController);
        keyboardPanel.outOfBoundsBottom = delegate() {
            keyboardPanel.disableMarker();
            confirmationPanel.enableMarker();
        };
        confirmationPanel.outOfBoundsTop = delegate() {
            confirmationPanel.disableMarker();
            keyboardPanel.enableMarker();
        };
        confirmationPanel.disableMarker();
        keyboardPanel.enableMarker();
        refreshName();
    }

    public void addTextPart(string part) {
        if (playerName.Length + part.Length > maxNameLength)
            return;
        playerName += part;
        refreshName();
    }

    /// <summary>
    /// all: clear the whole name; otherwise delete its last letter.
    /// </summary>
    public void clearName(bool all) {
        if (all)
            playerName = string.Empty;
        else if (playerName.Length > 0)
            playerName = playerName.Substring(0, playerName.Length - 1);
        refreshName();
    }

    public void confirmName() {
        if (playerName.Trim() == string.Empty)
            return;
        ownerPlayerController.playerName = playerName.Trim();
        gameObject.SetActive(false);
        Callback cb = callback;
        callback = null;
        if (cb != null)
            cb();
    }

    private void refreshName() {
        if (nameLabel != null)
            nameLabel.text = playerName;
    }
}
