using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Logic-engine block that plays a run of captions and propagates "end" once the last caption's
/// dialog has closed.
/// </summary>
[System.Serializable]
public class LEBGameDialogSay : LEBlockGameUnitOwned
{
	public LEBGameDialogSay() {}

    /// <summary>
    /// Static, so one value is shared by every instance of this block.
    /// </summary>
    static string lastCaption = string.Empty;
    /// <summary>
    /// Static and shared: also cleared by the choice block's closure; the caption builder and
    /// callbacks read this rather than the local listener.
    /// </summary>
    public static GameUnit lastListenerGu = null;

    public override void setup()
    {
        this.addProperty("Text", LEBlockPropertyType.PTCatalog);
        this.addProperty("TalkToPlayerLead", LEBlockPropertyType.PTBool, false);
        this.addProperty("Skippable", LEBlockPropertyType.PTBool, true);
        this.addProperty("DisableController", LEBlockPropertyType.PTBool, true);
        this.addProperty("Time", LEBlockPropertyType.PTFloat);
        this.addProperty("ImmediateClose", LEBlockPropertyType.PTBool, false);
        this.addProperty("AfterCloseDelay", LEBlockPropertyType.PTFloat, 0f);
        this.addProperty("ManageDialogPause", LEBlockPropertyType.PTBool, false);
        this.addSocket("end", LESocketType.Multiple, null, LESocketMode.Out);
    }
    
