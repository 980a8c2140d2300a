using UnityEngine;
using QuameVio.Lannodex;

namespace QuameVio.BubbleShooter.LevelEditor
{
	/// <summary>
	/// Level editor paintable that places a three way blast bubble with a blast index and rotation direction.
	/// </summary>
	public class ThreeWayBlastBubblePaintable : BubblePaintable
	{
		/// <summary>
		/// Field defaults are 0 (up) and 0. The bubble turns a rotation of 0 into 1, which is
		/// clockwise.
		/// </summary>
		[SerializeField] private int m_blastIndex=0;
		[SerializeField] private int m_rotationDirection=0;

		public override void OnClick(LevelEditor levelEditor, GridPosition gridPosition)
		{
			IBubble newBubble=GetBubble(levelEditor);
			IBubble existingBubble=levelEditor.board.GetCell(gridPosition, newBubble.layer);
			// Same type means a repaint: the existing bubble keeps its place and gets the new
			// index and direction.
			if( existingBubble != null && existingBubble.bubbleType == newBubble.bubbleType )
			{
				//for a bubble of the same type, just mod the existing bubble's blast index, destroy the new bubble instantiated
				Destroy( newBubble.gameObject );	//make this not count as a bubble, because we are replacing an existing bubble
				ThreeWayBlastBubble bubble=existingBubble as ThreeWayBlastBubble;
				if( bubble == null )
				{
					Debug.LogError("How did we get a matching bubble but it's not a ThreeWayBlastBubble?");
					return;
				}
				// UpdateTheArt runs after both values are set, because it may wrap the blast index
				// depending on the direction.
				bubble.BlastIndex=m_blastIndex;
				bubble.RotationDirection=m_rotationDirection;
				bubble.UpdateTheArt();
			}
			else
			{
				//otherwise place the new bubble and give it the blast index and rotation direction
				SetCell( levelEditor.board, gridPosition, newBubble );
				ThreeWayBlastBubble bubble=newBubble as ThreeWayBlastBubble;
				if( bubble == null )
				{
					Debug.LogError("How are we trying to put down something that is not a ThreeWayBlastBubble?");
					return;
				}
				bubble.BlastIndex=m_blastIndex;
				bubble.RotationDirection=m_rotationDirection;
				bubble.UpdateTheArt();
			}
		}

		public override void OnHoverStay(LevelEditor levelEditor, GridPosition gridPosition)
		{
		}
	}
}
