/*
 * Drives a character's body Animator and two head texture sliders for portrait and dialog display.
 * setExpression maps each expression to one talking bool on the Animator plus a head tile. While
 * the expression is a talking one, Update alternates between open and closed mouth tiles at a
 * randomized period. Animator triggers handle spawn, cheer, death and recovery, and
 * onSpawnFinished and onCheerFinished return the face to IdleSilent. Unless isAnimatedPausedGui is
 * set, Start registers the Animator with GamePlayManager, and OnDestroy unregisters it.
 */
using System;
using UnityEngine;

public class CharacterPortraitAnimator : MonoBehaviour
{
    public enum CharacterExpression
    {
        IdleSilent = 0,
        Talking = 1,
        ScaredSilent = 2,
        ScaredTalking = 3,
        SadSilent = 4,
        SadTalking = 5,
        /// <summary>
        /// Implicitly numbered 6 and 7, continuing after SadTalking.
        /// </summary>
        AngrySilent,
        AngryTalking
    }

    private enum BodyExpression
    {
        Idle = 0,
        Talking = 1,
        Scared = 2,
        Sad = 3,
        Angry = 4
    }

    private CharacterExpression currentExpression;
    private Animator _anim;
    private AnimationUvSlider head16;
    private AnimationUvSlider head4Npc;

    /// <summary>
    /// Looks up the Animator on first use and caches it, so it also works for calls made before
    /// Start.
    /// </summary>
    private Animator anim
    {
        get
        {
            if (_anim != null)
            {
                return _anim;
            }
            _anim = gameObject.GetComponent<Animator>();
            return _anim;
        }
    }

    private CharacterPreset preset;

    public bool isAnimatedPausedGui = false;

    private bool talking;
    private float lastFaceChange;
    /// <summary>
    /// 0 while the closed-mouth tile shows and 1 while the open one does; Update flips it on each
    /// face change.
    /// </summary>
    private int faceAnimCounter;
	
    void Awake() {
        // Both head objects are found by exact child name, and head4Npc and head16 are then reused
        // without another lookup.
        head4Npc = UtilityMethods.findFirstChildByName("def_human__headNPC", gameObject).GetComponent<AnimationUvSlider>();
        head16 = UtilityMethods.findFirstChildByName("def_human__head", gameObject).GetComponent<AnimationUvSlider>();
    }

	void Start () {
        if (preset == null)
            preset = GetComponent<CharacterPreset>();
        NPCController npcController = GetComponent<NPCController>();
        if (npcController != null) {
            // Removes the NPCController so it does not act on this character.
            Destroy(npcController);
        }
	    if (!isAnimatedPausedGui)
	    {
            GamePlayManager.registerAnimator(anim);
	    }
	}

    public void setExpression(CharacterExpression expression, bool isDialogFace = false)
    {
        // Dialog faces switch both heads to manual tile control; passing false leaves their
        // current mode unchanged.
        if (isDialogFace)
        {
            if(head4Npc) {
                head4Npc.manualMode = true;
            }
            if(head16) {
                head16.manualMode = true;
            }
        }

        currentExpression = expression;
        // The silent and talking variants of an expression share a head16 tile and differ only in
        // the talking flag, which is what lets Update animate the mouth. For example,
        // ScaredTalking sets the Scared body and tile (2, 3).
        switch (currentExpression)
        {
            case CharacterExpression.IdleSilent:
                setBodyAnimation(BodyExpression.Idle);
                talking = false;
                head16.setManualPosition(0, 2);
                break;
            case CharacterExpression.Talking:
                setBodyAnimation(BodyExpression.Talking);
                talking = true;
                head16.setManualPosition(0, 2);
                break;
            case CharacterExpression.ScaredSilent:
                setBodyAnimation(BodyExpression.Scared);
                talking = false;
                head16.setManualPosition(2, 3);
                break;
            case CharacterExpression.ScaredTalking:
                setBodyAnimation(BodyExpression.Scared);
                talking = true;
                head16.setManualPosition(2, 3);
                break;
            case CharacterExpression.SadSilent:
                setBodyAnimation(BodyExpression.Sad);
                talking = false;
                head16.setManualPosition(0, 3);
                break;
            case CharacterExpression.SadTalking:
                setBodyAnimation(BodyExpression.Sad);
                talking = true;
                head16.setManualPosition(0, 3);
                break;
            case CharacterExpression.AngrySilent:
                setBodyAnimation(BodyExpression.Angry);
                talking = false;
                head16.setManualPosition(2, 2);
                break;
            case CharacterExpression.AngryTalking:
                setBodyAnimation(BodyExpression.Angry);
                talking = true;
                head16.setManualPosition(2, 2);
                break;
        }
        // Every expression puts the NPC head on tile (0, 0), resets the mouth cycle to closed and
        // restarts its timer.
        head4Npc.setManualPosition(0, 0);
        faceAnimCounter = 0;
        lastFaceChange = EvilTimer.time(0);
    }

