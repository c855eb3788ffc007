/*
 * Holds one named, typed value of a logic block and returns either its own stored value or that of
 * a linked variable. Storage has one field per kind of value, and propertyType picks which one is
 * live. Game units and catalog entries are kept as strings and resolved on each read. Linking
 * keeps the variable's connectedProperties list in step with _linkedVariable. Custom serialization
 * writes every field and reads older data with defaults for the fields it may lack.
 */
using UnityEngine;
using GenericUtilities;
using System.Collections.Generic;
using System;
using System.Runtime.Serialization;

[Serializable]
public class LEBProperty : ISerializable {
    public string name;
    public LEBlockPropertyType propertyType;
    public bool canChangeType = false;
    public float floatValue;
    public bool boolValue;
    public int intValue;
    public LEVariable _linkedVariable = null;
    public bool canLinkVaraible = true;
    public string stringValue = string.Empty;
    public SerializableVector3 vector3Value = new SerializableVector3();
    public string gameUnitFilter = string.Empty;

    /// <summary>
    /// Maps a runtime type to its property kind by exact type comparison, so any other type, a
    /// subclass included, gives null.
    /// </summary>
    public static LEBlockPropertyType? getPropertyType(System.Type t) {
        if(t == typeof(bool))
            return LEBlockPropertyType.PTBool;
        if(t == typeof(string))
            return LEBlockPropertyType.PTString;
        if(t == typeof(int))
            return LEBlockPropertyType.PTInt;
        if(t == typeof(float))
            return LEBlockPropertyType.PTFloat;
        if(t == typeof(Vector3))
            return LEBlockPropertyType.PTVector3;
        if(t == typeof(GameUnit))
            return LEBlockPropertyType.PTGameUnit;

        return null;
    }
    /// <summary>
    /// Reverse mapping; PTMethod, PTCatalog and any other kind yield null.
    /// </summary>
    public static System.Type getPropertyType(LEBlockPropertyType t) {
        switch(t) {
            case LEBlockPropertyType.PTBool:
                return typeof(bool);
            case LEBlockPropertyType.PTString:
                return typeof(string);
            case LEBlockPropertyType.PTInt:
                return typeof(int);
            case LEBlockPropertyType.PTFloat:
                return typeof(float);
            case LEBlockPropertyType.PTVector3:
                return typeof(Vector3);
            case LEBlockPropertyType.PTGameUnit:
                return typeof(GameUnit);
        }
        return null;
    }

    public LEBProperty(string name) {
        this.name = name;
    }

    /// <summary>
    /// Fields wrapped in try blocks are optional in the stream and fall back to defaults when
    /// missing. propertyType, the value fields and vector3Value are required, so a stream without
    /// any of them throws here.
    /// </summary>
    public LEBProperty(SerializationInfo info, StreamingContext ctxt) {
        try
        {
            name = (string)info.GetValue("name", typeof(string));
        }
        catch
        {
        }
        try
        {
            canChangeType = (bool)info.GetValue("canChangeType", typeof(bool));
        }
        catch
        {
            canChangeType = false;
        }

        try
        {
            canLinkVaraible = (bool)info.GetValue("canLinkVaraible", typeof(bool));
        }
        catch
        {
            canLinkVaraible = true;
        }

        propertyType = (LEBlockPropertyType)((int)info.GetValue("propertyType", typeof(LEBlockPropertyType)));
        floatValue = (float)info.GetValue("floatValue", typeof(float));
        stringValue = (string)info.GetValue("stringValue", typeof(string));
        boolValue = (bool)info.GetValue("boolValue", typeof(bool));
        intValue = (int)info.GetValue("intValue", typeof(int));
        vector3Value = (SerializableVector3)info.GetValue("vector3Value", typeof(SerializableVector3));

        try
        {
            gameUnitFilter = (string)info.GetValue("gameUnitFilter", typeof(string));
        } catch
        {
            gameUnitFilter = string.Empty;
        }

        try
        {
            _linkedVariable = (LEVariable)info.GetValue("_linkedVariable", typeof(LEVariable));
        }
        catch
        {
            _linkedVariable = null;
        }
    }

    public LEVariable linkedVariable {
        get { return _linkedVariable; }
        set {
        }
    }

    /// <summary>
    /// Copies every value and flag but not _linkedVariable, so the copy starts unlinked and appears
    /// in no variable's connectedProperties.
    /// </summary>
    public LEBProperty clone() {
        LEBProperty bp = new LEBProperty(name) {
            propertyType = propertyType,
            canChangeType = canChangeType,
            canLinkVaraible = canLinkVaraible,

            floatValue = floatValue,
            stringValue = stringValue,
            boolValue = boolValue,
            intValue = intValue,
            vector3Value = vector3Value,
            gameUnitFilter = gameUnitFilter
        };
        return bp;
    }

