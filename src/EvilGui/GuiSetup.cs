/*
 * Builds three nested test panels at start, with Panel1 inside Panel0 and Panel2 inside Panel1,
 * then clips Panel1 to a 100x100 area and Panel0 to a 300x300 area.
 */
using UnityEngine;

public class GuiSetup : MonoBehaviour {

    EvilGuiLabel title_label;
    EvilGuiButton first_button;

    // Use this for initialization
    void Start() {
        EvilGuiPanel p = EvilGuiPanel.create("Test.Panel0", 0, 0, 400, 400, null, EvilGuiComponent.Align.Top, EvilGuiComponent.Align.Left);
        EvilGuiPanel p1 = EvilGuiPanel.create("Test.Panel1", 100, 100, 200, 200, p, EvilGuiComponent.Align.Top, EvilGuiComponent.Align.Left);
        EvilGuiPanel.create("Test.Panel2", 100, 100, 100, 100, p1, EvilGuiComponent.Align.Top, EvilGuiComponent.Align.Left);
        p1.setClipArea(50, 50, 100, 100);
        p.setClipArea(50, 50, 300, 300);

    }
    public void setup1(){
        

    }
    // Update is called once per frame
    void Update() {
    
    }
}
