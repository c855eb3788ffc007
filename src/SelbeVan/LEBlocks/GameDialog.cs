/*
 * Shows a dialog box built from a prefab under the GUI root and types its caption in with a linear
 * float easing in the "dialogs" easing group. The caption, portrait names and answers are set
 * first with setCaptionAndImages and addAnswer, and none of them is shown until draw. draw creates
 * the box on its first call, finds its caption label and portraits, and then starts typing and
 * builds the answer menu. setCharGuiGUs needs the portraits that draw finds, and close or destroy
 * tears everything down and clears currentDialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The dialog box of a conversation between a player and an npc (or a sign): the caption is typed in
/// letter by letter, the two portraits show who is talking and how, and the answers, if any, are a
/// menu the owner player picks from. Only one is open at a time: GameDialog.currentDialog.
/// </summary>
public class GameDialog
{
    /// <summary>
    /// Cleared by clearDialogs, and by close or destroy when it still points at the dialog being
    /// closed.
    /// </summary>
    public static GameDialog currentDialog;

    public GamePlayManager.PlayerEntity ownerPlayerEntity;

    /// <summary>
    /// Sets the typing time: an 80-letter caption at 40 letters a second types in 2 seconds.
    /// </summary>
    public float charactersPerSecond = 40f;

    private const string prefabPath = "GuiPrefabs/GameDialogGui";
    private const string easingGroup = "dialogs";

    private GameObject gui;
    private UILabel captionLabel;
    private GUICharacterPortrait playerPortrait;
    private GUICharacterPortrait npcPortrait;
    private SimpleGameMenu answersMenu;

    private string npcTalker;
    private string listener;
    private bool focusOnPlayer;
    private string caption = string.Empty;
    /// <summary>
    /// How many leading letters of the caption the label shows; showCharacters keeps it within
    /// 0..caption.Length.
    /// </summary>
    private int shownCharacters;
    /// <summary>
    /// The running typing easing, or null when the caption is whole or typing was stopped.
    /// </summary>
    private Easing typing;

    private List<string> answerTexts = new List<string>();
    private List<Action> answerActions = new List<Action>();

    public static void clearDialogs()
    {
        if (currentDialog != null)
            currentDialog.destroy();
        currentDialog = null;
    }

    public void setCaptionAndImages(string _npcTalker, string _listener, bool _focusOnPlayer, string text)
    {
        npcTalker = _npcTalker;
        listener = _listener;
        focusOnPlayer = _focusOnPlayer;
        caption = text ?? string.Empty;
        // Resetting to 0 makes the next draw type the new caption from its first letter.
        shownCharacters = 0;
        // a new caption comes with its own answers
        answerTexts.Clear();
        answerActions.Clear();
    }

    public void addAnswer(string text, Action onSelected)
    {
        answerTexts.Add(text);
        answerActions.Add(onSelected);
    }

    /// <summary>
    /// Opens the box (or refreshes it) with the current caption, portraits and answers.
    /// </summary>
    public void draw()
    {
        if (gui == null)
        {
            // Only the first draw instantiates the prefab; later draws reuse it and the children
            // found here.
            gui = NGUITools.AddChild(GameOptions.Self.GuiRoot, (GameObject)Resources.Load(prefabPath));
            captionLabel = findChild<UILabel>("Caption");
            playerPortrait = findChild<GUICharacterPortrait>("PlayerPortrait");
            npcPortrait = findChild<GUICharacterPortrait>("NpcPortrait");
        }

        setPortrait(playerPortrait, listener, focusOnPlayer);
        setPortrait(npcPortrait, npcTalker, !focusOnPlayer);

        // Typing resumes from shownCharacters, so a redraw without a new caption does not type the
        // caption again.
        startTyping();
        drawAnswers();
    }

    /// <summary>
    /// Shows the whole caption at once. Returns false when it was already whole.
    /// </summary>
    public bool quickFillCaption()
    {
        if (shownCharacters >= caption.Length)
            return false;
        // The easing is stopped first so that no later progress callback can write a shorter count
        // over the whole caption.
        if (typing != null)
            typing.clear();
        typing = null;
        showCharacters(caption.Length);
        return true;
    }

    /// <summary>
    /// Before the first draw both portraits are null, and linkPortrait then does nothing.
    /// </summary>
    public void setCharGuiGUs(GameUnit playerGu, GameUnit npcGu, CharacterPortraitAnimator.CharacterExpression playerExpression, CharacterPortraitAnimator.CharacterExpression npcExpression)
    {
        linkPortrait(playerPortrait, playerGu, playerExpression);
        linkPortrait(npcPortrait, npcGu, npcExpression);
    }

    /// <summary>
    /// Fades the box out, then destroys it.
    /// </summary>
    public Easing close()
    {
        // Clearing currentDialog at once means clearDialogs no longer reaches this dialog while it
        // fades out.
        if (currentDialog == this)
            currentDialog = null;
        destroyAnswers();
        UIWidget widget = gui != null ? gui.GetComponent<UIWidget>() : null;
        // The fade starts from the box's current alpha; without a widget it still runs its 0.25
        // seconds and then destroys.
        float from = widget != null ? widget.alpha : 1f;
        return Easing.easeFloat(from, 0f, 0.25f, EasingType.OutCubic, easingGroup, RenderTimerType.UnityUpdate)
            .setOnEasingProgressFloat((es, val) =>
            {
                if (widget != null)
                    widget.alpha = val;
            })
            .setOnEasingComplete((es) =>
            {
                destroy();
            });
    }

    public void closeImmediate()
    {
        destroy();
    }

    public void destroy()
    {
        if (currentDialog == this)
            currentDialog = null;
        // Stopping typing here keeps its callbacks from updating the caption after the box is
        // gone.
        if (typing != null)
            typing.clear();
        typing = null;
        destroyAnswers();
        if (gui != null)
            GameObject.Destroy(gui);
        gui = null;
    }

    private void startTyping()
    {
        if (typing != null)
            typing.clear();
        typing = null;
        showCharacters(shownCharacters);
        if (shownCharacters >= caption.Length)
            return;
        // Duration is the remaining letters over the speed: 50 letters with 10 shown at 40 per
        // second gives 1 second, and val runs from 10 to 50, floored to a count.
        typing = Easing.easeFloat(shownCharacters, caption.Length, (caption.Length - shownCharacters) / charactersPerSecond, EasingType.Linear, easingGroup, RenderTimerType.UnityUpdate)
            .setOnEasingProgressFloat((es, val) =>
            {
                showCharacters(Mathf.FloorToInt(val));
            })
            .setOnEasingComplete((es) =>
            {
                // Sets the whole caption and nulls typing, so a later quickFillCaption returns
                // false.
                showCharacters(caption.Length);
                typing = null;
            });
    }

    private void showCharacters(int count)
    {
        shownCharacters = Mathf.Clamp(count, 0, caption.Length);
        if (captionLabel != null)
            captionLabel.text = caption.Substring(0, shownCharacters);
    }

    private void drawAnswers()
    {
        destroyAnswers();
        if (answerTexts.Count == 0)
            return;
        List<GameMenuButton> buttons = new List<GameMenuButton>();
        for (int i = 0; i < answerTexts.Count; i++)
        {
            // The action is copied per pass because every lambda would share the single loop
            // variable i, which ends at Count.
            Action onSelected = answerActions[i];
            buttons.Add(new GameMenuButton(answerTexts[i], (GameObject sender) =>
            {
                // one choice only: the menu goes away before the answer is acted on
                destroyAnswers();
                if (onSelected != null)
                    onSelected();
            }, null, "confirm"));
        }
        // The menu is created for ownerPlayerEntity, the player who picks the answer.
        answersMenu = SimpleGameMenu.createSimpleMenu("GameDialogAnswers", buttons, ownerPlayerEntity);
    }

    private void destroyAnswers()
    {
        if (answersMenu != null)
            answersMenu.destroy();
        answersMenu = null;
    }

    private void setPortrait(GUICharacterPortrait portrait, string character, bool talking)
    {
        if (portrait == null)
            return;
        // The portrait is hidden when no character name is given.
        portrait.gameObject.SetActive(!character.IsNullOrEmpty());
        if (character.IsNullOrEmpty())
            return;
        portrait.character = character;
        UIWidget widget = portrait.GetComponent<UIWidget>();
        if (widget != null)
            widget.color = talking ? Color.white : Color.gray;
    }

    private void linkPortrait(GUICharacterPortrait portrait, GameUnit gu, CharacterPortraitAnimator.CharacterExpression expression)
    {
        if (portrait == null || gu == null)
            return;
        CharacterPreset preset = gu.gameObject.GetComponent<CharacterPreset>();
        if (preset != null)
            portrait.linkCharacterPreset(preset);
        portrait.setCharacterDialogExpression(expression);
        if (portrait.characterAnimator != null)
            portrait.characterAnimator.setExpression(expression, true);
    }

    private T findChild<T>(string childName) where T : Component
    {
        // Inactive children are searched too; the first one with a matching name wins, and null
        // comes back when none matches.
        foreach (T cmp in gui.GetComponentsInChildren<T>(true))
        {
            if (cmp.name == childName)
                return cmp;
        }
        return null;
    }
}
