/*
 * Extension methods for System.Xml nodes that build child elements and attributes through the
 * node's owner document, and read typed attribute values that fall back to a default when the
 * attribute is absent. Float parsing uses the invariant culture, so a dot is the decimal separator
 * whatever the locale. A vector value is read from three attributes named with x, y and z
 * suffixes.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace GartaLin.Utils {
    public static class XmlExtensions {
        public static XmlNode AppendChildFast(this XmlNode self, string name, Dictionary<string, string> attributes) {
            // self must belong to a document, because nodes and attributes are created through
            // OwnerDocument.
            XmlNode node = self.OwnerDocument.CreateNode(XmlNodeType.Element, name, string.Empty);
            
            self.AppendChild(node);

            // A null dictionary gives an element with no attributes.
            if (attributes != null) {
                foreach(var item in attributes) {
                    var attr = self.OwnerDocument.CreateAttribute(item.Key);
                    attr.InnerText = item.Value;
                    node.Attributes.Append(attr);
                }
            }

            return node;
        }

        public static void AppendAttribute(this XmlNode self, string key, string value) {
            var attr = self.OwnerDocument.CreateAttribute(key);
            attr.InnerText = value;
            self.Attributes.Append(attr);
        }

        public static string GetStringAttribute(this XmlNode self, string name, string defaultValue = "") {
            if (self.Attributes[name] != null) {
                return self.Attributes[name].Value;
            }
            return defaultValue;
        }

        public static float GetFloatAttribute(this XmlNode self, string name, float defaultValue = 0f) {
            if (self.Attributes[name] != null) {
                // Only a missing attribute returns the default; a present but malformed value
                // makes float.Parse throw.
                return float.Parse(self.Attributes[name].Value, System.Globalization.CultureInfo.InvariantCulture);
            }
            return defaultValue;
        }

        public static bool GetBoolAttribute(this XmlNode self, string name, bool defaultValue = false) {
            if (self.Attributes[name] != null) {
                return bool.Parse(self.Attributes[name].Value);
            }
            return defaultValue;
        }

        /// <summary>
        /// For name "pos" this reads posx, posy and posz; each missing component keeps its value
        /// from defaultValue.
        /// </summary>
        public static Vector3 GetVector3Attribute(this XmlNode self, string name, Vector3 defaultValue) {
            Vector3 value = defaultValue;
            value.x = self.GetFloatAttribute(name + "x", value.x);
            value.y = self.GetFloatAttribute(name + "y", value.y);
            value.z = self.GetFloatAttribute(name + "z", value.z);
            return value;
        }
    }
}
