/*
 * Plays an NPC unlock sequence. InitializePopup locks all input, hides the bubble, hand, text and
 * pop effect, names the NPC and picks a bubble icon. When the intro ends, the bubble flies from
 * the origin point to the world origin while growing. The hand then appears and the unlock button
 * becomes clickable. A click shakes the bubble, then a coroutine loads the NPC animation
 * asynchronously, scales it in, raises NpcLoadedEvent, sends the tracking events, and closes the
 * popup two seconds later.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using System;
using System.Collections;
using System.Collections.Generic;

using DG.Tweening;
using Sony;
using QuameVio.BubbleShooter;

using BS = QuameVio.BubbleShooter;

using Random = UnityEngine.Random;

namespace QuameVio.Lannodex
{
	public class MivilinUnlockPopup : BS.ClosePopup
	{
		[SerializeField] private MivilinDatabase m_mivilinDatabase;
		[SerializeField] private IconDatabase m_iconDatabase;

		[SerializeField] private RectTransform m_animParent;

		[SerializeField] private GameObject m_mivilinUnlockBubble;
		[SerializeField] private GameObject m_mivilinHandObject;
		[SerializeField] private Button m_unlockButton;
		[SerializeField] private GameObject m_mivilinUnlockTextObject;
		[SerializeField] private GameObject m_mivilinPopEffect;
		[SerializeField] private AudioClip m_unlockSfx;
		[SerializeField] private Image m_mivilinBubbleImage;
		[SerializeField] private Text m_mivilinBubbleText;

		private Transform m_originPoint;

		public event Action<CollectNpcAnimController> NpcLoadedEvent;

		private string m_currentMivilinId = null;

		private CollectNpcAnimController m_animInstance = null;
		private bool m_isUnlocking;

		CollectionNpcAnimationLoader animLoader;

		/// <summary>
		/// Must be called before the intro ends, because the bubble tween starts from this
		/// transform's position.
		/// </summary>
		public void SetOriginPoint( Transform originPoint )
		{
			m_originPoint = originPoint;
		}

		public void InitializePopup( string mivilinId )
		{
			m_currentMivilinId = mivilinId;

			InputLocker.allowedInputs = InputLocker.Inputs.NONE;

			m_mivilinUnlockBubble.SetActive(false);
			m_mivilinHandObject.SetActive(false);
			m_unlockButton.interactable = false;
			m_mivilinUnlockTextObject.SetActive(false);
			m_mivilinPopEffect.SetActive(false);

			// The listener is added on each initialise and removed in OnOutroEnd, so one listener
			// exists for each open that closes normally.
			m_unlockButton.onClick.AddListener(HandleUnlockButtonClickEvent);
			m_isUnlocking = false;

			m_mivilinBubbleText.text = m_mivilinDatabase.GetName(mivilinId);

			if (m_currentMivilinId == "Smurfette")
			{
				m_mivilinBubbleImage.sprite = m_iconDatabase.GetIcon("trappedSmurfette");
			}
			else if (m_currentMivilinId == "LilyMivilin")
			{
				m_mivilinBubbleImage.sprite = m_iconDatabase.GetIcon("trappedMivilinLily");
			}
			else
			{
				m_mivilinBubbleImage.sprite = m_iconDatabase.GetIcon("mivilinBubble");
			}

			// Destroys any animation left from an earlier run, so only the new NPC is shown.
			DestroyCurrentAnim();
		}

		protected override void OnOutroEnd()
		{
			DestroyCurrentAnim();
			m_unlockButton.onClick.RemoveListener(HandleUnlockButtonClickEvent);
			
			base.OnOutroEnd();
		}

		protected override void OnIntroEnd()
		{
			base.OnIntroEnd();

			AnimateMivilinUnlockBubbleToCenter();
		}

		private void Awake()
		{
			animLoader = new CollectionNpcAnimationLoader(this);
		}

		private void PlaySFX()
		{
			if( m_unlockSfx != null )
			{
				AudioManager.instance.PlaySoundEffect(m_unlockSfx);
			}
		}

		private void AnimateMivilinUnlockBubbleToCenter()
		{
			m_mivilinUnlockBubble.SetActive(true);

			// When the popup is opening (moving to center) make it go from the origin point to zero and at the same time go from small to big.
			m_mivilinUnlockBubble.transform.position = m_originPoint.position;
			// The bubble starts at a quarter of its scale. Both one-second tweens then run
			// together: the move eases with OutQuart and the scale grows to 4x. Only the scale
			// tween's completion enables the hand and the button.
			m_mivilinUnlockBubble.transform.localScale = Vector3.one * 0.25f;

			m_mivilinUnlockBubble.transform.DOMove(Vector3.zero, 1f)
				.SetEase(Ease.OutQuart);

			m_mivilinUnlockBubble.transform.DOScale(new Vector3(4f, 4f, 4f), 1f)
				.OnComplete(HandleMivilinUnlockBubbleAnimComplete);
		}

		private void HandleMivilinUnlockBubbleAnimComplete()
		{
			m_mivilinHandObject.SetActive(true);
			m_unlockButton.interactable = true;
		}

		private void HandleUnlockButtonClickEvent()
		{
			// Ignores repeat clicks during the shake and pop sequence; only InitializePopup clears
			// this flag again.
			if( m_isUnlocking )
			{
				return;
			}

			this.PlaySFX();

			m_isUnlocking = true;

			m_mivilinUnlockBubble.transform.DOScale(new Vector3(4.5f, 4.5f, 4.5f), 1f);

			// Shakes for 1 second with strength 20, vibrato 10 and randomness 10, while the 4.5x
			// scale tween runs at the same time.
			m_mivilinUnlockBubble.transform.DOShakeRotation(1f, 20f, 10, 10f)
				.OnComplete( HandleBubbleShakeDoneEvent );
		}

		private void HandleBubbleShakeDoneEvent()
		{
			m_mivilinPopEffect.SetActive(true);
			m_mivilinUnlockBubble.SetActive(false);
			m_mivilinHandObject.SetActive(false);
			m_unlockButton.interactable = false;

			// The button is disabled before the coroutine starts, so the sequence cannot be
			// restarted.
			StartCoroutine( InstantiateAnimRoutine(m_currentMivilinId) );
		}

		private IEnumerator InstantiateAnimRoutine( string npcId )
		{
			// This 0.6 second wait lets the pop effect play before the NPC appears.
			yield return new WaitForSeconds(0.6f);

			var animRequest = animLoader.GetAnimInstanceAsync( npcId, m_animParent );
			if ( animRequest == null )
			{
				LogIt.Error("MivilinUnlockPopup", "null animRequest");
				yield break;
			}
		
			// Yielding the request suspends the coroutine until the asynchronous load finishes,
			// and after that anim holds the instance.
			yield return animRequest;
		
			m_animInstance = animRequest.anim;
			m_animInstance.transform.localScale = Vector3.one * 0.25f;
			m_animInstance.transform.localPosition = Vector3.zero;

			m_animInstance.transform.DOScale (Vector3.one, 0.5f).SetEase (Ease.OutBack);

			if( NpcLoadedEvent != null )
			{
				NpcLoadedEvent( m_animInstance );
			}

			Analytics.DDNA_MivilinUnlocked_Event(m_currentMivilinId);

			string msgName = "iam.mivilinUnlocked";

			Dictionary<string, string> imMap = new Dictionary<string, string> ()
			{
				{"name" , m_currentMivilinId}
			};

			// Fires the in-app message trigger with the unlocked NPC id as its name parameter.
			SonyGames.FireInAppMessageTrigger(msgName, imMap);
		
			m_mivilinUnlockTextObject.SetActive(true);

			yield return new WaitForSeconds(2f);

			DispatchCloseEvent();

			m_animInstance = null;
		}

		private void DestroyCurrentAnim()
		{
			if( m_animInstance != null )
			{
				// The GameObject is checked as well, because Unity's overloaded null check reports
				// a destroyed object as null.
				if( m_animInstance.gameObject != null )
				{
					Destroy(m_animInstance.gameObject);
				}

				m_animInstance = null;
			}
		}
	}
}
