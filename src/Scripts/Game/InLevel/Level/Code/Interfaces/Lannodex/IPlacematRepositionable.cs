/*
 * Exposes only a read-only Transform; a Unity component meets it through its own inherited
 * transform property.
 */
using UnityEngine;

namespace QuameVio.Lannodex {
	public interface IPlacematRepositionable {
		Transform transform { get; }
	}
}
