/*
 * Static registry that gives message receivers numeric ids and delivers messages to them
 * synchronously: to one id, to everyone, or to receivers holding any of a set of tags. Tags live
 * in two mirrored maps, id to tag list and tag to id-to-receiver, which tagging and untagging
 * update together. init must run before any register or tag call, since the maps start null. The
 * send methods run on the Self instance but use the same static maps.
 */
using System;
using System.Collections.Generic;

public class MessageDelivery
{
	public  IMessageReceiver receiver;
	public  MDMessage message;
}

public class MessageDispatcher
{
	
	
	
	
	public const int SENDER_UNKNOWN=-1;	
	
	public static Dictionary<int,IMessageReceiver> units = null;
	public static Dictionary<int,List<string>> tags;
	public static Dictionary<string,Dictionary<int,IMessageReceiver>> tagsUnits;

	public static int idCount;

	public static void init()
	{
		units = new Dictionary<int, IMessageReceiver>();
		tags = new Dictionary<int, List<string>>();
		tagsUnits = new Dictionary<string, Dictionary<int, IMessageReceiver>>();
	}
	
	
	protected static MessageDispatcher _self=null;
	
	public static MessageDispatcher Self {
		get	{ 
			if (_self==null) {
				_self = new MessageDispatcher();
			}
			return _self;
		}
		
	}
	
	/// <summary>
	/// Ids come from a counter whose first value is 1, so 0 can mark an unregistered receiver,
	/// which unregisterReceiver sets.
	/// </summary>
	public static void registerReceiver(IMessageReceiver unit)
	{
		unit.setID(getFreeID());
		
		units[unit.getID()]=unit;
	}
	
	public static void unregisterReceiver(IMessageReceiver unit)
	{
		// Tags are removed before the id is reset, because untagAll finds them by the current id.
		MessageDispatcher.untagAll(unit);
		units.Remove(unit.getID());
		unit.setID(0);
	}
	
	/// <summary>
	/// Adding a tag the receiver already has changes nothing.
	/// </summary>
	public static void tagReceiver(IMessageReceiver unit, string tag)
	{
		if(!tags.ContainsKey(unit.getID()))
		{
			tags[unit.getID()]=new List<string>();
			
		}
		
		if(tags[unit.getID()].Contains(tag))
		{
			return;
		}
		
		tags[unit.getID()].Add(tag);
		
		if(!tagsUnits.ContainsKey(tag))
		{
			tagsUnits[tag]=new Dictionary<int, IMessageReceiver>();
		}
		
		tagsUnits[tag][unit.getID()]=unit;
		
	}

	public static bool isTagged(IMessageReceiver unit, string tag)
	{
		if(!tagsUnits.ContainsKey(tag))
		{
			return false;
		}

		if(!tagsUnits[tag].ContainsKey(unit.getID()))
		{
			return false;
		}

		return true;
	}

	public static List<string> getAllUnitTags(IMessageReceiver unit)
	{
		List<string> result = new List<string> ();
		foreach(KeyValuePair<string, Dictionary<int,IMessageReceiver>> item in tagsUnits)
		{
			if(item.Value.ContainsKey(unit.getID()))
			{
				result.Add(item.Key);
			}
		}
		return result;
	}
	
	public static void untagReceiver(GameUnit unit, string tag)
	{
		if(!tags.ContainsKey(unit.getID()))
		{
			return;
		}
		
		if(!tags[unit.getID()].Contains(tag))
		{
			return;
		}
		
		tagsUnits[tag].Remove(unit.getID());
		tags[unit.getID()].Remove(tag);
		
	}
	
	/// <summary>
	/// Removes the receiver from each tag's map, then drops its tag list after the loop, so that
	/// list is not changed while being enumerated.
	/// </summary>
	public static void untagAll(IMessageReceiver unit)
	{
		if(!tags.ContainsKey(unit.getID()))
		{
			return;
		}
		
		foreach(string tag in tags[unit.getID()])
		{
			tagsUnits[tag].Remove(unit.getID());
		}
		tags.Remove(unit.getID());
		
	}
	
	public static int getFreeID()
	{
		return ++idCount;
	}
	
	
	public void sendMessage(int from, int to, string messageType, string messageData)
	{
		
		if(!units.ContainsKey(to))
		{
			return;
		}

		MessageDelivery delivery = new MessageDelivery();
		delivery.receiver = units[to];
		delivery.message = new MDMessage (from, messageType, messageData);

		// Delivery is a direct call, so the receiver's handler runs before sendMessage returns;
		// unknown ids are ignored.
		units[to].onMessageReceived (new MDMessage (from, messageType, messageData));
	}
	
	
	public void broadcastMessage(int from, string messageType, string messageData)
	{


		foreach(KeyValuePair<int, IMessageReceiver> item in units)
		{
			MessageDelivery delivery = new MessageDelivery();
			delivery.receiver  = item.Value;
			delivery.message  = new MDMessage (from, messageType, messageData);
			

			item.Value.onMessageReceived(new MDMessage (from, messageType, messageData));
			
		}
	}
	
	
	/// <summary>
	/// A receiver holding several of the requested tags is messaged only once, tracked by id across
	/// tags.
	/// </summary>
	public void sendMessageToGroup(int from, string messageType, string messageData, params string[] categoriesTag)
	{


		
		Dictionary<int, bool> alreadyProcessedItems = new Dictionary<int, bool>();
		foreach(string tag in categoriesTag)
		{


			if(!tagsUnits.ContainsKey(tag))
			{
				continue;
			}

			foreach(KeyValuePair<int, IMessageReceiver> item in tagsUnits[tag])
			{


				
				if(alreadyProcessedItems.ContainsKey(item.Key))


				{

					continue;
				}
				
				MessageDelivery delivery = new MessageDelivery();
				delivery.receiver  = item.Value;
				delivery.message  = new MDMessage (from, messageType, messageData);

				item.Value.onMessageReceived(new MDMessage (from, messageType, messageData));
				
				alreadyProcessedItems[item.Key] = true;
			}
		}
		
	}
	
	public void update()
	{
		
	}

}
