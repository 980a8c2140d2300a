using UnityEngine;
using QuameVio.Lannodex;

namespace QuameVio.BubbleShooter.LevelEditor
{
	/// <summary>
	/// Level editor paintable that places a prime explode bubble and sets whether it is primed.
	/// </summary>
	public class PrimeExplodeBubblePaintable : BubblePaintable
	{
		/// <summary>
		/// Copied onto the placed or existing bubble on every click, so one paintable asset always
		/// applies the same primed state.
		/// </summary>
		[SerializeField] private bool primed;

		public override void OnClick(LevelEditor levelEditor, GridPosition gridPosition)
		{
			IBubble newBubble=GetBubble(levelEditor);
			// Looks up the cell on the new bubble's layer, so only a bubble on that same layer
			// counts as already present.
			IBubble existingBubble=levelEditor.board.GetCell(gridPosition, newBubble.layer);
			// Same type means a repaint: the existing bubble stays and only its primed flag
			// changes.
			if( existingBubble != null && existingBubble.bubbleType == newBubble.bubbleType )
			{
				//for a bubble of the same type, just mod the existing bubble's priminess, destroy the new bubble instantiated
				Destroy( newBubble.gameObject );	//make this not count as a bubble, because we are replacing an existing bubble
				PrimeExplodeBubble bubble=existingBubble as PrimeExplodeBubble;
				if( bubble == null )
				{
					Debug.LogError("How did we get a matching bubble but it's not a PrimeExplodeBubble?");
					return;
				}
				bubble.primed=primed;
			}
			else
			{
				//otherwise place the new bubble and give it the primed status
				SetCell( levelEditor.board, gridPosition, newBubble );
				PrimeExplodeBubble bubble=newBubble as PrimeExplodeBubble;
				if( bubble == null )
				{
					Debug.LogError("How are we trying to put down something that is not a PrimeExplodeBubble?");
					return;
				}
				bubble.primed=primed;
			}
		}

		public override void OnHoverStay(LevelEditor levelEditor, GridPosition gridPosition)
		{
		}
	}
}
