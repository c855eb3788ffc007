using System.Collections.Generic;
using UnityEngine;

// The extra parts of a character (weapons, props) that flash along with its body when it is hit, healed or in grace.
public class CustomPartsToFlash : MonoBehaviour
{
    public List<GameObject> partsToFlash = new List<GameObject>();
}
