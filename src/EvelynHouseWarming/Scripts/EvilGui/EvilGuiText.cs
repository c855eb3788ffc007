/*
 * Provides a single-line text field made of child components: a frame panel, a label holding the
 * text, and an underscore label used as a blinking cursor attached to that label. While the field
 * has focus, each input update reads typed characters from InputDirector under "EvilGuiText_" plus
 * the component name and edits text through applyInput. The same update raises onUpArrow,
 * onDownArrow and onPressEnter events. Focus is claimed and released under that same key, and the
 * cursor blinks through tm while focused and is hidden otherwise.
 */
using UnityEngine;

public class EvilGuiText : EvilGuiComponent
{
    public EvilGuiPanel panelScript;
    public EvilGuiLabel labelScript;
    public EvilGuiLabel cursorScript;

    /// <summary>
    /// The timer that alternates cursorUp and cursorDown while the field has focus; it is created
    /// in create.
    /// </summary>
    public TimedExecution tm;
    public string text = string.Empty;
    /// <summary>
    /// Typed characters are dropped once text has reached this length.
    /// </summary>
    public int maxChars = 100;

    /// <summary>
    /// for the cursor
    /// </summary>
    public TextMesh textmesh;

    /// <summary>
    /// create a text field
    /// </summary>
    public static EvilGuiText create(string name,string labeltext,float x,float y,float w, float h)
    {
        return create(name,labeltext,x,y,w,h,null, EvilGuiComponent.Align.Top,EvilGuiComponent.Align.Left);
    }

    public static EvilGuiText create(string name,string labeltext,float x,float y,float w, float h,EvilGuiComponent parentComponent)
    {
        return create(name,labeltext,x,y,w,h,parentComponent, EvilGuiComponent.Align.Top,EvilGuiComponent.Align.Left);
    }

    public static EvilGuiText create(string name,string labeltext,float x,float y,float w, float h,EvilGuiComponent parentComponent, EvilGuiComponent.Align verticalAlign, EvilGuiComponent.Align horizontalAlign)
    {
        GameObject comp_gameobject = new GameObject();

        EvilGui gui = EvilGui.instance();
        EvilGuiText newComponent = comp_gameobject.AddComponent<EvilGuiText>();

        // create the component name
        newComponent.setName(name);
        newComponent.attachTransform = newComponent.transform;
        newComponent.register(parentComponent);
        newComponent.gatherClicks = true;// we gather our own clicks, since the panel is empty


        // Padding and alignment for the label and the cursor come from the normal state of the
        // EvilGuiText skin.
        EvilGuiSkin skin = gui.getSkin("EvilGuiText");
        // create the frame	
        newComponent.panelScript = EvilGuiPanel.create(name + "_frame",0,0, w,h,newComponent, EvilGuiComponent.Align.Top,EvilGuiComponent.Align.Left);
        newComponent.panelScript.gatherClicks = false;

        // create the label	
        newComponent.labelScript = EvilGuiLabel.create(name + "_label",labeltext,skin.normal.textHorizontalPadding,skin.normal.textVerticalPadding,newComponent.panelScript,skin.normal.textVerticalAlign,skin.normal.textHorizontalAlign);
        newComponent.labelScript.gatherClicks = false;
        newComponent.labelScript.setSkin("EvilGuiText");
        newComponent.labelScript.setAlignment(EvilGuiComponent.Align.Middle, EvilGuiComponent.Align.Left);

        // The cursor is a child of the label, offset left by the padding and aligned bottom right,
        // so it is placed relative to the label.
        newComponent.cursorScript = EvilGuiLabel.create(name + "_label_cursor","_",(float)(-skin.normal.textHorizontalPadding),skin.normal.textVerticalPadding,newComponent.labelScript);
        newComponent.cursorScript.gatherClicks = false;
        newComponent.cursorScript.setSkin("EvilGuiText");
        newComponent.cursorScript.setAlignment(EvilGuiComponent.Align.Bottom, EvilGuiComponent.Align.Right);

        newComponent.evilgui = gui;

        // Geometry and alignment are assigned only after the children exist and the field is
        // registered.
        newComponent.w = w;
        newComponent.h = h;
        newComponent.x = x;
        newComponent.y = y;
        newComponent.verticalAlign = verticalAlign;
        newComponent.horizontalAlign = horizontalAlign;
        newComponent.tm = new TimedExecution();
        return newComponent;
    }

