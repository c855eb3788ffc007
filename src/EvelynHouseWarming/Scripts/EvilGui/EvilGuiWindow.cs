/*
 * Builds a window from a frame panel with a title label at its top middle, optionally over a
 * full-screen modal backdrop panel. The window registers through its frame's transform and makes
 * the frame its master component. onSkinChange passes the skin on to the frame and the title and
 * repositions the title by the skin's padding.
 */
using UnityEngine;

public class EvilGuiWindow : EvilGuiComponent
{	
    public EvilGuiPanel panelScript;
    public EvilGuiPanel panelModalScript;
    public EvilGuiLabel titleScript;

    /// <summary>
    /// create a window
    /// </summary>
    public static EvilGuiWindow create(string name,string title,float x,float y,float w, float h, bool modal)
    {
        return create(name,title,x,y,w,h,modal,null, EvilGuiComponent.Align.Top,EvilGuiComponent.Align.Left);
    }

    public static EvilGuiWindow create(string name,string title,float x,float y,float w, float h, bool modal, EvilGuiComponent parentComponent)
    {
        return create(name,title,x,y,w,h,modal, parentComponent, EvilGuiComponent.Align.Top,EvilGuiComponent.Align.Left);
    }

    public static EvilGuiWindow create(string name,string title,float x,float y,float w, float h, bool modal, EvilGuiComponent parentComponent, EvilGuiComponent.Align verticalAlign, EvilGuiComponent.Align horizontalAlign)
    {
        GameObject comp_gameobject = new GameObject();
        EvilGui gui = EvilGui.instance();
        EvilGuiWindow newComponent = comp_gameobject.AddComponent<EvilGuiWindow>();

        // create the component name
        newComponent.setName(name);

         // The Generic skin's padding places the title at creation; onSkinChange later uses the
         // padding of the window's own state.
         EvilGuiSkin skin = gui.getSkin("Generic");


        // create a modal window first, drawn under the main component
        if (modal)
        {
            // The backdrop is sized to the screen at creation and has no parent, so it does not
            // move with the window; it gathers clicks itself and uses its own backdrop skin.
            newComponent.panelModalScript = EvilGuiPanel.create(name + "_windowmodalframe",0,0,Screen.width,Screen.height);
            newComponent.panelModalScript.zorder = 400;
            newComponent.panelModalScript.gatherClicks = true;
			newComponent.panelModalScript.setSkin("Window-Modal-BG");
			newComponent.panelModalScript.refresh();
        }


        newComponent.zorder = 500;
        // create the frame	
        newComponent.panelScript = EvilGuiPanel.create(name + "_windowframe",0,0,w,h,newComponent,EvilGuiComponent.Align.Top,EvilGuiComponent.Align.Left);
        // The frame's transform is set as the attach point before register, so the window is
        // placed through its frame.
        newComponent.attachTransform = newComponent.panelScript.transform;		
        newComponent.register(parentComponent);

        newComponent.titleScript = EvilGuiLabel.create(name + "_title",title,skin.normal.textHorizontalPadding,skin.normal.textVerticalPadding,newComponent.panelScript,EvilGuiComponent.Align.Top,EvilGuiComponent.Align.Middle);

        newComponent.w = w;
        newComponent.h = h;
        newComponent.x = x;
        newComponent.y = y;
        newComponent.verticalAlign = verticalAlign;
        newComponent.horizontalAlign = horizontalAlign;
        // panelScript and titleScript both exist by this point, and onSkinChange reads both of
        // them.
        newComponent.setSkin("Window");
        newComponent.panelScript.gatherClicks = false;
        newComponent.masterComponent = newComponent.panelScript;
        newComponent.evilgui = gui;

        return newComponent;
    }

    public void setTitle(string _title)
    {
        titleScript.setText(_title);
    }

    public override void onSkinChange(string skinName)
    {
        panelScript.setSkin(skinName);
        // The title offset comes from the window's current state padding, before the title takes
        // the new skin.
        titleScript.x = actualState.textHorizontalPadding;
        titleScript.y = actualState.textVerticalPadding;
        titleScript.setSkin(skinName);
    }
}
