using UnityEngine;
using QuameVio.BubbleShooter;

namespace QuameVio.Lannodex
{
	/// <summary>
	/// When a colored bubble lands next to the spike bubble, the landed bubble pops.
	/// </summary>
	public class SpikeBubble : BaseBubble, IHandleBubbleLanded, IHandleTurnStart
	{
		[SerializeField] private GameObject m_artPrefab = null;
		/// <summary>
		/// Stays null until OnTurnStart runs, so a landing before the first turn start cannot be
		/// checked.
		/// </summary>
		private GridPosition[] neighborPositions;

		public void OnBubbleLanded( IBubble bubble )
		{
			// Only colored bubbles are popped by spikes. Any other bubble type landing next to it
			// is ignored.
			if( ! (bubble is ColoredBubble) )
				return;
			//See if it is in one of my six neighbors
			if( IsNeighbor( bubble ) )
			{
			    bubble.Pop();
			}
		}

		private bool IsNeighbor( IBubble bubble )
		{
			for( int i=0; i<neighborPositions.Length; ++i )
			{
				if( neighborPositions[i].col == bubble.col && neighborPositions[i].row == bubble.row )
					return true;
			}
			return false;
		}

		/// <summary>
		/// On Spawn we need to make the spike art show up.
		/// </summary>
		public override void OnSpawn()
		{
			SetArt( m_artPrefab, artPlacement );
			base.OnSpawn();
		}

		/// <summary>
		/// Neighbours are worked out once per turn, so they reflect where this bubble was when the
		/// turn began.
		/// </summary>
		public void OnTurnStart()
		{
			//When the turn starts, make me a list of the positions that are next to me
			neighborPositions=new GridPosition[6];
			for( int i=0; i<neighborPositions.Length; ++i )
				neighborPositions[i]=new GridPosition();
			board.GetNeighborIndices( col, row, neighborPositions );
		}
	}
}
