/*
 * Base node of the logic graph: a block owns named properties and sockets, which subclasses define
 * in setup and react to through the virtual hooks. Both dictionaries exist before setup and init
 * run, so overrides can add entries at once. Count-driven helpers grow or shrink numbered sockets
 * and properties. refreshBlock reconciles a loaded block with the layout its type builds now, and
 * the typed getters read values through LEBProperty.getValue.
 */
using UnityEngine;
using GenericUtilities;
using System.Collections.Generic;

[System.Serializable]
public class LEBlock : LEIPropertiesContainer {
    public Dictionary<string, LEBProperty> properties;
    public Dictionary<string, LESocket> sockets;

	public bool triggerCatcher = false;
	public bool collisionCatcher = false;
	public bool messageCatcher = false;

    public LEState parentState = null;


	/// <summary>
	/// setup and init are virtual and called from this constructor. An override therefore runs
	/// before the derived constructor's body and while parentState is still null.
	/// </summary>
	public LEBlock() {
        properties = new Dictionary<string, LEBProperty>();
        sockets = new Dictionary<string, LESocket>();
        setup();
        init();
    }

    public int countExistingSockets(string socketName) {
        return countExistingProperties(socketName, sockets);
    }
    public int countExistingProperties(string socketName) {
        return countExistingProperties(socketName, properties);
    }
    /// <summary>
    /// Counts every key that starts with the prefix, so other names sharing that prefix are counted
    /// as well. Numbered entries are named prefix1, prefix2 and so on.
    /// </summary>
    public int countExistingProperties<T>(string socketName, Dictionary<string, T> dict) {
        int i = 0;
        foreach(KeyValuePair<string, T> kv in dict) {
            if(kv.Key.StartsWith(socketName)) {
                i++;
            }
        }

        return i;
    }


    /// <summary>
    /// Makes the number of prefix-numbered sockets match the int in countProperty, numbering from
    /// 1. For example, a count of 2 with Out1 to Out4 present disconnects and removes Out3 and
    /// Out4. A count of 5 with two present adds Out3 to Out5 as Multiple sockets. A missing count
    /// property throws KeyNotFoundException.
    /// </summary>
    public void refreshSockets(string socketName, string countProperty = "Count") {
        int newCount = getPropertyInt(countProperty);
        int currentCount = countExistingSockets(socketName);

        if(newCount < currentCount) {
            List<LESocket> toRemove = new List<LESocket>();
            for(int i = newCount+1; i <= currentCount; i++) {
                if(sockets.ContainsKey(socketName+i))
                    toRemove.Add(sockets[socketName+i]);
            }
            // Removal uses s.name, which addSocket sets to the same string as the dictionary key.
            foreach(LESocket s in toRemove) {
                s.disconnect();
                sockets.Remove(s.name);
            }
        } else {
            for(int i = currentCount+1; i <= newCount; i++) {
                addSocket(socketName + i, LESocketType.Multiple);
            }
        }
    }
    /// <summary>
    /// Same as refreshSockets but for properties. Removed ones are unlinked from their variable
    /// first, and new ones start as PTString properties with an empty string.
    /// </summary>
    public void refreshProperties(string propertyName, string countProperty = "Count") {
        int newCount = getPropertyInt(countProperty);
        int currentCount = countExistingProperties(propertyName);

        if(newCount < currentCount) {
            List<LEBProperty> toRemove = new List<LEBProperty>();
            for(int i = newCount+1; i <= currentCount; i++) {
                if(properties.ContainsKey(propertyName+i))
                    toRemove.Add(properties[propertyName+i]);
            }
            foreach(LEBProperty p in toRemove) {
                p.unlinkVariable();
                properties.Remove(p.name);
            }
        } else {
            for(int i = currentCount+1; i <= newCount; i++) {
                addProperty(propertyName + i, LEBlockPropertyType.PTString);
            }
        }
    }
    /// <summary>
    /// Builds a fresh instance of the runtime type, which needs a parameterless constructor; its
    /// setup gives the current layout. Properties of the same kind keep their values and links,
    /// missing ones are added as defaults, and ones whose kind changed are unlinked and replaced.
    /// Entries absent from the fresh instance are left in place.
    /// </summary>
    public void refreshBlock() {
        LEBlock newBlock = (LEBlock)System.Activator.CreateInstance(GetType());
        foreach(KeyValuePair<string, LEBProperty> p in newBlock.properties) {
            if(properties.ContainsKey(p.Key) && properties[p.Key].propertyType == p.Value.propertyType) {
                // same key and same value type,
                // do nothing
            } else {
                // After this add the kinds match, so the replacement check below skips a newly
                // added key.
                if(!properties.ContainsKey(p.Key)) {
                    // if not add
                    properties[p.Key] = p.Value.clone();
                }
                if(properties.ContainsKey(p.Key) && properties[p.Key].propertyType != p.Value.propertyType) {
                    // if type changed
                    properties[p.Key].unlinkVariable();
                    properties[p.Key] = p.Value.clone();
                } 
            }
        }
        // Sockets are compared on type, mode and value type. A changed socket is disconnected and
        // overwritten through addSocket, which also sets this block and parentState as its
        // parents.
        foreach(KeyValuePair<string, LESocket> p in newBlock.sockets) {
            if(sockets.ContainsKey(p.Key) && sockets[p.Key].type == p.Value.type && sockets[p.Key].mode == p.Value.mode && sockets[p.Key].valueType == p.Value.valueType) {
                // same key and same value type,
                // do nothing
            } else {
                if(!sockets.ContainsKey(p.Key)) {
                    // if not then add
                    addSocket(p.Value.name, p.Value.type, p.Value.valueType, p.Value.mode);
                }
                if(sockets.ContainsKey(p.Key)) {
                    // if type or something changed
                    if(sockets[p.Key].type != p.Value.type || sockets[p.Key].mode != p.Value.mode || sockets[p.Key].valueType != p.Value.valueType) {
                        sockets[p.Key].disconnect();
                        addSocket(p.Value.name, p.Value.type, p.Value.valueType, p.Value.mode);
                    }
                }
            }
        }

    }



