/*
 * Plain data record for one dialog line: its text, whether the player side is speaking, and the
 * portrait expressions for talker and listener, as built by LEBGameDialogChoice.addDialogCaption.
 */
using UnityEngine;

public class DialogCaption
{
    public string content;
    public bool focusOnPlayer;
    public CharacterPortraitAnimator.CharacterExpression talkerExpression;
    public CharacterPortraitAnimator.CharacterExpression listenerExpression;

    public DialogCaption(string _content, bool _focusOnPlayer, CharacterPortraitAnimator.CharacterExpression _talkerExpression, CharacterPortraitAnimator.CharacterExpression _listenerExpression)
    {
        this.content = _content;
        this.focusOnPlayer = _focusOnPlayer;
        this.talkerExpression = _talkerExpression;
        this.listenerExpression = _listenerExpression;
    }
}
