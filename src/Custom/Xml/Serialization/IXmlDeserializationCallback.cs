/*
 * Lets an object be notified through OnXmlDeserialization, given the object sending the notice.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Xml;
using System;

using Custom.Xml.Serialization;

namespace Custom.Xml.Serialization
{
    public interface IXmlDeserializationCallback
    {
        void OnXmlDeserialization(System.Object sender);
    }
}
