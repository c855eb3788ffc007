/*
 * Reacts to named property changes and lists the allowed options for each property name.
 */
using UnityEngine;

public interface LEIPropertiesContainer
{
    void onPropertyValueChange(string name);
    string[] getPropertyOptions(string name);
}
