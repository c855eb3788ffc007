/*
 * Block that shows or hides the black curtain over Time, according to Enable.
 */
using UnityEngine;

[System.Serializable]
public class LEBToggleBlackCurtain : LEBlock
{
    public LEBToggleBlackCurtain() : base() { }

    override public void setup()
    {
        addProperty("Enable", LEBlockPropertyType.PTBool);
        addProperty("Time", LEBlockPropertyType.PTFloat);
        addSocket("OnComplete", LESocketType.Multiple, null, LESocketMode.Out);
    }

    override public bool onActivate()
    {
        // Passes itself so the manager can call back into it. OnComplete is not propagated
        // anywhere in this class.
        BlackCurtainManager.Self.toggleCurtain(getPropertyBool("Enable"), getPropertyFloat("Time"), this);
        return false;
    }

    public override string stringInfo()
    {
        return "Toggle Black Curtain";
    }

    public override void reset()
    {
    }
}
