/*
 * One typed value for SavedataProperties; propertyType says which field is meant, though every
 * field is stored. read copies all fields from another property and clones byteData, so the two
 * never share an array.
 */
using GenericUtilities;
[System.Serializable]
public class SavedataProperty

{
	public SavedataPropertyType propertyType;

	public float floatValue;
	public string stringValue;
	public bool boolValue;
	public int intValue;
	public byte[] byteData;
	public SerializableVector3 vector3Value = new SerializableVector3();

	public void read(SavedataProperty property) {
		this.propertyType = property.propertyType;

		this.floatValue = property.floatValue;
		this.stringValue = property.stringValue;
		this.boolValue = property.boolValue;
		this.intValue = property.intValue;
		this.vector3Value.Set(property.vector3Value.ToVector3());

		this.byteData = null;
		if(property.byteData != null) {
			this.byteData = new byte[property.byteData.Length];
			property.byteData.CopyTo(this.byteData, 0);
		}
	}

}
