using UnityEngine;

/// <summary>
/// Carries the enum type given when the attribute is declared on a field.
/// </summary>
public class BitMaskAttribute : PropertyAttribute {
	public System.Type propType;
	//constructor BitMaskAttribute(enumtype). Using a differente type for each enum avoid cross referencing them
	public BitMaskAttribute (System.Type aType) {
		propType = aType;
	}
}
