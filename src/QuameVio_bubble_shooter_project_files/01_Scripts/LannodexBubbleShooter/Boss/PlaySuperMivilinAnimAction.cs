using HutongGames.PlayMaker;
using UnityEngine;
using QuameVio.BubbleShooter;
using QuameVio.Lannodex;

namespace QuameVio.Lannodex
{
	// Plays the mivilin animation for a Bubble of Super Type.
	// Needs to be fired in order to be actually seen.
	[ActionCategory("Bubble Shooter")]
	public class PlaySuperMivilinAnimAction : BubbleShooterAction
	{
		public FsmString m_clipName;
		public FsmBool m_loopAndFinish;

		public override void OnEnter()
		{
			base.OnEnter();
			// This relies on the board being a MivilinBoard.
			MivilinBoard lannodexBoard = bubbleShooter.board as MivilinBoard;

			// With no animation loaded, or when the clip should loop, the state finishes at once.
			// Otherwise Finish is the clip's callback, so the state waits for the clip to end.
			if( m_loopAndFinish.Value || lannodexBoard.mivilinAnim == null )
			{
				if( lannodexBoard.mivilinAnim != null )
				{
					lannodexBoard.mivilinAnim.LoopSuperMivilinAnim(m_clipName.Value);
				}
				Finish();
			}
			else
			{
				lannodexBoard.mivilinAnim.PlaySuperMivilinAnim(m_clipName.Value, Finish);
			}
		}
	}
}
