/*
 * Embeds another logic graph, loaded from a file, as a single element of the parent graph. refresh
 * scans the inner graph for probes. Each LEProbe becomes an in or out socket on this element, and
 * each LEVProbe becomes an internal or external variable link. Old sockets and links with the same
 * name are reused so outer connections survive a reload, and those left unclaimed are
 * disconnected. Saved exposed property values are copied onto the freshly loaded graph by name.
 * Messages, queue processing, resume and reset are passed on to the inner graph.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using System.Runtime.Serialization;

[System.Serializable]
public class LESubGraph : LEGraphElement, ISerializable
{
	public string fileName;
	public LogicEngineGraph myGraph;

	public List<LESocket> inSockets;
	public List<LESocket> outSockets;

	[NonSerialized]
	public List<LEVInternalLink> inVariables;
	public List<LEVExternalLink> outVariables;

	/// <summary>
	/// These lists are used only during refresh. Probes claim entries by removing them; the
	/// leftovers are disconnected, and then the lists are cleared.
	/// </summary>
	private List<LESocket> oldSockets;
	private List<LEVInternalLink> oldInVariables;
	private List<LEVExternalLink> oldOutVariables;

	public List<LEBProperty> loadedExposedProperties; // not an actual list but the result of what deserialized

	/// <summary>
	/// Starts true, so loadFromFile resumes a newly loaded graph only after resume has been called.
	/// Calling resume before a load makes the loaded graph run at once.
	/// </summary>
	[NonSerialized]
	private bool paused = true;

	public LESubGraph(string _path, string _name) : base()
	{
		inSockets = new List<LESocket>();
		outSockets = new List<LESocket>();
		inVariables = new List<LEVInternalLink>();
		outVariables = new List<LEVExternalLink>();

		name = _name;
		fileName = _path;
		myGraph = new LogicEngineGraph();
	}

	/// <summary>
	/// Deserialization constructor that reads the keys written by GetObjectData. myGraph is not
	/// restored here; it is assigned when refresh(true) reloads the graph from fileName.
	/// </summary>
	public LESubGraph(SerializationInfo info, StreamingContext ctxt)
	{
		this.active = (bool)info.GetValue("active", typeof(bool));
		this.name = (string)info.GetValue("name", typeof(string));
		this.parentGraph = (LogicEngineGraph)info.GetValue("parentGraph", typeof(LogicEngineGraph));
		this.fileName = (string)info.GetValue("filename", typeof(string));
		this.inSockets = (List<LESocket>)info.GetValue("inSockets", typeof(List<LESocket>));
		this.outSockets = (List<LESocket>)info.GetValue("outSockets", typeof(List<LESocket>));

		// The last three entries are optional. A missing or unreadable value falls back to null
		// for exposed properties and to empty lists for the variables, so data written without
		// them still loads.
		try
		{
			this.loadedExposedProperties = (List<LEBProperty>)info.GetValue("exposedProperties", typeof(List<LEBProperty>));
		}
		catch
		{
			this.loadedExposedProperties = null;
		}

		try
		{
			this.outVariables = (List<LEVExternalLink>)info.GetValue("outVariables", typeof(List<LEVExternalLink>));
		}
		catch{this.outVariables = new List<LEVExternalLink>();}

		try
		{
			this.inVariables = (List<LEVInternalLink>)info.GetValue("inVariables", typeof(List<LEVInternalLink>));
		}
		catch{this.inVariables = new List<LEVInternalLink>();}
	}

	public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
	{
		info.AddValue("active", this.active);
		info.AddValue("name", this.name);
		info.AddValue("parentGraph", this.parentGraph);
		info.AddValue("filename", this.fileName);
		info.AddValue("inSockets", this.inSockets);
		info.AddValue("outSockets", this.outSockets);

		// Saves the inner graph's current exposed properties. They come back as
		// loadedExposedProperties and are reapplied by refresh.
		info.AddValue("exposedProperties", myGraph.exposedProperties, typeof(List<LEBProperty>));

		info.AddValue("outVariables", this.outVariables);
		info.AddValue("inVariables", this.inVariables);
	}

	public void loadFromFile(string _fileName)
	{
		// parentGraph must already be set, since the engine handed to the loader is taken from it.
		myGraph = LogicEngineGraph.loadFromFile(_fileName, parentGraph.myEngine);
		fileName = _fileName;
		if(!paused)
		{
			myGraph.resume();
		}
	}

	public void resume()
	{
		paused = false;
		if(myGraph != null)
			myGraph.resume();
	}

	public void processQueue()
	{
		if(myGraph != null)
			myGraph.processQueue();
	}

	public void load()
	{
		loadFromFile(fileName);
	}

	public override void init()
	{
		refresh(true);
	}

	public void refresh(bool reloadFromFile)
	{
		// The current sockets and links are moved into the old lists and the live lists start
		// empty. After the scan, the live lists hold exactly the probes the inner graph has now.
		oldSockets = new List<LESocket>();
		oldSockets.AddRange(inSockets);
		oldSockets.AddRange(outSockets);
		inSockets = new List<LESocket>();
		outSockets = new List<LESocket>();

		oldOutVariables = new List<LEVExternalLink>();
		oldOutVariables.AddRange(outVariables);
		oldInVariables = new List<LEVInternalLink>();
		oldInVariables.AddRange(inVariables);
		inVariables = new List<LEVInternalLink>();
		outVariables = new List<LEVExternalLink>();

		// reload to get new probes
		if(reloadFromFile)
		{
			loadFromFile(fileName);
		}

		// scan new probes
		foreach(KeyValuePair<string, LEGraphElement> entry in myGraph.graphElements)
		{
			if(entry.Value is LEProbe)
			{
				LEProbe probe = entry.Value as LEProbe;

				// Reuses the old socket with the same name when there is one, keeping its outer
				// connectors; otherwise a new socket is made.
				LESocket newProbeSocket = getOldSocket(probe.name);
				newProbeSocket.parentElement = this;
				newProbeSocket.type = LESocketType.Multiple;
				newProbeSocket.name = probe.name;
				// update valuetype
				newProbeSocket.valueType = probe.inoutSocket.valueType;
				// reconnect old links
				if(probe.mode == ProbeMode.InputProbe)
				{
					// For an input probe, activating this socket forwards straight to the probe's
					// socket, because activate gives linkedSockets priority.
					newProbeSocket.linkedSockets.Clear();
					newProbeSocket.linkedSockets.Add(probe.inoutSocket);
					newProbeSocket.mode = LESocketMode.In;
					inSockets.Add(newProbeSocket);
				}
				else
				{
					// The socket is first unlinked from its previous parents so a reused socket is
					// not left linked to an earlier probe socket. The probe's socket then links to
					// it, so values leaving the probe reach this element's outer connectors.
					foreach(LESocket oldParentSocket in newProbeSocket.parentSockets)
					{
						oldParentSocket.linkedSockets.Remove(newProbeSocket);
					}
					newProbeSocket.parentSockets.Clear();
					probe.inoutSocket.linkedSockets.Add(newProbeSocket);
					newProbeSocket.parentSockets.Add(probe.inoutSocket);
					newProbeSocket.mode = LESocketMode.Out;
					outSockets.Add(newProbeSocket);
				}
			}
			// update linked variables
			if(entry.Value is LEVProbe)
			{
				LEVProbe probe = entry.Value as LEVProbe;
				if(probe.probeMode == ProbeMode.InputProbe)
				{
					// The link and the probe are tied both ways, so each refers to the other.
					LEVInternalLink link = getOldInVariable(probe.name);
					probe.probeVariable = link;
					link.connectedProbe = probe;
					inVariables.Add(link);
				}
				if(probe.probeMode == ProbeMode.OutputProbe)
				{
					LEVExternalLink link = getOldOutVariable(probe.name);
					link.linkedVariable = probe;
					outVariables.Add(link);
				}
			}
		}

		// update exposed properties from saved
		if(loadedExposedProperties != null)
		{
			foreach(LEBProperty savedExposedProperty in loadedExposedProperties)
			{
				foreach(LEBProperty exposedProperty in myGraph.exposedProperties)
				{
					if(savedExposedProperty.name == exposedProperty.name)
					{
						exposedProperty.readFrom(savedExposedProperty);
					}
				}
			}
		}

		// eventually disconnect old probes which not exist anymore
		foreach(LESocket probeSocket in oldSockets)
		{
			probeSocket.disconnect();
		}

		// For out variables no longer present, every property linked to them is unlinked.
		foreach(LEVExternalLink oldOutVariable in oldOutVariables)
		{
			foreach(LEBProperty linkedProp in oldOutVariable.connectedProperties)
			{
				linkedProp.unlinkVariable();
			}
		}

		// clean up
		oldSockets.Clear();
		oldInVariables.Clear();
		oldOutVariables.Clear();

		// activate the first block in the graph to get it executed.
		// Without this, if we would load a graph with a block executed at the beginning
		// the block would be executed only for the second time.
		this.parentGraph.scheduleActivation(this, null);
	}
	/// <summary>
	/// Matches by name and the first match wins. The removal is followed at once by a return, so
	/// the enumeration never continues after the list changes.
	/// </summary>
	private LESocket getOldSocket(string name)
	{
		foreach(LESocket probeSocket in oldSockets)
		{
			if(probeSocket.name == name)
			{
				oldSockets.Remove(probeSocket);
				return probeSocket;
			}
		}

		return new LESocket();
	}

	private LEVInternalLink getOldInVariable(string name)
	{
		foreach(LEVInternalLink oldInVariable in oldInVariables)
		{
			if(oldInVariable.name == name)
			{
				oldInVariables.Remove(oldInVariable);
				return oldInVariable;
			}
		}

		// A name with no match gets a fresh link bound to this element.
		return new LEVInternalLink(name, this);
	}

	private LEVExternalLink getOldOutVariable(string name)
	{
		foreach(LEVExternalLink oldOutVariable in oldOutVariables)
		{
			if(oldOutVariable.name == name)
			{
				oldOutVariables.Remove(oldOutVariable);
				return oldOutVariable;
			}
		}

		return new LEVExternalLink(name, this);
	}

	public void saveToFile(string filename)
	{
	}

	override public void onActivate()
	{
	}

	override public void onDeactivate()
	{
	}

	/// <summary>
	/// Messages are queued on the inner graph rather than handled now; processQueue drains that
	/// queue.
	/// </summary>
	override public void onMessageReceived(MDMessage message)
	{
		myGraph.scheduleMessage(message);
	}

	public void save()
	{
	}

	override public void unload()
	{
		foreach(LESocket socket in inSockets)
		{
			socket.disconnect();
		}
		// Both in and out probe sockets lose all their connectors and parent links.
		foreach(LESocket socket in outSockets)
		{
			socket.disconnect();
		}
		// remove link to probeVariable in this containing element
		// otherwise the on change function remains active
		foreach(LEVInternalLink ivLink in inVariables)
		{
			if(ivLink.connectedProbe != null)
			{
				ivLink.connectedProbe.probeVariable = null;
			}
		}
	}

	override public void reset()
	{
		// Only the inner graph is reset; the sockets and variable links stay as they are.
		if(myGraph != null)
			myGraph.reset();
	}
}
