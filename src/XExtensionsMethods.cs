/*
 * Extension methods that read optional XML attributes from an XElement and return a default when
 * the attribute is absent.
 */
using System.Xml.Linq;
using UnityEngine;

public static class XExtensionsMethods {
	public static string AttributeValueOrDefault(this XElement element, string name) {
		return AttributeValueOrDefault(element, name, string.Empty);
	}

	public static string AttributeValueOrDefault(this XElement element, string name, string defaultValue) {
		if(element.Attribute(name) != null)
			return element.Attribute(name).Value;
		return defaultValue;
	}

	public static bool AttributeValueAsBoolean(this XElement element, string name) {
		return AttributeValueAsBoolean(element, name, false);
	}

	public static bool AttributeValueAsBoolean(this XElement element, string name, bool defaultValue) {
		if(element.Attribute(name) != null)
			return element.Attribute(name).Value.ToLower() == "true";
		return defaultValue;
	}
}
