/*
 * Drives track 0 of a Spine skeleton for an NPC, with subclasses supplying the AnimationState and
 * SkeletonData it reads. Hit, Miss, Super and Win each play one clip and queue the first idle clip
 * to loop after it. Lose and PlaySuperMivilinAnim instead record a clip name and a callback, and
 * HandleAnimEnd invokes that callback when the named clip completes. Every play path checks
 * HasClip first and returns, or runs the callback at once, when the clip is absent. Separately,
 * OnEnable binds HandleComplete, which swaps in a weighted random idle whenever an idle clip
 * finishes a loop.
 */
using System;
using System.Collections;
using UnityEngine;

namespace QuameVio.Lannodex
{	
	public abstract class BaseNpcSpineAnimationController : BaseNpcAnimationController
	{
		/// <summary>
		/// Index 0 is the default idle that Idle, Hit, Miss, Super and Win return to, so the array
		/// needs at least one entry. Random idle switching needs at least two.
		/// </summary>
		[SerializeField]
		private IdleClip[] m_idleClips;

		[SerializeField]
		private SometimesClip m_hitClip;

		[SerializeField]
		private SometimesClip m_missClip;

		[SerializeField]
		private string m_winClipName;

		[SerializeField]
		private string m_superClipName = "Super";

		[SerializeField]
		private string m_loseClipName = "Lose";

		/// <summary>
		/// Name of the clip whose completion should fire m_animFinishedCallback. HandleAnimEnd
		/// ignores completions of any other clip.
		/// </summary>
		private string m_playingAnimClipName;
		private Action m_animFinishedCallback;

		/// <summary>
		/// Created in Awake and refilled from m_idleClips before every pick.
		/// </summary>
		private Raffle<string> m_idleRaffle;

		/// <summary>
		/// Both may still be null while the subclass's Spine component is initializing, which is
		/// why Bind polls animationState.
		/// </summary>
		protected abstract Spine.AnimationState animationState { get; }
		protected abstract Spine.SkeletonData skeletonData { get; }

		void Awake()
		{
			m_idleRaffle = new Raffle<string>();
		}

		public override void Idle()
		{
			LogIt.Warn("Use animator states, not code to change animations!");

			animationState.SetAnimation(0, m_idleClips[0].name, true);
		}

		public override void Lose(Action finishedCallback = null)
		{
			// On any failure the callback still runs immediately, so a caller waiting on it is not
			// left pending.
			if (animationState == null || string.IsNullOrEmpty(m_loseClipName) || !HasClip(m_loseClipName))
			{
				LogIt.Error("NpcAnimationController", "Null m_loseClipName or missing m_loseClipName");
				if (finishedCallback != null)
				{
					finishedCallback();
				}
				return;
			}

			m_playingAnimClipName = m_loseClipName;
			// Removing before adding keeps a single HandleAnimEnd subscription, however many times
			// Lose or PlaySuperMivilinAnim is called.
			animationState.Complete -= HandleAnimEnd;
			animationState.Complete += HandleAnimEnd;
			m_animFinishedCallback = finishedCallback;
			animationState.SetAnimation(0, m_loseClipName, false);
		}

		public override void Hit()
		{
			LogIt.Warn("Use animators not code to switch Spine animation clips!");

			if (animationState == null || string.IsNullOrEmpty(m_hitClip.name) || !HasClip(m_hitClip.name))
			{
				return;
			}
			// Random.value lies in [0, 1], so a chance of 0.25 plays the clip on roughly one call
			// in four, and a chance of 1 or more plays it every time.
			if (UnityEngine.Random.value <= m_hitClip.chance)
			{
				animationState.SetAnimation(0, m_hitClip.name, false);
				// A delay of 0 queues the idle loop to start as soon as the one-shot clip ends.
				animationState.AddAnimation(0, m_idleClips[0].name, true, 0f);
			}
		}

		public override void Miss()
		{
			LogIt.Warn("Use animators not code to switch Spine animation clips!");

			if (animationState == null || string.IsNullOrEmpty(m_missClip.name) || !HasClip(m_missClip.name))
			{
				return;
			}
			if (UnityEngine.Random.value <= m_missClip.chance)
			{
				animationState.SetAnimation(0, m_missClip.name, false);
				animationState.AddAnimation(0, m_idleClips[0].name, true, 0f);
			}
		}

		public override void Super()
		{
			LogIt.Warn("Use animators not code to switch Spine animation clips!");

			if (animationState == null || string.IsNullOrEmpty(m_superClipName))
			{
				LogIt.Error("NpcAnimationController", "Null m_skeletonAnimation or missing m_superClipName");
				return;
			}

			if (!HasClip(m_superClipName))
			{
				return;
			}

			animationState.SetAnimation(0, m_superClipName, false);
			animationState.AddAnimation(0, m_idleClips[0].name, true, 0f);
		}

