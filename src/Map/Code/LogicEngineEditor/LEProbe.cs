/*
 * Marks an entry or exit point of a graph through one Multiple socket named after the probe. The
 * socket's mode is the opposite of the probe mode: an input probe emits into the graph and an
 * output probe collects from it. LELinkGraph.init wires this socket to the matching outer socket.
 */
using System;

[Serializable]
public class LEProbe : LEGraphElement
{
    public LESocket inoutSocket;

    public ProbeMode mode;

    public LEProbe(string stateName, ProbeMode _mode, Type socketValueType)
    {
        this.active = false;
        this.name = stateName;
        this.inoutSocket = new LESocket();
        if (_mode == ProbeMode.InputProbe)
        {
            this.inoutSocket.mode = LESocketMode.Out;
        }
        else
        {
            this.inoutSocket.mode = LESocketMode.In;
        }
        this.inoutSocket.type = LESocketType.Multiple;
        this.inoutSocket.name = stateName;
        this.inoutSocket.parentElement = this;
        this.inoutSocket.valueType = socketValueType;
        this.mode = _mode;
    }

    public override void onActivate()
    {
    }

    public override void onDeactivate()
    {
    }

    public override void reset()
    {
        this.active = false;
    }

    public override void unload()
    {
        // Only parents owned by exactly LELinkGraph, not a subclass, are removed from their link
        // graph before the final disconnect.
        foreach (LESocket lESocket in this.inoutSocket.parentSockets)
        {
            if (lESocket.parentElement.GetType() == typeof(LELinkGraph))
            {
                ((LELinkGraph)lESocket.parentElement).removeSocket(lESocket);
            }
        }
        this.inoutSocket.disconnect();
    }
}