    /// <summary>
    /// Overwrites any socket with the same name. parentElement takes parentState as it is at this
    /// moment, which is null for sockets made during construction.
    /// </summary>
    public void addSocket(string name, LESocketType _type, System.Type valueType = null, LESocketMode mode = LESocketMode.Out) {
        LESocket newSocket = new LESocket();
        newSocket.name = name;
        newSocket.type = _type;
        newSocket.mode = mode;

        newSocket.valueType = valueType;

        newSocket.parentBlock = this;
        newSocket.parentElement = parentState;

        sockets[name] = newSocket;
    }

    /// <summary>
    /// _addProperty creates the entry with the given kind, then the typed setValue fills only its
    /// value slot. The kind passed in is kept even if it differs from the default's type.
    /// </summary>
    public void addProperty(string name, LEBlockPropertyType propertyType, float defaultValue) {
        _addProperty(name, propertyType);
        properties[name].setValue(defaultValue);
    }
    public void addProperty(string name, LEBlockPropertyType propertyType, string defaultValue) {
        _addProperty(name, propertyType);
        properties[name].setValue(defaultValue);
    }
    public void addProperty(string name, LEBlockPropertyType propertyType, int defaultValue) {
        _addProperty(name, propertyType);
        properties[name].setValue(defaultValue);
    }
    public void addProperty(string name, LEBlockPropertyType propertyType, bool defaultValue) {
        _addProperty(name, propertyType);
        properties[name].setValue(defaultValue);
    }
    public void addProperty(string name, LEBlockPropertyType propertyType, SerializableVector3 defaultValue) {
        _addProperty(name, propertyType);
        properties[name].setValue(defaultValue.ToVector3());
    }
    public void addPropertyGameUnit(string name, string filter) {
        _addProperty(name, LEBlockPropertyType.PTGameUnit);
        properties[name].setGameUnitFilter(filter);
    }

    public void addProperty(string name, LEBlockPropertyType propertyType) {
        _addProperty(name, propertyType);
    }

    public void _addProperty(string name, LEBlockPropertyType propertyType) {
        LEBProperty np = new LEBProperty(name);
        np.propertyType = propertyType;
        properties[name] = np;
    }

    // PROPERTY GETTERS
    public float getPropertyFloat(string name) {
        // These getters index the dictionary directly, so an unknown name throws
        // KeyNotFoundException. The cast throws if the stored or linked value has another type.
        return (float)properties[name].getValue();
    }

    public string getPropertyString(string name) {
        return (string)properties[name].getValue();
    }
    public string getPropertyMethod(string name) {
        return (string)properties[name].getValue();
    }
    public string getPropertyCatalog(string name) {
        return (string)properties[name].getValue();
    }

    /// <summary>
    /// Unlike the other getters, a missing name yields false instead of throwing.
    /// </summary>
    public bool getPropertyBool(string name) {
        if(!properties.ContainsKey(name))
            return false;
        return (bool)properties[name].getValue();
    }

    public int getPropertyInt(string name) {
        return (int)properties[name].getValue();
    }

    public Vector3 getPropertyVector3(string name) {
        return (Vector3)properties[name].getValue();
    }

    public GameUnit getPropertyGameUnit(string name) {
        return (GameUnit)properties[name].getValue();
    }

    public object getPropertyValue(string k) {
        return properties[k].getValue();
    }

    public virtual string[] getPropertyOptions(string name) {
        return null;
    }
	/// <summary>
	/// A missing socket is only logged. Otherwise the value goes out through that socket first, and
	/// only after that is parentState deactivated, if asked.
	/// </summary>
	public virtual void propagate(string socketName = "Propagate", bool deactivate = false, object value = null) {
		if(!sockets.ContainsKey(socketName)) {
			Debug.LogError("Could not fine socket: "+socketName);
			return;
		}
		sockets[socketName].propagate(value);

        if(deactivate) 
		    parentState.deactivate();
	}

    public virtual string stringInfo() { return "generic"; }
    public virtual string getName() { return "generic"; }
    public virtual string getDescription() { return "generic description of this block"; }
    public virtual void setup() { }
    public virtual void init() { }
    public virtual void reset() { }
    /// <summary>
    /// Hooks for subclasses; the base versions do nothing and onActivate reports false.
    /// </summary>
    public virtual bool onActivate() { return false; }
    public virtual void onDeactivate() { }

    public virtual void onPropertyValueChange(string name) { }

	public virtual void onInputSocket(string name, object value) { }

	public virtual void onMessageReceived(MDMessage message) { }

	// stuff for catchers
	public virtual void onTriggerEnter() {}
	public virtual void onTriggerExit() {}
	public virtual void onTriggerStay() {}

	public virtual void onCollisionEnter() {}
	public virtual void onCollisionExit() {}
	public virtual void onCollisionStay() {}
}
