/*
 * Popup that plays a cinematic one dialogue line at a time, moving to the next line each time a
 * key is pressed. Each line sets the Animator's side parameter, fills the left or right text and
 * name fields from localization, and sets that side's portrait. DoneEvent fires when the last line
 * has been dismissed, when SkipCinematicRoutine stops the playback, or at once for null data. The
 * owner closes the popup in response.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using QuameVio.BubbleShooter;
using QuameVio.Frameworks.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
	public class CinematicPopup : AnimatorPopup
	{
	    public event Action DoneEvent;

		[SerializeField]
		private Text m_leftDialogueText;
		[SerializeField]
		private Text m_rightDialogueText;

		[SerializeField]
		private Text m_leftCharacterNameText;
		[SerializeField]
		private Text m_rightCharacterNameText;

		[SerializeField]
		private Animator cinemaAnimator;
		[SerializeField]
		private string leftRightPropertyName = "Left";

		[SerializeField]
		private Image leftPortrait;
		[SerializeField]
		private Image rightPortrait;

		[SerializeField]
		private AudioClip m_dialogueAdvanceSfx;
		
		/// <summary>
		/// The side is stored in the Animator as an integer and cast to and from LeftRight, so the
		/// Animator can switch layouts from it.
		/// </summary>
		private LeftRight portraitPosition
		{
			get { return (LeftRight)cinemaAnimator.GetInteger(leftRightPropertyName); }
			set { cinemaAnimator.SetInteger(leftRightPropertyName, (int)value); }
		}
	    
		private Coroutine runningCinematicCoroutine;
		private CinematicData m_cinematicData;
		private int m_dialogueIndex;

	    /// <summary>
	    /// For null data, DoneEvent still fires so a caller waiting on it can close the popup.
	    /// </summary>
	    public void RunCinematic(CinematicData cinemaData)
	    {
	        if (cinemaData == null)
	        {
	            LogIt.Error("CinematicPopup", "Cannot display a null cinemaData");
	            if (DoneEvent != null)
	            {
	                DoneEvent();
	            }
	            return;
	        }
            
			// The index is reset before the coroutine starts, because DisplayDialogueIndex reads
			// the stored data and the loop reads the index.
			m_dialogueIndex = 0;
			m_cinematicData = cinemaData;
			gameObject.SetActive(true);
	        runningCinematicCoroutine = StartCoroutine(CinematicRoutine(cinemaData));
	    }

	    private IEnumerator CinematicRoutine(CinematicData cinemaData)
	    {
			Debug.Log("Starting CinematicRoutine.");

			while(m_dialogueIndex < cinemaData.dialogueLines.Length)
			{
				Debug.Log("Displaying cinematic dialogue line "+cinemaData.cinematicId + "_" + m_dialogueIndex);
				DisplayDialogueIndex(m_dialogueIndex++);

				// Waits one frame before polling, so the key press that started or advanced the
				// cinematic isn't counted again in the same frame.
				yield return null;

				while(!Input.anyKeyDown)
				{
					yield return null;
				}
			}

			FinishCinematicRoutine();
	    }

		/// <summary>
		/// Does nothing when no playback is running. Stopping the coroutine before finishing means
		/// DoneEvent fires only once.
		/// </summary>
		public void SkipCinematicRoutine()
		{
			if (runningCinematicCoroutine != null)
			{
				StopCoroutine(runningCinematicCoroutine);
				FinishCinematicRoutine();
			}
		}

		void FinishCinematicRoutine()
		{
			Debug.Log("Completed CinematicRoutine.");
			runningCinematicCoroutine = null;

			if (DoneEvent != null)
			{
				DoneEvent();
			}
		}

		private void DisplayDialogueIndex(int dialogueIndex)
		{
			if (m_dialogueAdvanceSfx != null)
			{
				AudioManager.instance.PlaySoundEffect(m_dialogueAdvanceSfx);
			}
			// Sets the Animator side first; the branch below then reads it back through the
			// property.
			DialogueData currentDiaglogue = m_cinematicData.dialogueLines[dialogueIndex];
			portraitPosition = currentDiaglogue.portraitSide;

			// A dialogue id missing from localization leaves that side's text empty and logs an
			// error. The speaker name is looked up without that check.
			if (portraitPosition == LeftRight.Right)
			{
				if (Localization.HasTextId(currentDiaglogue.dialogue))
				{
					Debug.Log(currentDiaglogue.dialogue);
					m_rightDialogueText.text = Localization.GetText(currentDiaglogue.dialogue);
				}
				else
				{
					m_rightDialogueText.text = string.Empty;
					LogIt.Error("CinematicPopup", "Missing TextId for "+currentDiaglogue.dialogue);
				}

				m_rightCharacterNameText.text = Localization.GetText(currentDiaglogue.prettyName);
			}
			else
			{
				if (Localization.HasTextId(currentDiaglogue.dialogue))
				{
					Debug.Log(currentDiaglogue.dialogue);
					m_leftDialogueText.text = Localization.GetText(currentDiaglogue.dialogue);
				}
				else
				{
					m_leftDialogueText.text = string.Empty;
					LogIt.Error("CinematicPopup", "Missing TextId for "+currentDiaglogue.dialogue);
				}

				m_leftCharacterNameText.text = Localization.GetText(currentDiaglogue.prettyName);				
			}

			UpdatePortraitImage(currentDiaglogue);
		}

		/// <summary>
		/// Only the portrait on the speaking side changes. The other side keeps its last sprite,
		/// and any value other than Left or Right is logged.
		/// </summary>
		private void UpdatePortraitImage(DialogueData currentDialogue)
		{
			switch(currentDialogue.portraitSide)
			{
				case LeftRight.Left:
					leftPortrait.sprite = currentDialogue.portraitImage;
					break;
				case LeftRight.Right:
					rightPortrait.sprite = currentDialogue.portraitImage;
					break;
				default:
					Debug.LogError("Wow something went really wrong. currentDialogue.portraitSide: "+currentDialogue.portraitSide);
					break;
			}
		}
	}
}
