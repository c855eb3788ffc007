/*
 * Embeds another logic graph and exposes that graph's probes as this element's own sockets and
 * variable links. loadGraph resolves the target graph: the parent graph for "[this]", otherwise
 * the logic graph of the game unit found by rpgUnitId. It then moves the current sockets and
 * variables aside into the old lists. init walks the target graph's probes, reuses old sockets and
 * variables by name and wires each to its probe, then disconnects the old entries that no probe
 * claimed. loadGraph must run before the getOld helpers, because they read and consume the old
 * lists.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable]
public class LELinkGraph : LEGraphElement, ISerializable
{
    /// <summary>
    /// Either a game unit id or "[this]", which points the link at the graph that contains this
    /// element.
    /// </summary>
    public string rpgUnitId;

    public List<LESocket> inSockets;

    public List<LESocket> outSockets;

    public LESocket defaultSocket;

    /// <summary>
    /// Though marked NonSerialized, this list is written explicitly by GetObjectData, so it is
    /// stored with the other entries.
    /// </summary>
    [NonSerialized]
    public List<LEVInternalLink> inVariables;

    public List<LEVExternalLink> outVariables;

    /// <summary>
    /// The embedded graph; GetObjectData does not store it, so it is null after deserialization
    /// until init resolves it again.
    /// </summary>
    public LogicEngineGraph myGraph;

    /// <summary>
    /// Holds sockets from before the last loadGraph until init reuses them by name or disconnects
    /// them.
    /// </summary>
    private List<LESocket> oldSockets;

    private LESocket oldDefaultSocket;

    private List<LEVInternalLink> oldInVariables;

    private List<LEVExternalLink> oldOutVariables;

    /// <summary>
    /// Outside play mode only "[this]" is resolved here. Since parentGraph is not yet assigned at
    /// this point, that resolves to a null graph.
    /// </summary>
    public LELinkGraph(string _rpgUnitId)
    {
        this.inSockets = new List<LESocket>();
        this.outSockets = new List<LESocket>();
        this.defaultSocket = null;
        this.inVariables = new List<LEVInternalLink>();
        this.outVariables = new List<LEVExternalLink>();
        this.rpgUnitId = _rpgUnitId;
        this.name = this.rpgUnitId;
        this.myGraph = null;
        this.loadGraph(this.rpgUnitId);
    }

    /// <summary>
    /// The last three entries are read inside try blocks, so data lacking them loads with a null
    /// default socket and empty variable lists instead of failing. The label is not among the
    /// stored entries, so after loading it reads as name.
    /// </summary>
    public LELinkGraph(SerializationInfo info, StreamingContext ctxt)
    {
        this.active = (bool)info.GetValue("active", typeof(bool));
        this.name = (string)info.GetValue("name", typeof(string));
        this.parentGraph = (LogicEngineGraph)info.GetValue("parentGraph", typeof(LogicEngineGraph));
        this.rpgUnitId = (string)info.GetValue("rpgUnitId", typeof(string));
        this.inSockets = (List<LESocket>)info.GetValue("inSockets", typeof(List<LESocket>));
        this.outSockets = (List<LESocket>)info.GetValue("outSockets", typeof(List<LESocket>));
        try
        {
            this.defaultSocket = (LESocket)info.GetValue("defaultSocket", typeof(LESocket));
        }
        catch
        {
            this.defaultSocket = null;
        }
        try
        {
            this.outVariables = (List<LEVExternalLink>)info.GetValue("outVariables", typeof(List<LEVExternalLink>));
        }
        catch
        {
            this.outVariables = new List<LEVExternalLink>();
        }
        try
        {
            this.inVariables = (List<LEVInternalLink>)info.GetValue("inVariables", typeof(List<LEVInternalLink>));
        }
        catch
        {
            this.inVariables = new List<LEVInternalLink>();
        }
    }

    public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
    {
        info.AddValue("active", this.active);
        info.AddValue("name", this.name);
        info.AddValue("parentGraph", this.parentGraph);
        info.AddValue("rpgUnitId", this.rpgUnitId);
        info.AddValue("inSockets", this.inSockets);
        info.AddValue("outSockets", this.outSockets);
        info.AddValue("defaultSocket", this.defaultSocket);
        info.AddValue("outVariables", this.outVariables);
        info.AddValue("inVariables", this.inVariables);
    }

    public void loadGraph(string _rpgUnitId)
    {
        // Outside play mode only a "[this]" link is resolved; any other link keeps its sockets and
        // variables exactly as they are.
        if (Application.isPlaying || _rpgUnitId == "[this]")
        {
            if (_rpgUnitId == "[this]")
            {
                this.myGraph = this.parentGraph;
            }
            else
            {
                GameUnit rpgUnit = SceneManager.Self.getRpgUnit(_rpgUnitId);
                if (rpgUnit != null)
                {
                    this.myGraph = rpgUnit.connector.logicGraph;
                }
                else
                {
                    // The missing-unit error is logged only when EditorGui.Self is null.
                    if (EditorGui.Self == null)
                    {
                        UnityEngine.Debug.LogError("LinkGraph: rpgUnit " + _rpgUnitId + " not found");
                    }
                    // A failed lookup returns before anything is moved aside and before rpgUnitId
                    // is updated, so the previous sockets stay connected.
                    this.myGraph = null;
                    return;
                }
            }
            // Parking the current sockets and variables in the old lists and starting with empty
            // ones lets init rebuild the lists in probe order while keeping object identity for
            // names that still match.
            this.oldSockets = new List<LESocket>();
            this.oldSockets.AddRange(this.inSockets);
            this.oldSockets.AddRange(this.outSockets);
            this.oldDefaultSocket = this.defaultSocket;
            this.inSockets = new List<LESocket>();
            this.outSockets = new List<LESocket>();
            this.defaultSocket = null;
            this.oldOutVariables = new List<LEVExternalLink>();
            this.oldOutVariables.AddRange(this.outVariables);
            this.oldInVariables = new List<LEVInternalLink>();
            this.oldInVariables.AddRange(this.inVariables);
            this.inVariables = new List<LEVInternalLink>();
            this.outVariables = new List<LEVExternalLink>();
        }
        this.rpgUnitId = _rpgUnitId;
    }

    public override void init()
    {
        this.loadGraph(this.rpgUnitId);
        // Rebuilding happens only when loadGraph resolved a graph.
        if (this.myGraph != null)
        {
            foreach (KeyValuePair<string, LEGraphElement> keyValuePair in this.myGraph.graphElements)
            {
                if (keyValuePair.Value is LEProbe)
                {
                    LEProbe lEProbe = keyValuePair.Value as LEProbe;
                    // Each socket gets type Multiple and the probe's value type. For an input
                    // probe the outer socket feeds the probe's socket; for an output probe the
                    // probe's socket feeds the outer one. Both ends' linked and parent lists are
                    // updated together.
                    LESocket oldSocket = this.getOldSocket(lEProbe.name, lEProbe.mode);
                    oldSocket.parentElement = this;
                    oldSocket.type = LESocketType.Multiple;
                    oldSocket.valueType = lEProbe.inoutSocket.valueType;
                    if (lEProbe.mode == ProbeMode.InputProbe)
                    {
                        oldSocket.linkedSockets.Add(lEProbe.inoutSocket);
                        lEProbe.inoutSocket.parentSockets.Add(oldSocket);
                    }
                    else
                    {
                        lEProbe.inoutSocket.linkedSockets.Add(oldSocket);
                        oldSocket.parentSockets.Add(lEProbe.inoutSocket);
                    }
                }
                // For input variable probes, the internal link and the probe point at each other.
                // For output variable probes, the external link's linkedVariable is the probe. A
                // probe in neither mode adds nothing.
                if (keyValuePair.Value is LEVProbe)
                {
                    LEVProbe lEVProbe = keyValuePair.Value as LEVProbe;
                    if (lEVProbe.probeMode == ProbeMode.InputProbe)
                    {
                        LEVInternalLink oldInVariable = this.getOldInVariable(lEVProbe.name);
                        lEVProbe.probeVariable = oldInVariable;
                        oldInVariable.connectedProbe = lEVProbe;
                        this.inVariables.Add(oldInVariable);
                    }
                    if (lEVProbe.probeMode == ProbeMode.OutputProbe)
                    {
                        LEVExternalLink oldOutVariable = this.getOldOutVariable(lEVProbe.name);
                        oldOutVariable.linkedVariable = lEVProbe;
                        this.outVariables.Add(oldOutVariable);
                    }
                }
            }
            // Sockets and out variables that matched no probe in the embedded graph are cut loose:
            // sockets are disconnected and every property linked to such a variable is unlinked.
            foreach (LESocket sk in this.oldSockets)
            {
                sk.disconnect();
            }
            foreach (LEVExternalLink lEVExternalLink in this.oldOutVariables)
            {
                foreach (LEBProperty lEBProperty in lEVExternalLink.connectedProperties)
                {
                    lEBProperty.unlinkVariable();
                }
            }
            this.oldSockets.Clear();
            this.oldDefaultSocket = null;
            this.oldInVariables.Clear();
            this.oldOutVariables.Clear();
        }
    }

    /// <summary>
    /// Removes the socket from both sides of every connection: each parent drops it from
    /// linkedSockets, each linked socket drops it from parentSockets, then its own lists are
    /// emptied.
    /// </summary>
    private void clearSocket(LESocket socket)
    {
        foreach (LESocket lESocket in socket.parentSockets)
        {
            lESocket.linkedSockets.Remove(socket);
        }
        foreach (LESocket lESocket2 in socket.linkedSockets)
        {
            lESocket2.parentSockets.Remove(socket);
        }
        socket.linkedSockets.Clear();
        socket.parentSockets.Clear();
    }

    /// <summary>
    /// Both default probe names share one socket. The first call reuses oldDefaultSocket or creates
    /// an InOut socket with an empty name, and a later call for the other default name returns that
    /// same socket. For example, a graph with both defaultInput and defaultOutput probes ends with
    /// one defaultSocket wired to both probes.
    /// </summary>
    private LESocket getOldSocket(string name, ProbeMode mode)
    {
        if (name == "defaultInput" || name == "defaultOutput")
        {
            if (this.oldDefaultSocket != null)
            {
                this.defaultSocket = this.oldDefaultSocket;
                this.clearSocket(this.defaultSocket);
                this.oldDefaultSocket = null;
                return this.defaultSocket;
            }
            if (this.defaultSocket != null)
            {
                return this.defaultSocket;
            }
        }
        else
        {
            // A reused socket loses all its connections and is taken out of oldSockets so it
            // cannot match twice. It then gets the mode of its current probe. The removal inside
            // the loop is followed at once by return, so enumeration never continues after it.
            foreach (LESocket lESocket in this.oldSockets)
            {
                if (lESocket.name == name)
                {
                    this.clearSocket(lESocket);
                    this.oldSockets.Remove(lESocket);
                    lESocket.name = name;
                    if (mode == ProbeMode.InputProbe)
                    {
                        lESocket.mode = LESocketMode.In;
                        this.inSockets.Add(lESocket);
                    }
                    else
                    {
                        lESocket.mode = LESocketMode.Out;
                        this.outSockets.Add(lESocket);
                    }
                    return lESocket;
                }
            }
        }
        // No old socket matched, so a new one is created and filed under the default slot or the
        // in or out list.
        LESocket lESocket2 = new LESocket();
        if (name == "defaultInput" || name == "defaultOutput")
        {
            lESocket2.mode = LESocketMode.InOut;
            lESocket2.name = string.Empty;
            this.defaultSocket = lESocket2;
        }
        else
        {
            lESocket2.name = name;
            if (mode == ProbeMode.InputProbe)
            {
                lESocket2.mode = LESocketMode.In;
                this.inSockets.Add(lESocket2);
            }
            else
            {
                lESocket2.mode = LESocketMode.Out;
                this.outSockets.Add(lESocket2);
            }
        }
        return lESocket2;
    }

    /// <summary>
    /// Each old variable matches by name at most once because it is removed when returned; a second
    /// probe with the same name gets a fresh link.
    /// </summary>
    private LEVInternalLink getOldInVariable(string name)
    {
        foreach (LEVInternalLink lEVInternalLink in this.oldInVariables)
        {
            if (lEVInternalLink.name == name)
            {
                this.oldInVariables.Remove(lEVInternalLink);
                return lEVInternalLink;
            }
        }
        return new LEVInternalLink(name, this);
    }

    private LEVExternalLink getOldOutVariable(string name)
    {
        foreach (LEVExternalLink lEVExternalLink in this.oldOutVariables)
        {
            if (lEVExternalLink.name == name)
            {
                this.oldOutVariables.Remove(lEVExternalLink);
                return lEVExternalLink;
            }
        }
        return new LEVExternalLink(name, this);
    }

    /// <summary>
    /// Searches inSockets, then outSockets, then the default slot, and stops at the first match; a
    /// socket found in none of them is left untouched.
    /// </summary>
    public void removeSocket(LESocket socket)
    {
        foreach (LESocket lESocket in this.inSockets)
        {
            if (lESocket == socket)
            {
                lESocket.disconnect();
                this.inSockets.Remove(lESocket);
                return;
            }
        }
        foreach (LESocket lESocket2 in this.outSockets)
        {
            if (lESocket2 == socket)
            {
                lESocket2.disconnect();
                this.outSockets.Remove(lESocket2);
                return;
            }
        }
        if (this.defaultSocket == socket)
        {
            socket.disconnect();
            this.defaultSocket = null;
        }
    }

    public void saveToFile(string filename)
    {
    }

    public override void onActivate()
    {
    }

    public override void onDeactivate()
    {
    }

    public override void onMessageReceived(MDMessage message)
    {
    }

    /// <summary>
    /// Disconnects every socket and clears each input probe's reference to its internal link. Out
    /// variables and the properties linked to them are not touched here.
    /// </summary>
    public override void unload()
    {
        foreach (LESocket sk in this.inSockets)
        {
            sk.disconnect();
        }
        foreach (LESocket sk2 in this.outSockets)
        {
            sk2.disconnect();
        }
        if (this.defaultSocket != null)
        {
            this.defaultSocket.disconnect();
        }
        foreach (LEVInternalLink lEVInternalLink in this.inVariables)
        {
            if (lEVInternalLink.connectedProbe != null)
            {
                lEVInternalLink.connectedProbe.probeVariable = null;
            }
        }
    }

    public override void reset()
    {
    }
}
