/*
 * Feeds an Animator the NPC type plus a random idle offset and speed, so NPCs of the same type
 * animate out of step. It also sets the sorting layer on the skeleton's MeshRenderer.
 */
using System;
using QuameVio.BubbleShooter;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
	public class CollectNpcAnimController : MonoBehaviour
	{
		[SerializeField]
		private Spine.Unity.SkeletonAnimator m_skeletonAnimator;

		[SerializeField]
		private Animator m_animator;

		[SerializeField]
		private Graphic m_clickTarget;

		public Graphic clickTarget
		{
			get
			{
				return m_clickTarget;
			}
		}

		public void SetAnimatorNpcType(int animatorNpcType)
		{
			m_animator.SetInteger("NpcType", animatorNpcType);
			m_animator.SetFloat("IdleOffset", UnityEngine.Random.value);
			m_animator.SetFloat("SpeedMultiplier", UnityEngine.Random.Range(0.9f, 1.1f));
			LogIt.Log("IdleOffet set to " + m_animator.GetFloat("IdleOffset"));
			// The trigger fires after the parameters are set, so the refreshed state reads the new
			// type, offset and speed; the speed lies between 0.9 and 1.1.
			m_animator.SetTrigger("RefreshNpcType");
		}

		public virtual void SetSortingLayer(string sortingLayer)
		{
			m_skeletonAnimator.GetComponent<MeshRenderer>().sortingLayerName = sortingLayer;
		}
	}

}
