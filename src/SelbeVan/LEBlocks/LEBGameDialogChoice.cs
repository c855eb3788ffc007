/*
 * Logic-engine block that shows a scripted dialog ending in a two-answer choice, then fires
 * SelectedYes or SelectedNo depending on the answer picked. onActivate parses the Text catalog
 * string into DialogCaption entries through addDialogCaption and picks the listener and NPC
 * talker. It then builds a chain of queued easings, one per caption, each drawing its caption when
 * it starts. Either answer goes through dialogClosure and dialogClosureWait, which close the
 * dialog, wait AfterCloseDelay and propagate. With ManageDialogPause set, the dialog pause is
 * switched on at activation and off just before propagating, or on a parse failure.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class LEBGameDialogChoice : LEBlockGameUnitOwned
{
	public LEBGameDialogChoice() {}

    /// <summary>
    /// Holds the content of the last caption built by onActivate.
    /// </summary>
    static string lastCaption = string.Empty;
    /// <summary>
    /// Shared by all instances: the listener set by the most recent activation that resolved a
    /// sender or used the lead player. Captions and portraits read this rather than the local
    /// listener, so an activation that resolves none reuses the earlier value.
    /// </summary>
    public static GameUnit lastListenerGu = null;

    /// <summary>
    /// Text must begin with [G] or [N]; SelectedYes and SelectedNo are the outputs for a caption's
    /// first and second answer.
    /// </summary>
    public override void setup()
    {
        this.addProperty("Text", LEBlockPropertyType.PTCatalog);
        this.addProperty("TalkToPlayerLead", LEBlockPropertyType.PTBool, false);
        this.addProperty("DisableController", LEBlockPropertyType.PTBool, true);
        this.addProperty("ImmediateClose", LEBlockPropertyType.PTBool, false);
        this.addProperty("AfterCloseDelay", LEBlockPropertyType.PTFloat, 0f);
        this.addProperty("ManageDialogPause", LEBlockPropertyType.PTBool, false);
        this.addSocket("SelectedYes", LESocketType.Multiple, null, LESocketMode.Out);
        this.addSocket("SelectedNo", LESocketType.Multiple, null, LESocketMode.Out);
    }
    
    public override bool onActivate()
    {
        // Records the message sender as owner, so the later propagate sends an MDMessage from it.
        this.readGameUnitOwnerFromMessage();
        if (this.getPropertyBool("ManageDialogPause"))
            GamePlayManager.dialogPause(true);
        string line = this.getPropertyString("Text");
        // The first three characters name the opening speaker; text shorter than that yields an
        // empty tag and falls to the error branch.
        string speakerTag = line.Length >= 3 ? line.Substring(0, 3) : string.Empty;
        string otherSpeakerTag = string.Empty;
        bool otherSpeakerIsPlayer;
        // Lines under [G] are built with focusOnPlayer true and lines under [N] with false,
        // whichever tag opens the text.
        if (speakerTag == "[G]")
        {
            otherSpeakerTag = "[N]";
            otherSpeakerIsPlayer = true;
        }
        else if (speakerTag == "[N]")
        {
            otherSpeakerTag = "[G]";
            otherSpeakerIsPlayer = false;
        }
        else
        {
            // The activation ends without any dialog, and a dialog pause set above is undone
            // first.
            Debug.LogError("Speaker Tag Not Found in Dialog " + this.getPropertyCatalog("Text") + ", define [G] or [N]!");
            if (this.getPropertyBool("ManageDialogPause"))
                GamePlayManager.dialogPause(false);
            return false;
        }

        line = line.Remove(0, 3);
        // Example: "[N]Hi[P]Well?[G]Sure" leaves one block "Hi[P]Well?[G]Sure"; splitting it by
        // [G] gives "Hi[P]Well?" and "Sure", which yield captions Hi and Well? (focusOnPlayer
        // false), then Sure (true).
        string[] blocks = line.Split(new string[] { speakerTag }, StringSplitOptions.None);

        List<DialogCaption> captions = new List<DialogCaption>();

        // Any dialog still open is destroyed; the new one is created when the first caption easing
        // starts.
        if (GameDialog.currentDialog != null)
            GameDialog.currentDialog.destroy();

        GameUnit listenerGu = null;
        if (this.getPropertyBool("TalkToPlayerLead"))
        {
            listenerGu = (GamePlayManager.Self.getGameplay() as BelsalorGameplay).getLeaderPlayerGU();
            lastListenerGu = listenerGu;
        }
        else
        {
            // Otherwise the listener is the message sender; if the sender is unknown, listenerGu
            // stays null and lastListenerGu keeps its earlier value.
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
            // Only the first two segments are read: the opening speaker's lines, then the reply.
            string[] turns = blocks[i].Split(new string[] { otherSpeakerTag }, StringSplitOptions.None);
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

        // captions is never empty, because Split returns at least one element, so
        // lines[lines.Length - 1] below always exists.
        DialogCaption[] lines = captions.ToArray();

        int currentI = 0;
        Easing easing = null;
        // Infinite duration, so a caption easing does not end by time; only the answer callbacks
        // below change its easeTime.
        float dur = float.PositiveInfinity;

        GameUnit npcTalkerGU = (this.parentState.parentGraph.myEngine as GameUnitConnector).gameUnit;
        string npcTalker = npcTalkerGU.gameUnitID;
        // A unit with this ID counts as no NPC: no talker name or unit is passed, and nobody is
        // turned to face anyone.
        if (npcTalker == "LogicEngineDummy")
        {
            npcTalkerGU = null;
            npcTalker = null;
        }

        // start npc interacting
        if (npcTalkerGU != null && listenerGu != null)
        {
            npcTalkerGU.gameObject.GetComponent<CharacterController>().setDirectionToFaceTarget(listenerGu.gameObject.transform.position);
            listenerGu.gameObject.GetComponent<CharacterController>().setDirectionToFaceTarget(npcTalkerGU.gameObject.transform.position);
        }

        // One easing per caption, each queued behind the previous, so captions show in order; all
        // the closures share currentI, which each start handler reads and then increments.
        for (int i = 0; i < lines.Length; i++)
        {
            Easing prev = easing;
            easing = Easing.easeFloat(0, 1, dur, EasingType.Linear, "dialogs", RenderTimerType.UnityUpdate)
                .setOnEasingProgressFloat((es, val) =>
                {
                    // Skip only fills in the caption text once dialogSkipMinTime has elapsed and
                    // the game is not paused.
                    if ((es.elapsed >= GameOptions.Self.dialogSkipMinTime) && GameDialog.currentDialog.ownerPlayerEntity.playerRewiredInput.GetButtonDown("Skip") && !GamePlayManager.gamePaused)
                    {
                        GameDialog.currentDialog.quickFillCaption();
                    }
                })
                .setOnEasingStart((es) =>
                {
                    string lastListenerId = string.Empty;
                    if (lastListenerGu != null)
                    {
                        lastListenerId = lastListenerGu.gameUnitID;
                    }
                    // The first caption creates the GameDialog; later captions reuse it.
                    if (currentI == 0)
                        GameDialog.currentDialog = new GameDialog();

                    GamePlayManager.PlayerEntity ownerPE;
                    // Input owner is the listener's player entity, which needs a PlayerController
                    // on its connector, or the lead player's when there is no listener.
                    if (listenerGu != null)
                    {
                        ownerPE = listenerGu.connector.GetComponent<PlayerController>().playerEntity;
                    } else {
                        ownerPE = (GamePlayManager.Self.getGameplay() as BelsalorGameplay).getLeaderPlayerPC().playerEntity;
                    }
                    GameDialog.currentDialog.ownerPlayerEntity = ownerPE;
                    // Caption content must read text[1]first answer[2]second answer; e.g.
                    // "Go?[1]Yes[2]No" gives text Go? and answers Yes and No. cmp[1] and
                    // allActions[1] are indexed without checks.
                    string[] cmp = lines[currentI].content.Split(new string[] { "[1]" }, StringSplitOptions.None);
                    string[] allActions = cmp[1].Split(new string[] { "[2]" }, StringSplitOptions.None);
                    string text = cmp[0];
                    string prAnswer = allActions[0];
                    string neAnswer = allActions[1];
                    
                    GameDialog.currentDialog.setCaptionAndImages(npcTalker, lastListenerId, lines[currentI].focusOnPlayer, text);
                    // Either answer sets this caption easing's easeTime to 0 and closes through
                    // dialogClosure with its socket name.
                    GameDialog.currentDialog.addAnswer(prAnswer, () =>
                    {
                        es.easeTime = 0;
                        this.dialogClosure("SelectedYes");
                    });
                    GameDialog.currentDialog.addAnswer(neAnswer, () =>
                    {
                        es.easeTime = 0;
                        this.dialogClosure("SelectedNo");
                    });
                    GameDialog.currentDialog.draw();
                    // Unit order stays fixed; the talker expression is passed first when
                    // focusOnPlayer is set and second otherwise.
                    if (lines[currentI].focusOnPlayer)
                        GameDialog.currentDialog.setCharGuiGUs(lastListenerGu, npcTalkerGU, lines[currentI].talkerExpression, lines[currentI].listenerExpression);
                    else
                        GameDialog.currentDialog.setCharGuiGUs(lastListenerGu, npcTalkerGU, lines[currentI].listenerExpression, lines[currentI].talkerExpression);
                    currentI++;
                });
            if (prev != null) { prev.queueEasing(easing); }
        }
        
        LEBGameDialogChoice.lastCaption = lines[lines.Length - 1].content;

        // Returns at once; the block continues from the easing and answer callbacks.
        return false;
    }

    /// <summary>
    /// Clears LEBGameDialogSay.lastListenerGu, then closes the dialog at once or after its close
    /// easing, and moves on to dialogClosureWait; nothing propagates if no dialog is open.
    /// </summary>
    void dialogClosure(string propagation)
    {
        LEBGameDialogSay.lastListenerGu = null;
        if (GameDialog.currentDialog != null)
        {
            if (this.getPropertyBool("ImmediateClose"))
            {
                GameDialog.currentDialog.closeImmediate();
                this.dialogClosureWait(propagation);
            }
            else
            {
                GameDialog.currentDialog.close()
                    .setOnEasingComplete((es) =>
                    {
                        this.dialogClosureWait(propagation);
                    }
                );
            }
        }
    }

    /// <summary>
    /// For a positive AfterCloseDelay, waits that many seconds on a timer before ending a managed
    /// pause and firing the chosen socket without deactivating the state; a zero or negative delay
    /// does both at once.
    /// </summary>
    void dialogClosureWait(string propagation)
    {
        float delay = this.getPropertyFloat("AfterCloseDelay");
        if (delay > 0.0)
        {
            Easing.easeFloat(0, 1, delay, EasingType.Linear, "dialogs", RenderTimerType.UnityUpdate)
                .setOnEasingComplete((es) =>
                {
                    if (this.getPropertyBool("ManageDialogPause"))
                        GamePlayManager.dialogPause(false);
                    this.propagate(propagation, false, null);
                }
            );
        }
        else
        {
            if (this.getPropertyBool("ManageDialogPause"))
                GamePlayManager.dialogPause(false);
            this.propagate(propagation, false, null);
        }
    }

	public override string stringInfo()
    {
		return "Question: " + this.getPropertyString("Text");
	}

    /// <summary>
    /// Fills [PLAYER] with the story name of the given unit, or of the lead player when it is null,
    /// resolves the [#ITA] markers by that unit's gender, strips expression tags and appends the
    /// caption.
    /// </summary>
    void addDialogCaption(ref List<DialogCaption> lines, string unPolishedText, GameUnit playerGameUnit, bool isPlayerTalking)
    {
        if (playerGameUnit == null)
            playerGameUnit = (GamePlayManager.Self.getGameplay() as BelsalorGameplay).getLeaderPlayerGU();

        string text = unPolishedText.Replace("[PLAYER]", TorletraGameUnitExtension.getStoryName(playerGameUnit, false));
        // For a female unit a marked o/O becomes a/A and n/N gains an apostrophe; otherwise the
        // marker is just removed, so "xo[#ITA]" becomes "xa" or "xo".
        if (TorletraGameUnitExtension.isFemale(playerGameUnit))
        {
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
        // An optional talker tag sits in the first four characters and a listener tag in the next
        // four; e.g. "[AT][FS]Stop!" gives AngryTalking, ScaredSilent and text "Stop!". Missing
        // tags leave IdleSilent.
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
    /// Maps the eight four-character expression tags; any other string gives null, meaning no tag.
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
