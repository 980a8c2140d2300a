using System;
using UnityEngine;

namespace QuameVio.Lannodex
{

	/// <summary>
	/// Animation surface for NPCs. Lose and PlaySuperMivilinAnim take a callback that the Spine
	/// implementation invokes when the clip ends or cannot play.
	/// </summary>
	public abstract class BaseNpcAnimationController : MonoBehaviour
	{
		public abstract void SetSkin(string skinName);
		public abstract void Idle();
		public abstract void Hit();
		public abstract void Miss();
		public abstract void Super();
		public abstract void Win();
		public abstract void Lose(Action finishedCallback = null);

		/// <summary>
		/// Loop the given animation clip name.
		/// </summary>
		public abstract void LoopSuperMivilinAnim(string animClipName);
		
		/// <summary>
		/// Play (once) the given animation clip name, and call finishedCallback when it completes.
		/// </summary>
		public abstract void PlaySuperMivilinAnim(string animClipName, Action finishedCallback);
	}

}
