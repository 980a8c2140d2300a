/*
 * Lets an implementer announce a newly created BubbleShooter through an event that passes it
 * along.
 */
using System;
using UnityEngine;

namespace QuameVio.Lannodex {
	public interface IInstaniateBubbleShooter {
		event Action<QuameVio.BubbleShooter.BubbleShooter> BubbleShooterInstantiated;
	}
}
