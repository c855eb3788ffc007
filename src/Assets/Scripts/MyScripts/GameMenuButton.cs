using UnityEngine;

/// <summary>
/// Description of one entry of a SimpleGameMenu: its label, what it does when pressed
/// (and, for the operator buttons, on its right and left arrows), the prefab it is drawn with
/// (null: the menu's own button prefab) and the interface sound it plays.
/// </summary>
public class GameMenuButton {

    public delegate void OnClick(GameObject sender);

    public string buttonName;
    public OnClick onClick;
    public OnClick onClickR;
    public OnClick onClickL;
    public string prefabName;
    public string interfaceAudioOnClick;

    public GameMenuButton(string _buttonName, OnClick _onClick, string _prefabName = null, string _interfaceAudioOnClick = null, OnClick _onClickR = null, OnClick _onClickL = null) {
        this.buttonName = _buttonName;
        this.onClick = _onClick;
        this.prefabName = _prefabName;
        this.interfaceAudioOnClick = _interfaceAudioOnClick;
        this.onClickR = _onClickR;
        this.onClickL = _onClickL;
    }
}
