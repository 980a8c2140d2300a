/*
 * Minimal component that satisfies IPlacematRepositionable by exposing its own transform.
 */
using UnityEngine;

namespace QuameVio.Lannodex
{
	public class BasePlacematRepositionable : MonoBehaviour, IPlacematRepositionable
	{
		Transform IPlacematRepositionable.transform => base.transform;
	}
}
