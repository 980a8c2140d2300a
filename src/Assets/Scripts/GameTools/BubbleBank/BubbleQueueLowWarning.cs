/*
 * Turns a low-bubble warning on and off, setting an animator bool and repeating a sound effect
 * while it is on. The warning is on only while the queue's bubble count is from 1 to 5 and a game
 * is active. BubbleQueue count events set one flag, and game start and end events from a bound
 * BubbleShooter set the other. BindTo must be called to receive those game events; OnDisable
 * unbinds them.
 */
namespace QuameVio.BubbleShooter
{
	using System.Collections;
	using UnityEngine;

	public class BubbleQueueLowWarning : MonoBehaviour
	{
		[SerializeField]
		private string m_animatorBoolName = "lowBubble";

		[SerializeField]
		private BubbleQueue m_bubbleQueue;

		[SerializeField]
		private Animator m_animator;

		[SerializeField]
		private AudioClip m_sfx;

		[SerializeField]
		private float m_sfxRepeatTime;

		private const int LOW_WARNING_COUNT = 5;

		private BubbleShooter m_shooter;

		private bool m_on;

		private bool m_isWithinThreshold;
		/// <summary>
		/// The setter calls Change only when the value flips, so repeated in-range counts don't
		/// restart the sound.
		/// </summary>
		private bool IsWithinThreshold
		{
			get { return m_isWithinThreshold; }
			set
			{
				if(m_isWithinThreshold != value)
				{
					m_isWithinThreshold = value;
					Change();
				}
			}
		}

		private bool m_isGameActive;
		private bool IsGameActive
		{
			get { return m_isGameActive; }
			set
			{
				if(m_isGameActive != value)
				{
					m_isGameActive = value;
					Change();
				}
			}
		}

		private void OnEnable()
		{
			bool initialState = false;
			IsGameActive = initialState;
			IsWithinThreshold = initialState;

			m_bubbleQueue.BubbleCountChangeEvent += OnBubbleCountChanged;
		}

		private void OnDisable()
		{
			m_bubbleQueue.BubbleCountChangeEvent -= OnBubbleCountChanged;
			if(m_shooter != null)
				UnbindFrom(m_shooter);
		}

		public void BindTo(BubbleShooter shooter)
		{
			m_shooter = shooter;

			shooter.FirstActionEvent += GameStart;
			shooter.SecondChanceEvent += GameStart;
			shooter.WinEventStart += GameEnd;
			shooter.GameOverEvent += GameEnd;
		}

		public void UnbindFrom(BubbleShooter shooter)
		{
			shooter.FirstActionEvent -= GameStart;
			shooter.SecondChanceEvent -= GameStart;
			shooter.WinEventStart -= GameEnd;
			shooter.GameOverEvent -= GameEnd;
		}

		private void GameStart()
		{
			IsGameActive = true;
		}

		private void GameEnd()
		{
			IsGameActive = false;
		}

		/// <summary>
		/// Matches shooter events that pass a bool; the value is discarded.
		/// </summary>
		private void GameEnd(bool ignored)
		{
			GameEnd();
		}

		private void OnBubbleCountChanged(int count)
		{
			// Example: a count of 5 gives true, while 6 or 0 gives false.
			IsWithinThreshold = (count <= LOW_WARNING_COUNT && count > 0);
		}

		private void Change()
		{
			m_on = m_isWithinThreshold && m_isGameActive;
			// The sound routine starts only when the animator bool turns on.
			if(m_animator.GetBool(m_animatorBoolName) != m_on)
			{
				m_animator.SetBool(m_animatorBoolName, m_on);
				if(m_on)
				{
					StartCoroutine(SFXRoutine());
				}
			}
		}

		private IEnumerator SFXRoutine()
		{
			// m_on is checked after each wait, so turning off stops the sound within one repeat
			// interval.
			while(m_on)
			{
				if(m_sfx != null)
					AudioManager.instance.PlaySoundEffect(m_sfx);

				yield return new WaitForSeconds(m_sfxRepeatTime);
			}
		}
	}
}