    void Update()
    {
        // idleType is 1 when the preset item's texture has any name other than "clear", and 0
        // otherwise.
        if (preset.item.sharedMaterial.mainTexture.name != "clear")
        {
            anim.SetFloat("idleType", 1f);
        }
        else
        {
            anim.SetFloat("idleType", 0f);
        }

        // Returns unless talking is set and the time is past the last change plus a random 0.8 to
        // 1.2 times talkAnimPeriod, drawn fresh each frame. With a period of 0.2, the wait falls
        // between 0.16 and 0.24.
        if (!talking || !(EvilTimer.time(0) > lastFaceChange + UnityEngine.Random.Range(GameOptions.Self.talkAnimPeriod * 0.8f, GameOptions.Self.talkAnimPeriod * 1.2f))) return;
        
        lastFaceChange = EvilTimer.time(0);
        // Counter 0 opens the mouth: head16 moves one column right (for example, 2 to 3 for
        // Scared) and head4Npc moves to (1, 0). Silent expressions never reach this point because
        // talking is false.
        if (faceAnimCounter == 0)
        {
            switch (currentExpression)
            {
                case CharacterExpression.Talking:
                    setBodyAnimation(BodyExpression.Talking);
                    talking = true;
                    head16.setManualPosition(1, 2);
                    break;
                case CharacterExpression.ScaredTalking:
                    setBodyAnimation(BodyExpression.Scared);
                    talking = true;
                    head16.setManualPosition(3, 3);
                    break;
                case CharacterExpression.SadTalking:
                    setBodyAnimation(BodyExpression.Sad);
                    talking = true;
                    head16.setManualPosition(1, 3);
                    break;
                case CharacterExpression.AngryTalking:
                    setBodyAnimation(BodyExpression.Angry);
                    talking = true;
                    head16.setManualPosition(3, 2);
                    break;
            }
            head4Npc.setManualPosition(1, 0);
            faceAnimCounter = 1;
        }
        else
        {
            // Counter 1 closes the mouth again, restoring the same tiles setExpression chose.
            switch (currentExpression)
            {
                case CharacterExpression.Talking:
                    setBodyAnimation(BodyExpression.Talking);
                    talking = true;
                    head16.setManualPosition(0, 2);
                    break;
                case CharacterExpression.ScaredTalking:
                    setBodyAnimation(BodyExpression.Scared);
                    talking = true;
                    head16.setManualPosition(2, 3);
                    break;
                case CharacterExpression.SadTalking:
                    setBodyAnimation(BodyExpression.Sad);
                    talking = true;
                    head16.setManualPosition(0, 3);
                    break;
                case CharacterExpression.AngryTalking:
                    setBodyAnimation(BodyExpression.Angry);
                    talking = true;
                    head16.setManualPosition(2, 2);
                    break;
            }
            head4Npc.setManualPosition(0, 0);
            faceAnimCounter = 0;
        }
    }

    public void triggerSpawn()
    {
        // Speed is reset to 1 so the trigger plays at normal rate whatever speed was set before.
        anim.speed = 1f;
        anim.SetTrigger("spawn");
    }

    void onSpawnFinished()
    {
        // Returns to the idle face without changing the heads' manual mode.
        setExpression(CharacterExpression.IdleSilent, false);
    }

    public void triggerCheer()
    {
        anim.speed = 1f;
        anim.SetTrigger("cheer");
    }

    void onCheerFinished()
    {
        setExpression(CharacterExpression.IdleSilent, false);
    }

    public void die()
    {
        anim.speed = 1f;
        anim.SetTrigger("fall");
        // The dead bool stays true after the fall until recover clears it.
        anim.SetBool("dead", true);
    }

    public void recover()
    {
        anim.speed = 1f;
        anim.SetTrigger("fastRecover");
        anim.SetBool("dead", false);
    }

    private void setBodyAnimation(BodyExpression bodyExpression)
    {
        // For each non-idle body state, exactly one of the four Talking bools ends up true; Idle
        // clears all four.
        switch (bodyExpression)
        {

            case BodyExpression.Idle:
                anim.SetBool(new[]{"TalkingNormal", "TalkingSad", "TalkingAngry", "TalkingScared"}, false);
                break;
            case BodyExpression.Talking:
                anim.SetBool(new[]{"TalkingSad", "TalkingAngry", "TalkingScared"}, false);
                anim.SetBool("TalkingNormal", true);
                break;
            case BodyExpression.Scared:
                anim.SetBool(new[]{"TalkingNormal", "TalkingSad", "TalkingAngry"}, false);
                anim.SetBool("TalkingScared", true);
                break;
            case BodyExpression.Sad:
                anim.SetBool(new[]{"TalkingNormal", "TalkingAngry", "TalkingScared"}, false);
                anim.SetBool("TalkingSad", true);
                break;
            case BodyExpression.Angry:
                anim.SetBool(new[]{"TalkingNormal", "TalkingSad", "TalkingScared"}, false);
                anim.SetBool("TalkingAngry", true);
                break;
        }
    }

    void OnDestroy()
    {
        // Runs even when isAnimatedPausedGui skipped registration in Start.
        GamePlayManager.unregisterAnimator(anim);
    }

}
