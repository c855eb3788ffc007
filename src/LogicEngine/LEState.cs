/*
 * Holds one state of a logic graph: an ordered list of blocks, a per-state variable store and one
 * multiple-connection input socket whose parent element is the state itself. Blocks join through
 * addBlock, which points their sockets at this state and recomputes the message, trigger and
 * collision registration flags. removeBlock and removeAllBlocks undo this, disconnecting each
 * block's connectors before dropping it. Activation, deactivation and messages reach the blocks in
 * list order, so moveUp and moveDown change the order in which blocks run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

[System.Serializable]
public class LEState : LEGraphElement
{
	public List<LEBlock> blocks;
	public LESocket inSocket;

	public bool registerForMessages;
	public bool registerForTriggers;
	public bool registerForCollisions;

	public Dictionary<string, object> store;

	public LEState(string stateName) : base()
	{
		this.active = false;
		this.name = stateName;
		blocks = new List<LEBlock>();
		store = new Dictionary<string, object>();

		inSocket = new LESocket();
		inSocket.mode = LESocketMode.In;
		inSocket.type = LESocketType.Multiple;
		inSocket.name = stateName;
		inSocket.parentElement = this;
	}

	public override void init()
	{
		// Every property first gets its dictionary key as its name, for all blocks, before any
		// block's init runs. So init in one block already sees settled names on every block.
		foreach(LEBlock block in blocks)
		{
			foreach(KeyValuePair<string, LEBProperty> op in block.properties)
				op.Value.name = op.Key;
		}

		foreach(LEBlock block in blocks)
		{
			block.init();
		}
	}

	public void setVariable(string name, object val)
	{
		store[name] = val;
	}

	/// <summary>
	/// Returns null both for a missing name and for a stored null, so callers cannot tell the two
	/// apart.
	/// </summary>
	public object getVariable(string name)
	{
		if(store.ContainsKey(name))
			return store[name];
		return null;
	}

	/// <summary>
	/// The flags are rebuilt from scratch on each call, so removing the last catcher block also
	/// clears the matching flag.
	/// </summary>
	public void setRegisterStatus()
	{
		registerForTriggers = false;
		registerForMessages = false;
		registerForCollisions = false;
		foreach(LEBlock block in blocks)
		{
			if(block.triggerCatcher)
				registerForTriggers = true;
			if(block.messageCatcher)
				registerForMessages = true;
			if(block.collisionCatcher)
				registerForCollisions = true;
		}
	}

	public void addBlock(LEBlock block)
	{
		blocks.Add(block);
		// Runs after Add so the new block's catcher flags are counted.
		setRegisterStatus();
		block.parentState = this;
		foreach(KeyValuePair<string, LESocket> socket in block.sockets)
		{
			socket.Value.parentElement = this;
			socket.Value.parentBlock = block;
		}
	}

	public void removeAllBlocks()
	{
		// Loops over a copy because removeBlock removes entries from blocks while the loop runs.
		LEBlock[] blocksCopy = this.blocks.ToArray();
		foreach(LEBlock block in blocksCopy)
		{
			this.removeBlock(block);
		}
	}

	public void removeBlock(LEBlock block)
	{
		foreach(KeyValuePair<string, LESocket> socket in block.sockets)
		{
			List<LEConnector> conns = new List<LEConnector>();
			// get a copy of connectors not to modify the instance really in use while cicling it
			foreach(LEConnector con in socket.Value.activeConnectors)
				conns.Add(con);
			socket.Value.activeConnectors.Clear();
			foreach(LEConnector con in conns)
			{
				con.disconnect();
			}
		}

		blocks.Remove(block);
		setRegisterStatus();
	}

	/// <summary>
	/// Example: with [A, B, C], moveUp(C) finds index 2 and removes C, then reinserts it at 1,
	/// giving [A, C, B]. The first block stays at index 0 through Mathf.Max.
	/// </summary>
	public void moveUp(LEBlock block)
	{
		int pos = blocks.IndexOf(block);
		blocks.Remove(block);
		pos = Mathf.Max(pos-1, 0);
		blocks.Insert(pos, block);
	}

	public void moveDown(LEBlock block)
	{
		int pos = blocks.IndexOf(block);
		blocks.Remove(block);
		// The position is clamped to Count after the removal, so moving the last block down puts
		// it back at the end.
		pos = Mathf.Min(pos+1, blocks.Count);
		blocks.Insert(pos, block);
	}

	public override void onMessageReceived(MDMessage message)
	{
		foreach(LEBlock block in blocks)
		{
			if(block.messageCatcher)
				block.onMessageReceived(message);
		}
	}

	public override void onActivate()
	{
		// Blocks run in list order. The loop ends early if the graph's engine is null, or at the
		// first block that returns true, so later blocks are not activated.
		foreach(LEBlock block in blocks)
		{
			if(this.parentGraph.myEngine == null)
				return;
			// the block returns true if the state should be exited
			if(block.onActivate())
			{
				return;
			}
		}
	}

	public override void onDeactivate()
	{
		foreach(LEBlock block in blocks)
		{
			if(this.parentGraph.myEngine == null)
				return;
			block.onDeactivate();
		}
	}

	public override void reset()
	{
		active = false;
		// Clearing the store means values set with setVariable do not survive a reset.
		store.Clear();

		foreach(LEBlock block in blocks)
		{
			block.reset();
		}
	}

	public override void unload()
	{
		// Disconnects the in-socket's first connector, if any, then removes every block together
		// with its connectors.
		if(inSocket.activeConnectors.Count > 0)
			inSocket.activeConnectors[0].disconnect();

		removeAllBlocks();
	}
}
