/*
 * Static registry that creates one RPGUnit per material name. Each unit is indexed by name and by
 * the name's string hash, so cells tagged with hashes can find their unit.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

public class TilesMaterialManager : MonoBehaviour {
    public static Dictionary<string, RPGUnit> allMaterials = new Dictionary<string, RPGUnit>();
    public static Dictionary<int, RPGUnit> allMaterialsHash = new Dictionary<int, RPGUnit>();

    public static void registerMaterial(string materialName)
    {
        if (allMaterials.ContainsKey(materialName))
            return;

        RPGUnit unit = new RPGUnit();
        unit.init(materialName);
        allMaterials.Add(materialName, unit);
        // If two different names share a hash code, Add throws, after the name entry has already
        // been added.
        allMaterialsHash.Add(materialName.GetHashCode(), unit);
    }
    public static RPGUnit getMaterialRpgUnit(string materialName)
    {
        if (allMaterials.ContainsKey(materialName))
            return allMaterials[materialName];

        // Unregistered names and hashes return null rather than throwing.
        return null;
    }
    public static RPGUnit getMaterialRpgUnit(int material)
    {
        if (allMaterialsHash.ContainsKey(material))
            return allMaterialsHash[material];
        return null;
    }
}
