/*
 * Base class for logic graph elements. activate and deactivate only queue a request on
 * parentGraph. The graph's later calls to _onActivate and _onDeactivate set active and run the
 * virtual hooks, but only while parentGraph.myEngine is non-null.
 */
using System;
using UnityEngine;

[Serializable]
public class LEGraphElement
{
    [NonSerialized]
    public bool active;

    public string name;

    private string _label = null;

    public LogicEngineGraph parentGraph;

    [NonSerialized]
    public object activeParam;

    public string label
    {
        // Falls back to name while no label has been set; assigning null restores that fallback.
        get
        {
            string result;
            if (this._label == null)
            {
                result = this.name;
            }
            else
            {
                result = this._label;
            }
            return result;
        }
        set
        {
            this._label = value;
        }
    }

    public virtual void unload()
    {
    }

    public virtual void init()
    {
    }

    public virtual void reset()
    {
    }

    /// <summary>
    /// Requires parentGraph to be set; active stays unchanged until the graph processes the queued
    /// request.
    /// </summary>
    public void activate(object param)
    {
        this.parentGraph.scheduleActivation(this, param);
    }

    public void deactivate()
    {
        this.parentGraph.scheduleDeactivation(this);
    }

    public void _onActivate()
    {
        if (this.parentGraph.myEngine != null)
        {
            this.active = true;
            this.onActivate();
        }
    }

    public void _onDeactivate()
    {
        if (this.parentGraph.myEngine != null)
        {
            this.active = false;
            this.onDeactivate();
            // Cleared only after onDeactivate has run, so the hook can still read the parameter.
            this.activeParam = null;
        }
    }

    public virtual void onActivate()
    {
    }

    public virtual void onDeactivate()
    {
    }

    public void _onMessageReceived(MDMessage message)
    {
        this.onMessageReceived(message);
    }

    public virtual void onMessageReceived(MDMessage message)
    {
    }
}
