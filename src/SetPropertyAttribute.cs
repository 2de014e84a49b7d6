/*
 * Unity property attribute carrying a property name and a settable dirty flag.
 */
using UnityEngine;

public class SetPropertyAttribute : PropertyAttribute {
	public SetPropertyAttribute(string name) {
		this.Name = name;
	}
	public string Name {
		get;
		private set;
	}

	public bool IsDirty { get; set; }
}