    public override void onSkinChange(string skinName)
    {
        labelScript.setSkin(skinName);
        panelScript.setSkin(skinName);
        cursorScript.setSkin(skinName);
        cursorScript.setAlignment(EvilGuiComponent.Align.Bottom,EvilGuiComponent.Align.Right);
        // Reapplies the negative padding offset used in create, taken from the cursor's new skin.
        cursorScript.x = -cursorScript.skin.normal.textHorizontalPadding;
    }

    public string getText()
    {
        return text;
    }

    public void setText(string _text)
    {
        labelScript.setText(_text);
        text = _text;
        // Whitespace-only text counts as blank here too; the label's sizes are zeroed for it, and
        // the cursor is placed relative to the label.
        if(_text.Trim() == string.Empty)
        {
            labelScript.w = 0;
            labelScript.rw = 0;
        }
        refresh();
    }

    public override void onInputUpdate()
    {
        if (hasfocus)
        {
            // Every keyboard read uses the key that _onFocus claimed with InputDirector.
            string result = InputDirector.getInputString("EvilGuiText_" + name);
			
			if (InputDirector.getKeyUp("EvilGuiText_" + name, KeyCode.UpArrow))
			{
				dispatchEvent("onUpArrow", Vector3.zero, this);				
			}
				
			if (InputDirector.getKeyUp("EvilGuiText_" + name, KeyCode.DownArrow))
			{
				dispatchEvent("onDownArrow", Vector3.zero, this);				
			}
			
			
            if ((result != null) && (result.Length > 0))
            {
                // text is edited in place through ref and then pushed to the label.
                applyInput(ref text, result);
                result = string.Empty;
                labelScript.setText(text);
                refresh();
            }
            tm.ToggleEvery(500, Time.deltaTime, cursorUp, cursorDown);
        }
        else
        {
            // A field without focus keeps its cursor hidden.
            cursorDown();
        }
    }
	
    protected override void _onFocus()
    {
        InputDirector.getFocus("EvilGuiText_" + name);
    }
	
    protected override void _onLostFocus()
    {
        InputDirector.releaseFocus("EvilGuiText_" + name);
    }
	
	/// <summary>
	/// These wrappers only release or claim the InputDirector focus key for this field.
	/// </summary>
	public void unsetFocus()
	{
		this._onLostFocus();
	}
	
	public void setFocus()
	{
		this._onFocus();
	}
	
	private void cursorUp()
	{
		cursorScript.GetComponent<Renderer>().material.color = actualState.textColor;
	}

	private void cursorDown()
	{
		// Alpha 0 hides the cursor while leaving its material in place.
		cursorScript.GetComponent<Renderer>().material.color = new Color(actualState.textColor.r,actualState.textColor.g,skin.normal.textColor.b,0);
	}

    /// <summary>
    /// Handles the input one character at a time. Backspace drops the last character, Enter or
    /// Return unfocuses and raises onPressEnter, and any other character is appended while the text
    /// is shorter than maxChars. Delete or tab ends processing at once and drops any later
    /// characters. Example: "ab" with the input "c\bd" becomes "abc", then "ab", then "abd".
    /// </summary>
    protected string applyInput(ref string actual, string input)
    {
		foreach(char Character in input)
        {
            if (Character == (char)KeyCode.Delete)
            {
                return actual;
            }
            else if (Character == '\t')
            {
                return actual;
            }
            else if (Character == '\b')
            {
                if (actual.Length != 0)
                {
                    actual = actual.Substring(0, actual.Length - 1);
                }
            }
            else if ((Character == '\n') || (Character == '\r'))
            {
                // Processing goes on after Enter, so characters that follow it in the same input
                // are still applied.
                unfocus(panelScript);
                dispatchEvent("onPressEnter", Vector3.zero, this);
            }
            else
            {
                if (actual.Length < maxChars)
                {
                    actual = actual + Character;
                }
            }
        }
        return actual;
    }
}