		public override void Win()
		{
			LogIt.Warn("Use animators not code to switch Spine animation clips!");

			if (animationState == null || string.IsNullOrEmpty(m_winClipName) || !HasClip(m_winClipName))
			{
				LogIt.Error("NpcAnimationController", "Null m_winClipName or missing m_winClipName");
				return;
			}

			// Clearing the track first drops any queued idle, so the win clip starts on an empty
			// track.
			animationState.ClearTrack(0);
			animationState.SetAnimation(0, m_winClipName, false);
			animationState.AddAnimation(0, m_idleClips[0].name, true, 0f);
		}

		public override void LoopSuperMivilinAnim(string animClipName)
		{
			LogIt.Warn("Use animators not code to switch Spine animation clips!");

			if (animationState == null)
			{
				return;
			}

			bool found = HasClip(animClipName);

			if (!found)
			{
				LogIt.Error("MivilinBoard", "Unable to find " + animClipName);
				return;
			}

			animationState.SetAnimation(0, animClipName, true);
		}

		private bool HasClip(string animClipName)
		{
			if (skeletonData == null)
			{
				return false;
			}

			Spine.Animation foundClip = skeletonData.FindAnimation(animClipName);
			if (foundClip == null)
			{
				return false;
			}

			return true;
		}

		public override void PlaySuperMivilinAnim(string animClipName, Action finishedCallback)
		{
			LogIt.Warn("Use animators not code to switch Spine animation clips!");

			m_playingAnimClipName = animClipName;
			m_animFinishedCallback = finishedCallback;

			if (animationState == null)
			{
				if (finishedCallback != null)
				{
					finishedCallback();
				}
				return;
			}

			if (HasClip(animClipName))
			{
				animationState.Complete -= HandleAnimEnd;
				animationState.Complete += HandleAnimEnd;
				// Clearing track 0 removes any queued idle, so the next completion on this track
				// is the requested clip's.
				animationState.ClearTrack(0);
				animationState.SetAnimation(0, m_playingAnimClipName, false);
			}
			else
			{
				if (finishedCallback != null)
				{
					finishedCallback();
				}
				LogIt.Error("BaseNpcSpineAnimationController", "PlaySuperMivilinAnim(" + animClipName + ", Action) cannot find clip " +animClipName);
				return;
			}
		}

		void OnEnable()
		{
			StartCoroutine(Bind());
		}

		/// <summary>
		/// Subscribes HandleComplete only once the subclass's Spine state exists. OnDisable removes
		/// it, so each enable cycle adds one subscription.
		/// </summary>
		IEnumerator Bind()
		{
			//supposedly we're initialized after the SkeletonAnimation
			//wait until we can bind to the SkeletonAnimation
			while (animationState == null)
			{
				yield return null;
			}

			animationState.Complete += HandleComplete;
		}

		void OnDisable()
		{
			if (animationState != null)
			{
				animationState.Complete -= HandleComplete;
			}
		}

		void HandleComplete(Spine.TrackEntry trackEntry)
		{
			// With fewer than two idle clips there is nothing to switch between, so completions
			// are ignored.
			if (m_idleClips == null || m_idleClips.Length < 2)
			{
				LogIt.Error("BaseNpcSpineAnimationController", "Missing second idle clip for " + this.name);
				return;
			}

			// Start the next idle loop / and / increase counter if we just finished any idle loop.
			if(IsIdleClip(trackEntry))
			{
				// The chosen idle loops, and Spine raises Complete at the end of each loop, so a
				// new idle is picked once per cycle.
				PlayRandomIdle();
			}
		}

		void PlayRandomIdle()
		{
			if (m_idleClips == null || m_idleRaffle == null)
			{
				LogIt.Error("BaseNpcSpineAnimationController", "null m_idleClips or m_idleRaffle");
				return;
			}

			// Weights are rebuilt from m_idleClips before each pick, so the raffle always uses the
			// current serialized weights.
			m_idleRaffle.ClearAllWeights();
			for (int i = 0; i < m_idleClips.Length; i++)
			{
				m_idleRaffle.SetWeight(m_idleClips[i].name, m_idleClips[i].weight);
			}

			string winningClipName = m_idleRaffle.PickWinner();

			animationState.SetAnimation(0, winningClipName, true);
		}

		private bool IsIdleClip(Spine.TrackEntry trackEntry)
		{
			if (m_idleClips == null)
			{
				LogIt.Error("BaseNpcSpineAnimationController", "null m_idleClips");
				return false;
			}

			string animName = trackEntry.animation.name;
			if (string.IsNullOrEmpty(animName))
			{
				return false;
			}

			for (int i = 0; i < m_idleClips.Length; i++)
			{
				if (animName == m_idleClips[i].name)
				{
					return true;
				}
			}
			return false;
		}

		void HandleAnimEnd(Spine.TrackEntry trackEntry)
		{
			// Completions of other clips, such as the idle queued after a one-shot, only log and
			// leave this handler subscribed.
			if (trackEntry.Animation.name == m_playingAnimClipName)
			{
				animationState.Complete -= HandleAnimEnd;
				if (m_animFinishedCallback != null)
				{
					m_animFinishedCallback();
				}
			}
			else
			{
				LogIt.Log("Got the end of " + trackEntry.Animation.name);
			}

		}
	}
}