    public override bool onActivate()
    {
        this.readGameUnitOwnerFromMessage();
        if (this.getPropertyBool("ManageDialogPause"))
            GamePlayManager.dialogPause(true);
        string line = this.getPropertyString("Text");
        // Text shorter than three characters gets an empty tag and is handled as a sign.
        string speakerTag = line.Length >= 3 ? line.Substring(0, 3) : string.Empty;
        string otherSpeakerTag = string.Empty;
        bool otherSpeakerIsPlayer;
        // [G] segments end up flagged focusOnPlayer true and [N] segments false, whichever speaker
        // leads.
        if (speakerTag == "[G]")
        {
            otherSpeakerTag = "[N]";
            otherSpeakerIsPlayer = true;
            line = line.Remove(0, 3);
        }
        else if (speakerTag == "[N]")
        {
            otherSpeakerTag = "[G]";
            otherSpeakerIsPlayer = false;
            line = line.Remove(0, 3);
        }
        else
        {
            // A line without a tag is handled as a sign: [G] leads, and the "[NT]" prefix gives
            // the first caption a Talking expression while the text itself stays whole.
            speakerTag = "[G]";
            otherSpeakerTag = "[N]";
            otherSpeakerIsPlayer = true;
            line = "[NT]" + line;// it's a sign, force nothing tag and use the text.
            Debug.LogWarning("Speaker Tag Not Found in Dialog " + this.getPropertyCatalog("Text") + " (define [G] or [N]!). Assuming it's a Sign");
        }

        // Example: "[G]Hi[N]Yo" becomes the single block "Hi[N]Yo", split below into lead turn
        // "Hi" and reply turn "Yo".
        string[] blocks = line.Split(new string[]{speakerTag}, StringSplitOptions.None);

        List<DialogCaption> captions = new List<DialogCaption>();

        // Any open dialog is destroyed now; the replacement is only created when the first
        // caption's easing starts.
        if (GameDialog.currentDialog != null)
            GameDialog.currentDialog.destroy();

        GameUnit listenerGu = null;
        // If the sender is not found, listenerGu stays null and lastListenerGu keeps its earlier
        // value.
        if (this.getPropertyBool("TalkToPlayerLead"))
        {
            listenerGu = (GamePlayManager.Self.getGameplay() as BelsalorGameplay).getLeaderPlayerGU();
            lastListenerGu = listenerGu;
        }
        else
        {
            object a = parentState.activeParam;
            if (a is MDMessage)
            {
                int snd = ((MDMessage)a).sender;
                if (MessageDispatcher.units.ContainsKey(snd))
                {
                    listenerGu = (GameUnit)MessageDispatcher.units[snd];
                    if (listenerGu != null)
                    {
                        lastListenerGu = listenerGu;
                    }
                    else
                    {
                        listenerGu = null;
                        lastListenerGu = listenerGu;
                    }
                }
            }
        }

        for (int i = 0; i < blocks.Length; i++)
        {
            // Only turns[0] and turns[1] are read; further segments in one block are not shown.
            string[] turns = blocks[i].Split(new string[] { otherSpeakerTag }, StringSplitOptions.None);
            // [P] breaks one turn into several consecutive captions by the same speaker.
            string[] captionDatas = turns[0].Split(new string[] { "[P]" }, StringSplitOptions.None);
            foreach (string captionData in captionDatas)
            {
                this.addDialogCaption(ref captions, captionData, lastListenerGu, otherSpeakerIsPlayer);
            }
            if (turns.Length > 1)
            {
                captionDatas = turns[1].Split(new string[] { "[P]" }, StringSplitOptions.None);
                foreach (string captionData in captionDatas)
                {
                    this.addDialogCaption(ref captions, captionData, lastListenerGu, !otherSpeakerIsPlayer);
                }
            }
        }

        DialogCaption[] lines = captions.ToArray();

        int currentI = 0;
        Easing easing = null;
        // A positive Time makes each caption advance by itself; zero, negative or click-to-advance
        // makes it wait for Skip.
        float dur = this.getPropertyFloat("Time");
        if (dur <= 0.0 || GameOptions.Self.clickToAdvanceDialogs)
            dur = float.PositiveInfinity;

        GameUnit npcTalkerGU = (this.parentState.parentGraph.myEngine as GameUnitConnector).gameUnit;
        string npcTalker = npcTalkerGU.gameUnitID;
        // Signs, like the dummy engine, show no talker name or portrait.
        if (npcTalker == "LogicEngineDummy" || npcTalkerGU.isTagged("sign"))
        {
            npcTalkerGU = null;
            npcTalker = null;
        }

        // start npc interacting
        if (npcTalkerGU != null && listenerGu != null)
        {
            // Both units must have a CharacterController component.
            npcTalkerGU.gameObject.GetComponent<CharacterController>().setDirectionToFaceTarget(listenerGu.gameObject.transform.position);
            listenerGu.gameObject.GetComponent<CharacterController>().setDirectionToFaceTarget(npcTalkerGU.gameObject.transform.position);
        }

        // One easing per caption, queued in order; setup runs in the start callback and the index
        // advances in the complete callback.
        for (int i = 0; i < lines.Length; i++)
        {
            Easing prev = easing;
            easing = Easing.easeFloat(0, 1, dur, EasingType.Linear, "dialogs", RenderTimerType.UnityUpdate)
                .setOnEasingProgressFloat((es, val) =>
                {
                    if ((es.elapsed >= GameOptions.Self.dialogSkipMinTime) && GameDialog.currentDialog.ownerPlayerEntity.playerRewiredInput.GetButtonDown("Skip") && !GamePlayManager.gamePaused)
                    {
                        // The first Skip fills the caption; when quickFillCaption returns false,
                        // setting easeTime to 0 ends this caption so the queued one starts.
                        if (!GameDialog.currentDialog.quickFillCaption())
                        {
                            es.easeTime = 0;
                        }
                    }
                })
                .setOnEasingStart((es) =>
                {
                    string lastListenerId = string.Empty;
                    if (lastListenerGu != null)
                    {
                        lastListenerId = lastListenerGu.gameUnitID;
                    }
                    // The first caption creates the dialog that replaces the destroyed one.
                    if (currentI == 0)
                        GameDialog.currentDialog = new GameDialog();

                    GamePlayManager.PlayerEntity ownerPE;
                    // With no listener, the lead player's entity owns the dialog and its Skip
                    // input.
                    if (listenerGu != null)
                    {
                        ownerPE = listenerGu.connector.GetComponent<PlayerController>().playerEntity;
                    }
                    else
                    {
                        ownerPE = (GamePlayManager.Self.getGameplay() as BelsalorGameplay).getLeaderPlayerPC().playerEntity;
                    }
                    GameDialog.currentDialog.ownerPlayerEntity = ownerPE;
                    GameDialog.currentDialog.setCaptionAndImages(npcTalker, lastListenerId, lines[currentI].focusOnPlayer, lines[currentI].content);
                    GameDialog.currentDialog.draw();
                    // The two expressions are passed in swapped order depending on which side has
                    // focus.
                    if (lines[currentI].focusOnPlayer)
                        GameDialog.currentDialog.setCharGuiGUs(lastListenerGu, npcTalkerGU, lines[currentI].talkerExpression, lines[currentI].listenerExpression);
                    else
                        GameDialog.currentDialog.setCharGuiGUs(lastListenerGu, npcTalkerGU, lines[currentI].listenerExpression, lines[currentI].talkerExpression);
                })
                .setOnEasingComplete((es) =>
                {
                    currentI++;
                    // Closure runs only after the last caption completes.
                    if (currentI == lines.Length && GameDialog.currentDialog != null)
                    {
                        this.dialogClosure();
                    }
                    else if (currentI == lines.Length)
                    {
                        this.dialogClosure();
                    }
                });
            if (prev != null) { prev.queueEasing(easing); }
        }

        // Split always yields at least one element, so lines is never empty here.
        LEBGameDialogSay.lastCaption = lines[lines.Length - 1].content;

        return false;
    }

