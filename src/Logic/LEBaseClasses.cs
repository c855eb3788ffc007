/*
 * Defines the variable kinds a logic graph's blocks can read. Each kind answers two questions
 * through overrides: whether it can supply a requested property type (compatibleReturnValue) and
 * what its value is (_getValue). Globals and savegame entries are looked up by string keys held in
 * their own properties, and local and probe variables keep a value in an LEBProperty. Link
 * variables forward to another LEVariable, and the component-property variable resolves a
 * "Type.Property" string by reflection against the engine's GameObject. LEVariablesManager keeps a
 * static registry of variable class names by group and creates instances by name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;



#region Variables


[Serializable]
public class LEVGlobal : LEVariable
{


	/// <summary>
	/// Both lookup keys are string properties that getGlobalProp reads on every call, so editing
	/// Group or Name retargets the variable without recreating it.
	/// </summary>
	public LEVGlobal() {
		addProperty ("Group", LEBlockPropertyType.PTString);
		addProperty ("Name", LEBlockPropertyType.PTString);
	}

	LEBProperty getGlobalProp()
	{
		return GlobalVariablesManager.Self.getProperty (getPropertyString ("Group"), getPropertyString ("Name"));
	}

	/// <summary>
	/// Compatible only when the global exists and its type equals the requested one exactly; with
	/// no conversion, a PTInt global does not satisfy a PTFloat request.
	/// </summary>
	public override bool compatibleReturnValue (LEBlockPropertyType returnType)
	{
		LEBProperty prp = getGlobalProp ();
		if (prp == null) {
			return false;
		}

		if (returnType == prp.propertyType) {
			return true;
		}
			
		return false;
	}
	
	/// <summary>
	/// Ignores returnType and returns the global's stored value; the global must exist, since a
	/// null result from getGlobalProp is dereferenced directly.
	/// </summary>
	override protected System.Object _getValue (LEBlockPropertyType returnType)
	{
		return getGlobalProp ().getValue ();
	}

	override public string getInfo()
	{
		return "GLOBAL "+getPropertyString("Group")+"."+getPropertyString("Name");
	}


}

[Serializable]
public class  LEVExternalLink : LEVariable
{

	/// <summary>
	/// The target is not serialized, so after loading it is null until reassigned, and both queries
	/// below then answer false or null.
	/// </summary>
	[NonSerialized]
	public LEVariable linkedVariable;
	public LEGraphElement parent;


	public LEVExternalLink(string name, LEGraphElement parent): base()
	{
		this.name = name;
		this.parent = parent;
	}


	/// <summary>
	/// Type check and value both delegate to the linked variable, so once set the link behaves like
	/// its target.
	/// </summary>
	public override bool compatibleReturnValue (LEBlockPropertyType returnType)
	{
		if (linkedVariable != null) {
			return linkedVariable.compatibleReturnValue(returnType);
		}
		return false;
	}
	
	override protected System.Object _getValue (LEBlockPropertyType returnType)
	{
		if (linkedVariable != null) {
			return	linkedVariable.getValue(returnType);
		}
		return null;

	}

	override public string getInfo()
	{
		return "DONT USE ME";
	}
}

[Serializable]
public class  LEVInternalLink : LEVariable
{
	
	/// <summary>
	/// Unlike the external link, this target is serialized, while connectedProbe is not and is null
	/// after loading.
	/// </summary>
	public LEVariable linkedVariable;
	
	[NonSerialized]
	public LEVProbe connectedProbe;
	
	public LEGraphElement parent;
	
	
	public LEVInternalLink(string name, LEGraphElement parent): base()
	{
		this.name = name;
		this.parent = parent;
	}
	
	
	public override bool compatibleReturnValue (LEBlockPropertyType returnType)
	{
		if (linkedVariable != null) {
			return linkedVariable.compatibleReturnValue(returnType);
		}
		return false;
	}
	
	override protected System.Object _getValue (LEBlockPropertyType returnType)
	{
		if (linkedVariable != null) {
			return	linkedVariable.getValue(returnType);
		}
		return null;
		
	}
	
	override public string getInfo()
	{
		return "DONT USE ME";
	}
}

[Serializable]
public class  LEVLocal : LEVariable
{
	
	/// <summary>
	/// Starts as a float with canChangeType set, so the stored type can be switched later;
	/// compatibleReturnValue follows whatever type Value has at that moment.
	/// </summary>
	public LEVLocal()
	{
		LEBProperty prop = new LEBProperty("Value");
		prop.propertyType = LEBlockPropertyType.PTFloat;
		properties.Add("Value", prop);
		prop.canChangeType=true;
	}
	
	
	public override bool compatibleReturnValue (LEBlockPropertyType returnType)
	{
		if(returnType==properties["Value"].propertyType)
		{
			return true;
		}
		
		return false;
	}
	
	override protected System.Object _getValue (LEBlockPropertyType returnType)
	{
		// Returned as stored; returnType plays no part in conversion.
		return properties["Value"].getValue();
		
	}
	
	override public string getInfo()
	{
		return "LOCAL";
	}
}




/// <summary>
/// Marker attribute: only properties carrying it are offered by LEVMonobehaviourProperty.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class LogicEngineProperty : System.Attribute { }
[Serializable]
public class LEVMonobehaviourProperty : LEVariable
{
	
	/// <summary>
	/// PropertyName has the form "Namespace.Class.Property": everything before the last dot is the
	/// type name, the last segment the property.
	/// </summary>
	public LEVMonobehaviourProperty()
	{
		LEBProperty prop = new LEBProperty("PropertyName");
		prop.propertyType = LEBlockPropertyType.PTString;
		properties.Add("PropertyName", prop);
	}

	/// <summary>
	/// Option cache built on the first PropertyName request and not serialized; components added to
	/// the GameObject later are not listed while it is set.
	/// </summary>
	[NonSerialized]
	string[] propsName;
	/// <summary>
	/// Scans the engine GameObject's components, keeps those whose class has LogicEngineClass, and
	/// lists each property passing compatibleProperty as "FullTypeName.PropertyName". Returns null
	/// without an engine or for other property names.
	/// </summary>
	override public string[] getPropertyOptions(string name)
	{

		if(parentGraph.myEngine==null)
		{
			return null;
		}

		
		if(name=="PropertyName")
		{
			if(propsName==null)
			{
				List<string> toReturn = new List<string>();
				foreach(Component comp in parentGraph.myEngine.GetComponents<Component>())
				{
					if(comp.GetType().GetCustomAttributes(typeof(LogicEngineClass), false).Length==0)
					{
						continue;
					}
					PropertyInfo[] infos = comp.GetType().GetProperties();	
					foreach(PropertyInfo info in infos)
					{
						
						if(!compatibleProperty(info))
						{
							continue;
						}
						toReturn.Add(comp.GetType().ToString() + "."+info.Name);
					}
				}
				propsName = toReturn.ToArray();
			}
			return propsName;
		}
		return null;
	}

	/// <summary>
	/// A property qualifies only if its type maps to an LEBlockPropertyType and it carries
	/// LogicEngineProperty; GetCustomAttributes(false) skips attributes on ancestor members.
	/// </summary>
	bool compatibleProperty(PropertyInfo property)
	{

		Type type = property.PropertyType;
		if(LEBProperty.getPropertyType(type)==null)
		{
			return false;
		}

		object[] atttributes = property.GetCustomAttributes(false);

		bool containsLogicEngineProperty = false;


		foreach(var att in atttributes)
		{
			if(att is LogicEngineProperty)
				containsLogicEngineProperty =true;
		}
		return containsLogicEngineProperty;

	}
	
	/// <summary>
	/// Rejoins all but the last dot-separated segment as the type name, e.g. "Game.Mover.Speed"
	/// gives type "Game.Mover" and property "Speed". Type.GetType with a name that is not
	/// assembly-qualified only searches the calling assembly and mscorlib, and returns null
	/// otherwise.
	/// </summary>
	PropertyInfo getPropertyInfo()
	{
		string targetProp = getPropertyString ("PropertyName");
		if (targetProp == string.Empty) {
			return null;
		}
		
		string classType = string.Empty;
		string[] ss = targetProp.Split (new char[]{ '.' });
		
		for (int i=0; i <ss.Length-1; i++) {
			if (i > 0) {
				classType +=".";
			}
			
			classType+=ss[i];

			
			

			
		}
		
		
		Type type =  Type.GetType(classType);
		if(type==null)
		{
			return null;
		}
		PropertyInfo info = type.GetProperty(ss [ss.Length - 1]);
		return info;
	}
	
	/// <summary>
	/// Uses the same split as getPropertyInfo to fetch the component of that type from the engine's
	/// GameObject.
	/// </summary>
	Component getComponent()
	{
		string targetProp = getPropertyString ("PropertyName");
		if (targetProp == string.Empty) {
			return null;
		}
		
		string classType = string.Empty;
		string[] ss = targetProp.Split (new char[]{ '.' });
		for (int i=0; i <ss.Length-1; i++) {
			if (i > 0) {
				classType +=".";
			}

			
			classType+=ss[i];

		}
		
		
		return parentGraph.myEngine.GetComponent (Type.GetType(classType));
	}
	
	/// <summary>
	/// Logs and answers false when the property or the component cannot be found; otherwise true
	/// only for an exact type match.
	/// </summary>
	public override bool compatibleReturnValue(LEBlockPropertyType returnType)
	{
		PropertyInfo info = getPropertyInfo ();
		if (info == null) {
			Debug.LogError("Property not found: " + getPropertyString("PropertyName"));
			return false;
		}
		
		Component myComp = getComponent ();
		if (myComp == null) {
			Debug.LogError("component not found on object: " +parentGraph.myEngine.name);
			return false;
		}
		
		
		
		LEBlockPropertyType ? res = LEBProperty.getPropertyType (info.PropertyType);
		if (res == returnType && res!=null ) {
			return true;
		}
		return false;
		
	}
	
	/// <summary>
	/// Reads the live value by reflection on every call; nothing is cached.
	/// </summary>
	override protected System.Object _getValue (LEBlockPropertyType returnType)
	{
		PropertyInfo info = getPropertyInfo ();
		if (info == null) {
			Debug.LogError("Property not found: " + getPropertyString("PropertyName"));
			return null;
		}
		
		Component myComp = getComponent ();
		if (myComp == null) {
			Debug.LogError("component not found on object: " +parentGraph.myEngine.name);
			return null;
		}		
		
		return info.GetValue (myComp, null);
		
	}


	/// <summary>
	/// Path.GetExtension returns the text from the last dot onward, so "Game.Mover.Speed" is shown
	/// as "Property: .Speed".
	/// </summary>
	override public string getInfo()
	{
		return "Property: " + Path.GetExtension(getPropertyString("PropertyName"));
}
}

[Serializable]
public class  LEVProbe : LEVariable
{
	/// <summary>
	/// Always created, but registered in properties only in OutputProbe mode.
	/// </summary>
	LEBProperty probeProperty;
	[NonSerialized]
	public LEVariable probeVariable;
	public ProbeMode probeMode;
	
	public LEVProbe(ProbeMode _mode) : base()
	{
		probeMode = _mode;
		






		probeProperty = new LEBProperty("Value");
		probeProperty.propertyType = LEBlockPropertyType.PTFloat;
		
		if(probeMode==ProbeMode.OutputProbe)
		{

	

			properties.Add("Value", probeProperty);
			probeProperty.canChangeType=true;
		}






	}
	
	
	/// <summary>
	/// An output probe reports its own stored type; an input probe reports its connected variable's
	/// type, and false while none is connected.
	/// </summary>
	public override bool compatibleReturnValue (LEBlockPropertyType returnType)
	{
		switch(probeMode)
		{
		case ProbeMode.OutputProbe:

			if(returnType==probeProperty.propertyType)
			{
				return true;
			}
			break;
		case ProbeMode.InputProbe:

			if(probeVariable!=null)
			{
				return probeVariable.compatibleReturnValue(returnType);
			}
			break;
		}
		return false;
	}
	
	override protected System.Object _getValue (LEBlockPropertyType returnType)
	{

		switch (probeMode) {
		case ProbeMode.OutputProbe:

			return probeProperty.getValue();
			
		case ProbeMode.InputProbe:
		
			if (probeVariable != null) {
				return probeVariable.getValue (returnType);
			}

			probeProperty.propertyType = returnType;
			return probeProperty.getValue();
		}
		return null;
		
	}

	override public string getInfo()
	{
		if(probeMode==ProbeMode.InputProbe)
		{
			return "INPUT VARIABLE";
		}
		return "OUTPUT VARIABLE";
	}
	
}


[Serializable]
public class LEVRPGStat : LEVariable
{
	public LEVRPGStat()
	{
		// Group and Stat are the two keys into the unit's computedStats table.
		LEBProperty prop = new LEBProperty("Group");
		prop.propertyType = LEBlockPropertyType.PTString;
		properties.Add("Group", prop);

		prop = new LEBProperty("Stat");
		prop.propertyType = LEBlockPropertyType.PTString;
		properties.Add("Stat", prop);


	}
	
	
	/// <summary>
	/// Accepts float and string whatever stat is chosen; the returned value is not converted to
	/// match.
	/// </summary>
	public override bool compatibleReturnValue (LEBlockPropertyType returnType)
	{
		if(returnType==LEBlockPropertyType.PTFloat || returnType == LEBlockPropertyType.PTString)
		{
			return true;
		}
		return false;
		
	}
	
	/// <summary>
	/// Requires a GameUnitConnector on the engine's GameObject and both keys present in
	/// computedStats, indexed first by group, then by stat.
	/// </summary>
	override protected System.Object _getValue (LEBlockPropertyType returnType)
	{
		GameUnitConnector gameUnitConnector = parentGraph.myEngine.gameObject.GetComponent<GameUnitConnector> ();

		string gr = (string)properties ["Group"].getValue ();
		string st = (string)properties ["Stat"].getValue ();

		return gameUnitConnector.gameUnit.rpgUnit.computedStats[gr][st];
		
	}
	
	override public string getInfo()
	{
		return "RPG stat";
	}
}

[Serializable]
public class LEVSavegameData : LEVariable
{
	public LEVSavegameData() {
		addProperty ("Id", LEBlockPropertyType.PTString);
	}

	/// <summary>
	/// Depends only on whether Id exists in the savegame; returnType just selects the typed getter
	/// in _getValue.
	/// </summary>
	public override bool compatibleReturnValue (LEBlockPropertyType returnType)
	{
		if(TorletraProfileSavegame.containsDataVariable(getPropertyString("Id")))
		{
			return true;
		}
		return false;
		
	}
	
	override protected System.Object _getValue (LEBlockPropertyType returnType)
	{
		// Bool, string, float and int each map to their typed getter; any other type returns null.
		switch(returnType)
		{
		case LEBlockPropertyType.PTBool:
			return TorletraProfileSavegame.GetBool(getPropertyString("Id"));

		case LEBlockPropertyType.PTString:
			return TorletraProfileSavegame.GetString(getPropertyString("Id"));

		case LEBlockPropertyType.PTFloat:
			return TorletraProfileSavegame.GetFloat(getPropertyString("Id"));

		case LEBlockPropertyType.PTInt:
			return TorletraProfileSavegame.GetInt(getPropertyString("Id"));


		}
		return null;
		
	}
	
	override public string getInfo()
	{
		return "SavegameData "+getPropertyString("Id");
	}
}



/// <summary>
/// Editor registry of variable class names by group, seeded in the static constructor with the five
/// generic kinds.
/// </summary>
public class LEVariablesManager
{
	static Dictionary<string, List<string>> variables;
	/// <summary>
	/// Keeps groups in first-registration order, which the Dictionary does not guarantee.
	/// </summary>
	static List<string> variableKeys;

	static LEVariablesManager()
	{
		variables= new Dictionary<string, List<string>> ();
		variableKeys = new List<string> ();
		addVariable ("Generic", "LEVLocal");
		addVariable ("Generic", "LEVGlobal");
		addVariable("Generic","LEVSavegameData");
		addVariable("Generic","LEVRPGStat");
		addVariable("Generic", "LEVMonobehaviourProperty");
	}

	/// <summary>
	/// Creates the group on first use; registering the same class name twice lists it twice.
	/// </summary>
	public static void addVariable(string variableGroup, string className)
	{
		if(!variables.ContainsKey(variableGroup))
		{
			variables[variableGroup]=new List<string>();
			variableKeys.Add(variableGroup);
		}
		variables [variableGroup].Add (className);
	}

	/// <summary>
	/// Returns the live list rather than a copy, so a caller that changes it changes the registry.
	/// </summary>
	public static List<string> getVariableGroups()
	{
		return variableKeys;
	}

	public static List<string> getVariablesForGroup(string groupName)
	{
		return variables [groupName];
	}


	/// <summary>
	/// Resolves the class with Type.GetType, so an unknown name yields null and CreateInstance
	/// throws. The class also needs a public parameterless constructor, which the link and probe
	/// classes do not have.
	/// </summary>
	public static LEVariable instantiateVariable(string variableName, string graphElementName)
	{
		System.Type t = System.Type.GetType (variableName);

		LEVariable result = (LEVariable)System.Activator.CreateInstance (t);
		
		result.setup (graphElementName);

		return result;
	}
}
#endregion
