/*
 * Varies the animator's idle: on each physics step where layer 0 is in its "Empty" state and not
 * in a transition, it writes a weighted random index to the WhichIdle integer parameter.
 */
using UnityEngine;
using System.Collections.Generic;

namespace QuameVio
{
	namespace Lannodex
	{
		public class TrappedMivilinAnimationController : MonoBehaviour
		{
			[SerializeField] Animator m_trappedMivilinAnimator = null;
			[SerializeField] List<int> idleWeights = null;

			void FixedUpdate ()
			{
				if (m_trappedMivilinAnimator && !m_trappedMivilinAnimator.IsInTransition(0))
				{
					if (m_trappedMivilinAnimator.GetCurrentAnimatorStateInfo(0).IsName("Empty"))
					{
						m_trappedMivilinAnimator.SetInteger ("WhichIdle", GetRandomWeightedIndex ());	
					}
				}
			}

			/// <summary>
			/// Sums the weights, draws rng in [0, sum) and returns the first index whose running
			/// total exceeds it. Example: weights 1 and 3 give a sum of 4; rng 0 picks index 0, and
			/// rng 1 to 3 pick index 1. All-zero weights or an empty list return 0.
			/// </summary>
			int GetRandomWeightedIndex()
			{
				int weightSum = 0;
				int animationCount = idleWeights.Count;
				for (int i=0; i<animationCount;++i)
				{
					weightSum += idleWeights [i];
				}

				int indexSum = 0;
				int rng = UnityEngine.Random.Range (0, weightSum);
				for (int i=0;i<animationCount;++i)
				{
					indexSum += idleWeights [i];
					if (rng < indexSum)
					{
						return i;
					}
				}
				return 0;
			}

		}
	}
}