    /*
     func to enforce unlinking and linking from within the classes
     instead of modifying the variable from outside
     needed to ensure consistency
     */
    public void unlinkVariable() {
        // Removing this property from the old variable's list before clearing the field keeps both
        // sides consistent; when already unlinked, only the field is cleared.
        if(_linkedVariable != null)
            _linkedVariable.connectedProperties.Remove(this);
        _linkedVariable = null;
    }
    /// <summary>
    /// The Contains guard means linking twice to the same variable leaves a single entry in its
    /// list. A null variable throws when its list is accessed.
    /// </summary>
    public void linkVariable(LEVariable variable) {
        _linkedVariable = variable;
        if(!variable.connectedProperties.Contains(this))
            variable.connectedProperties.Add(this);
    }
    /// <summary>
    /// Writes all fields under the same keys the deserializing constructor reads, the linked
    /// variable included.
    /// </summary>
    public void GetObjectData(SerializationInfo info, StreamingContext ctxt) {
        info.AddValue("name", name);
        info.AddValue("propertyType", propertyType);
        info.AddValue("canChangeType", canChangeType);
        info.AddValue("canLinkVaraible", canLinkVaraible);

        info.AddValue("floatValue", floatValue);
        info.AddValue("stringValue", stringValue);
        info.AddValue("boolValue", boolValue);
        info.AddValue("intValue", intValue);
        info.AddValue("vector3Value", vector3Value);
        info.AddValue("gameUnitFilter", gameUnitFilter);
        info.AddValue("_linkedVariable", _linkedVariable);
    }

    /// <summary>
    /// Copies every public field of p onto this instance by reflection, so fields added later are
    /// picked up without editing this method. The link is copied as a plain reference and no
    /// connectedProperties list is touched.
    /// </summary>
    public void readFrom(LEBProperty p) {
        // using reflection for compatibility with further versions
        System.Reflection.FieldInfo[] field = typeof(LEBProperty).GetFields();
        foreach(System.Reflection.FieldInfo f in field) {
            f.SetValue(this, f.GetValue(p));
        }
        System.Reflection.PropertyInfo[] prop = typeof(LEBProperty).GetProperties();
        foreach(System.Reflection.PropertyInfo f in prop) {
            f.SetValue(this, f.GetValue(p, null), null);
        }
    }

    // =================================
    #region value getters
    // =================================

    public bool isLinkedVariableCompatible() {
        // No link counts as compatible, which lets getValue fall back to the stored value.
        if(linkedVariable == null)
            return true;
        return linkedVariable.compatibleReturnValue(propertyType);
    }

    /// <summary>
    /// A linked variable that can return this kind wins. An incompatible link is ignored and the
    /// property's own stored value is returned instead.
    /// </summary>
    public object getValue() {
        if (linkedVariable != null) {
            if(isLinkedVariableCompatible()) {
                return linkedVariable.getValue(propertyType);
            }
        }

        switch(propertyType) {
            case LEBlockPropertyType.PTBool:
                return boolValue;

            case LEBlockPropertyType.PTString:
            case LEBlockPropertyType.PTMethod:
                return stringValue;

            case LEBlockPropertyType.PTInt:
                return intValue;

            case LEBlockPropertyType.PTFloat:
                return floatValue;

            case LEBlockPropertyType.PTVector3:
                return vector3Value.ToVector3();

            case LEBlockPropertyType.PTGameUnit:
                // Game units are stored as an ID string and looked up in the scene on every read.
                return SceneManager.Self.getRpgUnit(stringValue);

            case LEBlockPropertyType.PTCatalog:
                return CatalogManager.Self[stringValue];
        }

        return null;
    }

    // =================================
    #endregion
    // =================================

    // =================================
    #region value setters
    // =================================

    public void setValue(object val) {
        // The kind comes from val's runtime type, so a string always turns the property into
        // PTString, even if it was PTMethod or PTCatalog. An unmapped type makes .Value throw
        // InvalidOperationException, and a null val throws even earlier on GetType.
        propertyType = getPropertyType(val.GetType()).Value;
        switch(propertyType) {
            case LEBlockPropertyType.PTBool:
                boolValue = (bool)val;
                break;

            case LEBlockPropertyType.PTString:
            case LEBlockPropertyType.PTMethod:
                stringValue = (string)val;
                break;

            case LEBlockPropertyType.PTInt:
                intValue = (int)val;
                break;

            case LEBlockPropertyType.PTFloat:
                floatValue = (float)val;
                break;

            case LEBlockPropertyType.PTVector3:
                vector3Value.Set((Vector3)val);
                break;

            case LEBlockPropertyType.PTGameUnit:
                // Only the unit's ID from its Generics stats is kept; getValue resolves it back
                // through the scene.
                stringValue = ((GameUnit)val).rpgUnit.objectStats["Generics"]["ID"].asString;
                break;
            case LEBlockPropertyType.PTCatalog:
                stringValue = (string)val;
                break;
        }
    }
    /// <summary>
    /// The typed overloads write only their value slot and leave propertyType as it is.
    /// </summary>
    public void setValue(float val) {
        floatValue = val;
    }
    public void setValue(string val) {
        stringValue = val;
    }
    public void setValue(bool val) {
        boolValue = val;
    }
    public void setValue(int val) {
        intValue = val;
    }
    public void setValue(Vector3 val) {
        vector3Value.Set(val);
    }
    public void setGameUnitFilter(string filter) {
        gameUnitFilter = filter;
    }

    // =================================
    #endregion
    // =================================
}