    void dialogClosure()
    {
        // Cleared so a later dialog whose sender cannot be resolved does not reuse this listener.
        lastListenerGu = null;
        // Nothing propagates and the pause is not released when no dialog is open.
        if (GameDialog.currentDialog != null)
        {
            if (this.getPropertyBool("ImmediateClose"))
            {
                GameDialog.currentDialog.closeImmediate();
                this.dialogClosureWait();
            }
            else
            {
                GameDialog.currentDialog.close()
                    .setOnEasingComplete((es) =>
                    {
                        this.dialogClosureWait();
                    }
                );
            }
        }
    }

    /// <summary>
    /// The pause is released only just before "end" fires, after any AfterCloseDelay.
    /// </summary>
    void dialogClosureWait()
    {
        float delay = this.getPropertyFloat("AfterCloseDelay");
        if (delay > 0.0)
        {
            Easing.easeFloat(0, 1, delay, EasingType.Linear, "dialogs", RenderTimerType.UnityUpdate)
                .setOnEasingComplete((es) =>
                    {
                        if (this.getPropertyBool("ManageDialogPause"))
                            GamePlayManager.dialogPause(false);
                        this.propagate("end", false, null);
                    }
            );
        }
        else
        {
            if (this.getPropertyBool("ManageDialogPause"))
                GamePlayManager.dialogPause(false);
            this.propagate("end", false, null);
        }
    }

	public override string stringInfo()
    {
		return "Say: " + this.getPropertyString("Text");
	}

    /// <summary>
    /// Substitutes [PLAYER], resolves [#ITA] by gender, and strips leading expression tags, e.g.
    /// "[AT][NS]Hi" gives "Hi", AngryTalking and IdleSilent.
    /// </summary>
    void addDialogCaption(ref List<DialogCaption> lines, string unPolishedText, GameUnit playerGameUnit, bool isPlayerTalking)
    {
        // A null unit falls back to the lead player.
        if (playerGameUnit == null)
            playerGameUnit = (GamePlayManager.Self.getGameplay() as BelsalorGameplay).getLeaderPlayerGU();

        string text = unPolishedText.Replace("[PLAYER]", TorletraGameUnitExtension.getStoryName(playerGameUnit, false));
        if (TorletraGameUnitExtension.isFemale(playerGameUnit))
        {
            // Only these four letter forms change for a female player; the male branch removes
            // every marker.
            text = text.Replace("o[#ITA]", "a");
            text = text.Replace("O[#ITA]", "A");
            text = text.Replace("n[#ITA]", "n'");
            text = text.Replace("N[#ITA]", "N'");
        }
        else
        {
            text = text.Replace("[#ITA]", string.Empty);
        }

        bool hasTalkerTag = false;
        bool hasListenerTag = false;
        CharacterPortraitAnimator.CharacterExpression talkerExpression = CharacterPortraitAnimator.CharacterExpression.IdleSilent;
        // Characters 0 to 3 hold the talker tag and 4 to 7 the listener tag; each missing tag
        // defaults to IdleSilent.
        if (text.Length >= 4)
        {
            CharacterPortraitAnimator.CharacterExpression? found = this.tagToCharExpression(text.Substring(0, 4));
            if (found.HasValue)
            {
                hasTalkerTag = true;
                talkerExpression = found.Value;
            }
        }
        CharacterPortraitAnimator.CharacterExpression listenerExpression = CharacterPortraitAnimator.CharacterExpression.IdleSilent;
        if (text.Length >= 8)
        {
            CharacterPortraitAnimator.CharacterExpression? found = this.tagToCharExpression(text.Substring(4, 4));
            if (found.HasValue)
            {
                hasListenerTag = true;
                listenerExpression = found.Value;
            }
        }
        if (hasTalkerTag)
            text = text.Remove(0, 4);
        if (hasListenerTag)
            text = text.Remove(0, 4);

        lines.Add(new DialogCaption(text, isPlayerTalking, talkerExpression, listenerExpression));
    }

    /// <summary>
    /// Returns null for unknown tags, so untagged text is left intact.
    /// </summary>
    CharacterPortraitAnimator.CharacterExpression? tagToCharExpression(string tag)
    {
        switch (tag)
        {
            case "[NS]": return CharacterPortraitAnimator.CharacterExpression.IdleSilent;
            case "[NT]": return CharacterPortraitAnimator.CharacterExpression.Talking;
            case "[AS]": return CharacterPortraitAnimator.CharacterExpression.AngrySilent;
            case "[AT]": return CharacterPortraitAnimator.CharacterExpression.AngryTalking;
            case "[FS]": return CharacterPortraitAnimator.CharacterExpression.ScaredSilent;
            case "[FT]": return CharacterPortraitAnimator.CharacterExpression.ScaredTalking;
            case "[SS]": return CharacterPortraitAnimator.CharacterExpression.SadSilent;
            case "[ST]": return CharacterPortraitAnimator.CharacterExpression.SadTalking;
            default: return null;
        }
    }
}
