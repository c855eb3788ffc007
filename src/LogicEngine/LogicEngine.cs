/*
 * Defines the socket through which graph elements pass signals. A socket keeps its connectors to
 * other sockets, plus linkedSockets and parentSockets for direct socket-to-socket forwarding
 * across a subgraph boundary. activate routes an arriving value to the linked sockets, to a parent
 * element or to the owning block. propagate sends a value out through every connector to the
 * socket at its other end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using System.Runtime.Serialization;

[System.Serializable]
public class LESocket : ISerializable
{
	public string name;
	public LESocketType type;
	public LESocketMode mode;
	// socket object value type (if it is an object)
	public System.Type valueType;
	public List<LEConnector> activeConnectors;
	public LEBlock parentBlock;
	public LEGraphElement parentElement;
	/// <summary>
	/// Neither list is serialized; the deserialization constructor starts both empty, and
	/// LESubGraph.refresh fills them for probe sockets.
	/// </summary>
	public List<LESocket> linkedSockets;
	public List<LESocket> parentSockets;

	public LESocket() : base()
	{
		activeConnectors = new List<LEConnector>();
		linkedSockets = new List<LESocket>();
		parentSockets = new List<LESocket>();
	}

	public LESocket(SerializationInfo info, StreamingContext ctxt)
	{
		this.name = (string)info.GetValue("name", typeof(string));
		// Enum values are read back through int before the cast.
		this.type = (LESocketType)(int)info.GetValue("type", typeof(LESocketType));
		this.mode = (LESocketMode)(int)info.GetValue("mode", typeof(LESocketMode));
		// valueType is optional in stored data and becomes null when it is missing.
		try
		{
			this.valueType = (System.Type)info.GetValue("valueType", typeof(System.Type));
		}
		catch
		{
			this.valueType = null;
		}
		this.activeConnectors = (List<LEConnector>)info.GetValue("activeConnectors", typeof(List<LEConnector>));
		this.parentBlock = (LEBlock)info.GetValue("parentBlock", typeof(LEBlock));
		this.parentElement = (LEGraphElement)info.GetValue("parentElement", typeof(LEGraphElement));

		this.linkedSockets = new List<LESocket>();;
		this.parentSockets = new List<LESocket>();;
	}

	public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
	{
		info.AddValue("name", this.name);
		info.AddValue("type", this.type);
		info.AddValue("mode", this.mode);
		info.AddValue("valueType", this.valueType);
		info.AddValue("activeConnectors", this.activeConnectors);
		info.AddValue("parentBlock", this.parentBlock);
		info.AddValue("parentElement", this.parentElement);
	}

	public bool canConnect(LESocket otherSocket)
	{
		return checkSocketCompatibility(otherSocket) && checkFreeSlot() && !checkAlreadyConnected(otherSocket);
	}

	public bool checkSocketCompatibility(LESocket otherSocket)
	{
		// Modes are compatible when either side is InOut or the two modes differ. An Out socket
		// with a null valueType accepts any type. Example: Out with a null type against In with
		// int passes. In with a null type against Out with int fails, because only a null type on
		// the Out side counts.
		bool modesCompatibility = otherSocket.mode == LESocketMode.InOut || mode == LESocketMode.InOut || mode != otherSocket.mode;
		bool typesCompatibility = otherSocket.valueType == valueType;

		// complex types can be connect with ANY type 
		bool typesCompatibilityPLUS = false;
		if(otherSocket.mode == LESocketMode.Out && otherSocket.valueType == null)
			typesCompatibilityPLUS = true;
		if(mode == LESocketMode.Out && valueType == null)
			typesCompatibilityPLUS = true;

		return modesCompatibility && (typesCompatibility || typesCompatibilityPLUS);
	}
	public bool checkFreeSlot()
	{
		// A socket that is not Multiple accepts a connector only while it has none.
		return (type == LESocketType.Multiple || activeConnectors.Count == 0);
	}

	public bool checkAlreadyConnected(LESocket otherSocket)
	{
		foreach(LEConnector ap in activeConnectors)
		{
			if(ap.S1 == otherSocket || ap.S2 == otherSocket)
				return true;
		}
		return false;
	}

	public void connect(LEConnector cn)
	{
		activeConnectors.Add (cn);
	}

	public void disconnect(LEConnector cn)
	{
		activeConnectors.Remove (cn);
	}

	public LESocket getParentSocketFromName(string name)
	{
		foreach(LESocket ps in parentSockets)
		{
			if(ps.name == name)
				return ps;
		}
		return null;
	}

	public void disconnect()
	{
		// Loops over array copies so neither loop depends on whether the calls change the live
		// lists.
		LEConnector[] connectors = activeConnectors.ToArray();
		foreach(LEConnector connector in connectors)
		{
			connector.disconnect();
		}

		LESocket[] parentSockets2 = parentSockets.ToArray();
		foreach(LESocket parentSocket in parentSockets2)
		{
			parentSocket.linkedSockets.Remove(this);
		}
	}

	/// <summary>
	/// Linked sockets take priority: when any exist, the value goes only to them. A socket with no
	/// block is treated as a probe socket and hands the value to its element; otherwise the owning
	/// block receives it under the socket's name.
	/// </summary>
	public void activate(object value)
	{
		if(linkedSockets.Count > 0)
		{
			foreach(LESocket socket in linkedSockets)
			{
				socket.propagate(value);
			}
		}
		else if(parentBlock == null) // if the socket is on a probe
		{
			parentElement.activate(value);
		}
		else
		{
			parentBlock.onInputSocket(name, value);
		}
	}

	public void propagate(object value)
	{
		foreach(LEConnector connector in activeConnectors)
		{
			// The recipient is whichever end of the connector is not this socket. Out sockets
			// never receive.
			LESocket recipientSocket = connector.S1;
			if(connector.S1 == this)
				recipientSocket = connector.S2;
			if(recipientSocket.mode != LESocketMode.Out)
			{
				recipientSocket.activate(value);
			}
		}
	}
}
