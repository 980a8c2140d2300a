/*
 * Holds a public BubbleShooter reference for other components to read.
 */
using UnityEngine;

namespace QuameVio.ExampleProject
{
	public class SegmentedBubbleShooterInitializer : MonoBehaviour
	{
		public BubbleShooter.BubbleShooter bubbleShooter;
	}
}
