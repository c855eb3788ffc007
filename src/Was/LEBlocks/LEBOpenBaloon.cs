/*
 * Logic block that opens a speech balloon of the chosen prefab on the graph engine's transform,
 * and after the set time closes it and fires Propagate. The prefab choice is offered from the
 * balloon prefabs in Resources, but onActivate matches just three names. Any other name leaves no
 * balloon, though the timer still runs and propagates.
 */
using UnityEngine;
using System;

[System.Serializable]
public class LEBOpenBaloon : LEBlock
{
	public LEBOpenBaloon() {}

    /// <summary>
    /// Not serialized; holds the running timer so reset can clear it.
    /// </summary>
    [System.NonSerializedAttribute]
    private Easing easing;

    public override void setup()
    {
        this.addProperty("time", LEBlockPropertyType.PTFloat);
        this.addProperty("text", LEBlockPropertyType.PTCatalog);
        this.addProperty("prefab", LEBlockPropertyType.PTString);
        this.addSocket("Propagate", LESocketType.Multiple, null, LESocketMode.Out);
    }

    public override string[] getPropertyOptions(string name)
    {
        if (name == "prefab")
        {
            // Lists the prefab names found in Resources under GuiPrefabs/Baloons, then unloads
            // unused assets, since the loaded objects are needed only for their names.
            var res = Resources.LoadAll<GameObject>("GuiPrefabs/Baloons");
            var opts = new string[res.Length];
            for (int i = 0; i < res.Length; i++) { opts[i] = res[i].name; }
            Resources.UnloadUnusedAssets();
            return opts;
        }
        else
        {
            return null;
        }
    }
    
    public override bool onActivate()
    {
        BaloonGui baloon = null;
        switch (this.getPropertyString("prefab"))
        {
            case "BaloonEmpty":
                baloon = BaloonGui.createEmpty(this.parentState.parentGraph.myEngine.transform, this.getPropertyCatalog("text"));
                break;
            case "BaloonShop":
                baloon = BaloonGui.createShop(this.parentState.parentGraph.myEngine.transform, this.getPropertyCatalog("text"));
                break;
            case "BaloonShopDouble":
                baloon = BaloonGui.createShopDouble(this.parentState.parentGraph.myEngine.transform, this.getPropertyCatalog("text"));
                break;
        }
        this.easing = Easing.easeFloat(0, 1, this.getPropertyFloat("time"), EasingType.Linear, RenderTimerType.UnityUpdate)
            .setOnEasingComplete((es) => {
                if (baloon != null) baloon.closeAndRecycle();
                this.propagate("Propagate", false, null);
        });
        return false;
    }

	public override string stringInfo()
    {
		return "Open Baloon";
	}

    public override void reset()
    {
        if (this.easing != null)
            this.easing.clear();
    }
}
