/*
 * Supplies the base controller's Spine state and skeleton data from a SkeletonAnimation component.
 * SetSkin does nothing when that reference is unassigned, but the property getters assume it is
 * set.
 */
using UnityEngine;

namespace QuameVio.Lannodex
{
	public class NpcSkeletonAnimationController : BaseNpcSpineAnimationController
	{
		[SerializeField]
		private Spine.Unity.SkeletonAnimation m_skeletonAnimation;

		protected override Spine.AnimationState animationState
		{
			get
			{
				return m_skeletonAnimation.AnimationState;
			}
		}

		protected override Spine.SkeletonData skeletonData
		{
			get
			{
				return m_skeletonAnimation.SkeletonDataAsset.GetSkeletonData(true);
			}
		}

		public override void SetSkin(string skinName)
		{
			if (m_skeletonAnimation)
			{
				m_skeletonAnimation.skeleton.SetSkin(skinName);
			}
		}
	}
}
