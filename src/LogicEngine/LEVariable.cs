/*
 * Abstract base for graph variables. Each variable has named properties built like block
 * properties, and returns its value only for return types that the subclass accepts. Subclasses
 * supply getInfo, compatibleReturnValue and _getValue. getValue checks compatibility before asking
 * for the value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

[System.Serializable]
public abstract class LEVariable : LEGraphElement, LEIPropertiesContainer
{
	public System.Type valueType;

	public class IncompatibleType : System.Exception
	{
		public IncompatibleType() : base()
		{
			
		}
	}
	
	public abstract string getInfo();
	public abstract bool compatibleReturnValue(LEBlockPropertyType returnType);
	protected abstract object _getValue(LEBlockPropertyType returnType);
	public Dictionary<string, LEBProperty> properties = new Dictionary<string, LEBProperty>();
	public List<LEBProperty> connectedProperties = new List<LEBProperty>();

	protected LEVariable() : base()
	{
	}

	public void setup(string variableName)
	{
		active = false;
		name = variableName;
	}

	/// <summary>
	/// The property must exist before its filter is set, which is why _addProperty runs first.
	/// </summary>
	public void addPropertyGameUnit(string name, string filter)
	{
		_addProperty(name, LEBlockPropertyType.PTGameUnit);
		properties[name].setGameUnitFilter(filter);
	}

	public void addProperty(string name, LEBlockPropertyType propertyType) 
	{
		_addProperty(name, propertyType);
	}
	/// <summary>
	/// Adding a name that already exists replaces the earlier property.
	/// </summary>
	public void _addProperty(string name, LEBlockPropertyType propertyType) 
	{
		LEBProperty newProperty = new LEBProperty(name);
		newProperty.propertyType = propertyType;
		properties[name] = newProperty;
	}

	/// <summary>
	/// Each typed getter casts the stored value directly. A property of the wrong type throws a
	/// cast exception, and an unknown name throws a missing-key exception.
	/// </summary>
	public float getPropertyFloat(string name)
	{
		return (float)properties[name].getValue();
	}
	
	public string getPropertyString(string name)
	{
		return (string)properties[name].getValue();
	}
	
	public string getPropertyMethod(string name)
	{
		return (string)properties[name].getValue();
	}
	
	public string getPropertyCatalog(string name)
	{
		return (string)properties[name].getValue();
	}
	
	public bool getPropertyBool(string name)
	{
		return (bool)properties[name].getValue();
	}
	
	public int getPropertyInt(string name)
	{
		return (int)properties[name].getValue();
	}
	
	public Vector3 getPropertyVector3(string name)
	{
		return (Vector3)properties[name].getValue();
	}

	public GameUnit getPropertyGameUnit(string name)
	{
		return (GameUnit)properties[name].getValue();
	}

	public object getPropertyValue(string k)
	{
		return properties[k].getValue();
	}

	public string getDescription()
	{
		return string.Empty;
	}

	/// <summary>
	/// Throws IncompatibleType instead of calling _getValue when the subclass rejects the type, so
	/// _getValue only ever sees accepted types.
	/// </summary>
	public object getValue(LEBlockPropertyType returnType)
	{
		if(!compatibleReturnValue(returnType))
			throw new IncompatibleType();

		object ret = _getValue(returnType);
		return ret;
	}

	public virtual void onPropertyValueChange(string name)
	{
	}

	/// <summary>
	/// Returns null by default, meaning the property has no fixed choices.
	/// </summary>
	public virtual string[] getPropertyOptions(string name)
	{
		return null;
	}
}
