/*
 * Builds a scrolling container test: ten 50x100 panels under a 300x300 container, followed by
 * absolute spacing of 1, a vertical stacked layout aligned to the top, scrolling, and a clip area
 * the size of the container. hndl is a click-style handler that moves the container's horizontal
 * slider on by one each time it is called.
 */
using UnityEngine;

public class GuiTests : MonoBehaviour {

    public Texture2D testImage;
    // Use this for initialization
    void Start() {
        EvilGuiContainer c = EvilGuiContainer.create("Test.cnt", 100, 100, 300, 300, null, EvilGuiComponent.Align.Top, EvilGuiComponent.Align.Left);
        EvilGuiPanel p1 = EvilGuiPanel.create("Test.pn1", 0, 0, 50, 100, c, EvilGuiComponent.Align.Bottom, EvilGuiComponent.Align.Left);
        EvilGuiPanel p2 = EvilGuiPanel.create("Test.pn2", 0, 0, 50, 100, c, EvilGuiComponent.Align.Bottom, EvilGuiComponent.Align.Left);
        EvilGuiPanel p3 = EvilGuiPanel.create("Test.pn3", 0, 0, 50, 100, c, EvilGuiComponent.Align.Bottom, EvilGuiComponent.Align.Left);
        EvilGuiPanel p4 = EvilGuiPanel.create("Test.pn4", 0, 0, 50, 100, c, EvilGuiComponent.Align.Bottom, EvilGuiComponent.Align.Left);
        EvilGuiPanel p5 = EvilGuiPanel.create("Test.pn5", 0, 0, 50, 100, c, EvilGuiComponent.Align.Bottom, EvilGuiComponent.Align.Left);
        EvilGuiPanel p6 = EvilGuiPanel.create("Test.pn6", 0, 0, 50, 100, c, EvilGuiComponent.Align.Bottom, EvilGuiComponent.Align.Left);
        EvilGuiPanel p7 = EvilGuiPanel.create("Test.pn7", 0, 0, 50, 100, c, EvilGuiComponent.Align.Bottom, EvilGuiComponent.Align.Left);
        EvilGuiPanel p8 = EvilGuiPanel.create("Test.pn8", 0, 0, 50, 100, c, EvilGuiComponent.Align.Bottom, EvilGuiComponent.Align.Left);
        EvilGuiPanel p9 = EvilGuiPanel.create("Test.pn9", 0, 0, 50, 100, c, EvilGuiComponent.Align.Bottom, EvilGuiComponent.Align.Left);
        EvilGuiPanel p10 = EvilGuiPanel.create("Test.pn10", 0, 0, 50, 100, c, EvilGuiComponent.Align.Bottom, EvilGuiComponent.Align.Left);
        // Spacing, layout, scrolling and clipping are all set after the ten children have been
        // created under the container.
        c.setSpacing(1, EvilGuiContainer.SpacingType.Absolute);
        c.setLayout(EvilGuiContainer.ContainerLayout.VerticalStacked, EvilGuiComponent.Align.Top);
        c.enableScrolling(true);
        c.setClipArea(0,0,300,300);
    }
	public void hndl(Vector3 coords, EvilGuiComponent cmp) {

        // The cast throws InvalidCastException if the handler is given a component that is not an
        // EvilGuiContainer.
        EvilGuiContainer c = (EvilGuiContainer)cmp;
        EvilGuiContainer sl = (EvilGuiContainer)cmp;
        // c and sl refer to the same object. The += updates sliderPosX first and then passes the
        // new value, so a position of 5 becomes 6 and setSliderPos(6, 0) is called.
        c.setSliderPos(sl.sliderPosX+=1, 0);
		Debug.Log("Click");
    }
    // Update is called once per frame
    void Update() {
    
    }
}
