/*
 * Shows an image with a caption panel below it as a sequence step, then waits for a tap. The GUI
 * is built fully transparent in the constructor and faded in when the step is entered or resumed.
 * A tap fades it out, destroys it and advances the step.
 */
using UnityEngine;

public class SequenceState_ShowImage : SequenceState {

    private EvilGuiImage img;
    private string prefix;
    private bool exit = false;

    public SequenceState_ShowImage(string _prefix, string image, string text) : base()
    {
        prefix = _prefix;

        Texture texture = ResourceManager.loadTexture(image);

        // Each component name joins the shared prefix, a type tag and a random number from 1 to
        // 999.
        img = EvilGuiImage.create(  prefix + ".IMG_" + Random.Range(1, 1000),   //name 
                                    texture,                           //image
                                    0, -0.06f,                                   //position
                                    -1, 0.8f,                                   //w, h
                                    null,                                    //parent
                                    EvilGuiComponent.Align.Middle,
                                    EvilGuiComponent.Align.Middle);

        img.setCoordsType(EvilGuiComponent.CoordsType.Relative);
        img.zorder += 100;
        img.gatherClicks = true;

        // The panel is parented to the image and the label to the panel, so the image is the root
        // of this GUI.
        EvilGuiPanel panel = EvilGuiPanel.create(prefix + ".PNL_" + Random.Range(1, 1000),   //name 
                                    0, -0.17f,                                 //position
                                    1, 0.20f,                                   //w, h
                                    img,                                    //parent
                                    EvilGuiComponent.Align.Bottom,
                                    EvilGuiComponent.Align.Middle);

        panel.setCoordsType(EvilGuiComponent.CoordsType.Relative);
        panel.setSkin("Dialog_Box");



        EvilGuiLabel label = EvilGuiLabel.create(prefix + ".TXT_" + Random.Range(1, 1000),   //name 
                                    text, 
                                    0.03f,0.06f,                                 //position
                                    panel);

        label.setCoordsType(EvilGuiComponent.CoordsType.Relative);
        label.setSkin("Dialog_Label");
        label.setAlignment(EvilGuiComponent.Align.Middle, EvilGuiComponent.Align.Left);
        label.setFontSize(0.2f);

        //set alpha of image and text
        img.setAlpha(0, true);
    }

    public override void update()
    {
        // Gestures are read only while this step is current, since only the current state's update
        // is called.
        foreach (GestureSample touch in GesturesTracker.getGestures())
        {
            if (touch.GestureType == GestureType.Tap)
            {
                // Each tap starts its own disappear easing and completion callback; the step
                // advances on a later update, after one of them has set exit.
                img.disappear(0.2f).setOnEasingComplete((Easing es) => 
                {
                    if (img != null)
                        EvilGui.Self.destroyGuiComponent(prefix, img.name);

                    exit = true;
                });
                
            }
        }

        // exit is set inside the easing callback, so next runs on the first update after the
        // fade-out finishes.
        if (exit)
            next();
    }

    public override void resetState()
    {
        
    }

    public override void play()
    {
        img.appear(0.2f);
    }

    public override void pause()
    {
    }

    /// <summary>
    /// play also calls appear, so resuming a paused sequence fades the image in again.
    /// </summary>
    public override void onStateEnter()
    {
        img.appear(0.2f);
    }

    public override void onStateExit()
    {
    }

    public override void onStateAdded()
    {
    }
}
