/*
 * Supplies the base controller's Spine state and skeleton data from a UI SkeletonGraphic
 * component. SetSkin skips the call when no SkeletonGraphic is assigned, but the property getters
 * assume one is.
 */
using UnityEngine;

namespace QuameVio.Lannodex
{
	public class NpcSkeletonGraphicController : BaseNpcSpineAnimationController
	{
		[SerializeField]
		private Spine.Unity.SkeletonGraphic m_skeletonGraphic;

		protected override Spine.AnimationState animationState
		{
			get
			{
				return m_skeletonGraphic.AnimationState;
			}
		}

		protected override Spine.SkeletonData skeletonData
		{
			get
			{
				return m_skeletonGraphic.SkeletonData;
			}
		}

		public override void SetSkin(string skinName)
		{
			if (m_skeletonGraphic != null)
			{
				m_skeletonGraphic.Skeleton.SetSkin(skinName);
			}
		}
	}
}
