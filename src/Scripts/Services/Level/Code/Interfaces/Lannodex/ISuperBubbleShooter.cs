/*
 * Exposes a read-only SuperManager through the super property.
 */
using UnityEngine;

namespace QuameVio.Lannodex {
	public interface ISuperBubbleShooter {
		SuperManager super { get; }
	}
}
