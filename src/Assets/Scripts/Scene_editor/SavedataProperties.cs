/*
 * String-keyed bag of typed values that components fill on save and read on load, serializable to
 * a file with BinaryFormatter. Each setter creates the key on first use, stores the value and sets
 * its type tag. Each getter creates a missing key holding the given default, so reading also adds
 * entries that later serialization writes out. deserializeFromFile returns null on any failure,
 * while serializeToFile logs the error and returns false.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;


using System.Runtime.Serialization.Formatters.Binary;

[System.Serializable]
public class SavedataProperties {
	
	private Dictionary<string, SavedataProperty> properties = new Dictionary<string, SavedataProperty>();

	/// <summary>
	/// Returns a fresh array, so callers can change the bag while looping over the result.
	/// </summary>
	public string[] keys {
		get {
			string[] tmp = new string[this.properties.Count];
			this.properties.Keys.CopyTo(tmp, 0);
			return tmp;
		}
	}

	/// <summary>
	/// Unlike the get methods, throws KeyNotFoundException for a missing key instead of creating
	/// it.
	/// </summary>
	public SavedataProperty this [string key] {
		get {
			return this.properties[key];
		}
	}

	/// <summary>
	/// Returns true only when the key was just added; the getters use this to decide whether to
	/// store their default.
	/// </summary>
	private bool fillKey(string key) {
		
		
		if(!this.properties.ContainsKey(key)) {
			this.properties.Add(key, new SavedataProperty());
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Copies the given property's values into this bag's own entry rather than keeping the passed
	/// reference.
	/// </summary>
	public void set(string key, SavedataProperty property) {
		this.fillKey(key);
		this.properties[key].read(property);
	}

	public void setFloat(string key, float v) {
		
		this.fillKey(key);
		this.properties[key].floatValue = v;
		this.properties[key].propertyType = SavedataPropertyType.Float;
	}

	public void setString(string key, string v) {
		
		this.fillKey(key);
		this.properties[key].stringValue = v;
		this.properties[key].propertyType = SavedataPropertyType.String;
	}

	public void setBool(string key, bool v) {
		
		this.fillKey(key);
		this.properties[key].boolValue = v;
		this.properties[key].propertyType = SavedataPropertyType.Bool;
	}

	public void setInt(string key, int v) {
		
		this.fillKey(key);
		this.properties[key].intValue = v;
		this.properties[key].propertyType = SavedataPropertyType.Int;
	}

	public void setVector3(string key, Vector3 v) {
		
		this.fillKey(key);
		this.properties[key].vector3Value.Set(v);
		this.properties[key].propertyType = SavedataPropertyType.Vector3;
	}

	public void setByteData(string key, byte[] data) {
		
		this.fillKey(key);
		this.properties[key].byteData = data;
		this.properties[key].propertyType = SavedataPropertyType.ByteData;
	}

	/// <summary>
	/// Example: getFloat("speed", 2) on a new bag stores and returns 2; a later getFloat("speed",
	/// 5) still returns 2 because the key now exists.
	/// </summary>
	public float getFloat(string key, float defaultValue = 0) {
		if(this.fillKey(key)) {
			this.properties[key].floatValue = defaultValue;
		}
		
		return this.properties[key].floatValue;
	}

	public string getString(string key, string defaultValue = null) {
		if(this.fillKey(key)) {
			this.properties[key].stringValue = defaultValue;
		}
		
		return this.properties[key].stringValue;
	}

	public bool getBool(string key, bool defaultValue = false) {
		if(this.fillKey(key)) {
			this.properties[key].boolValue = defaultValue;
		}
		return this.properties[key].boolValue;
	}

	public int getInt(string key, int notFound = 0) {
		if(this.fillKey(key)) {
			this.properties[key].intValue = notFound;
		}
		
		return this.properties[key].intValue;
	}

	public Vector3 getVector3(string key, Vector3 defaultValue = default(Vector3)) {
		if(this.fillKey(key)) {
			this.properties[key].vector3Value.Set(defaultValue);
		}

		return this.properties[key].vector3Value.ToVector3();
	}

	/// <summary>
	/// Takes no default: a missing key is added and its byteData, null on a new property, is
	/// returned.
	/// </summary>
	public byte[] getByteData(string key) {
		this.fillKey(key);
		return this.properties[key].byteData;
	}

	public static SavedataProperties deserializeFromFile(string file) {


		// Any exception, such as a missing file or an unreadable stream, yields null.
		try {
			System.IO.Stream stream = System.IO.File.Open(file, FileMode.Open, FileAccess.Read);
			BinaryFormatter bformatter = new BinaryFormatter();
			bformatter.Binder = new VersionDeserializationBinder(); 
			SavedataProperties properties = (SavedataProperties) bformatter.Deserialize(stream);

			stream.Close();

			return properties;
		} catch {
			return null;
		}
	}

	/// <summary>
	/// FileMode.Create replaces an existing file. Any exception is logged and gives false.
	/// </summary>
	public bool serializeToFile(string file) {
		try {
			System.IO.Stream writestream = System.IO.File.Open(file, FileMode.Create);
			BinaryFormatter binaryformatter = new BinaryFormatter();
			binaryformatter.Binder = new VersionDeserializationBinder();

			binaryformatter.Serialize(writestream, this);
			writestream.Close();
		} catch(System.Exception e) {
			Debug.LogError("Cant serialize properties to file: " + e.ToString());
			return false;
		}
		return true;
	}
}
