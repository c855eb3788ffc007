/*
 * Builds a state whose lifecycle behaviour comes from callbacks rather than from a subclass. Each
 * setter stores one delegate and returns the instance. Each overridden lifecycle method calls its
 * delegate with the state itself, and does nothing when no delegate is set.
 */
using UnityEngine;

public class CBGenericState : State {

    protected CBGenericState.CBGenericStateCallback _CBOnEnter;
    protected CBGenericState.CBGenericStateCallback _CBOnExit;
    protected CBGenericState.CBGenericStateCallback _CBOnUpdate;
    protected CBGenericState.CBGenericStateCallback _CBOnAdd;
    protected CBGenericState.CBGenericStateCallback _CBReset;

    /// <summary>
    /// The argument passed is always the CBGenericState instance that invokes the callback.
    /// </summary>
    public delegate void CBGenericStateCallback(State myself);

    /// <summary>
    /// Returning this lets calls chain, e.g. new CBGenericState().setOnEnter(a).setOnUpdate(b).
    /// Calling a setter again replaces the stored delegate rather than adding to it.
    /// </summary>
    public CBGenericState setOnEnter(CBGenericState.CBGenericStateCallback _cbonEnter) { _CBOnEnter = _cbonEnter; return this; }
    public CBGenericState setOnExit(CBGenericState.CBGenericStateCallback _cbonExit) { _CBOnExit = _cbonExit; return this; }
    public CBGenericState setOnUpdate(CBGenericState.CBGenericStateCallback _cbonUpdate) { _CBOnUpdate = _cbonUpdate; return this; }
    public CBGenericState setOnAdd(CBGenericState.CBGenericStateCallback _cbonAdd) { _CBOnAdd = _cbonAdd; return this; }
    public CBGenericState setOnReset(CBGenericState.CBGenericStateCallback _cbonReset) { _CBReset = _cbonReset; return this; }

    public override void update()
    {
        if (_CBOnUpdate != null)
            _CBOnUpdate(this);
    }

    public override void resetState()
    {
        if (_CBReset != null)
            _CBReset(this);
    }
    public override void onStateEnter()
    {
        if (_CBOnEnter != null)
            _CBOnEnter(this);
    }

    public override void onStateExit()
    {
        if (_CBOnExit != null)
            _CBOnExit(this);
    }

    public override void onStateAdded()
    {
        if (_CBOnAdd != null)
            _CBOnAdd(this);
    }

   
}
