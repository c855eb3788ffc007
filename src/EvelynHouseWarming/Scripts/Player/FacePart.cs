/*
 * Serializable pairing of a face part's name and its texture, both private.
 */
using UnityEngine;
using System;

[Serializable]
public class FacePart
{
    private string partName;
    private Texture2D partImage;
}
