/*
 * Blast bubble that points left, up or right, turns one step at each turn end, and on activation
 * schedules pops along a fixed fan of hex cells. BlastIndex selects the direction: 0 is up, 1 is
 * right, and anything else is left. RotationDirection is clamped to -1 or 1 and added to
 * BlastIndex in OnTurnEnd; UpdateTheArt then swaps the art and wraps the index. Activate walks a
 * small tree of hex steps from this cell, groups the top bubble of each reached cell by depth, and
 * schedules each poppable one with a delay that grows with depth.
 */
using UnityEngine;
using System.Collections.Generic;
using QuameVio.BubbleShooter;

namespace QuameVio.Lannodex
{
	/// <summary>
	/// Three way blast bubbles point in one of three directions.
	/// At the end of each turn they turn by their rotation direction.
	/// When they pop, the bubbles in a fan towards the pointed direction pop one layer after the other.
	/// </summary>
	public class ThreeWayBlastBubble : BaseBubble, IHandleTurnEnd, IHandleBubbleTouchBeforeActivation
	{
		[SerializeField] private GameObject m_artPrefabStageUp = null;
		[SerializeField] private GameObject m_artPrefabStageLeft = null;
		[SerializeField] private GameObject m_artPrefabStageRight = null;

		private const string BlastIndexKey = "BlastIndex";
		private const string RotationIndexKey = "RotationIndex";

		/// <summary>
		/// m_startDelay is the delay for depth 0, and each deeper ring adds m_intervalDelay.
		/// </summary>
		[SerializeField] private float m_startDelay = .25f;
		[SerializeField] private float m_intervalDelay = .25f;
		/// <summary>
		/// Guards Activate so that a second Pop or activation does not schedule the blast again.
		/// </summary>
		private bool m_hasActivated = false;

		private ThreeWayBlastEditorScript m_artworkScript = null;

		/// <summary>
		/// Both -1 and 2 mean left. UpdateTheArt stores whichever of the two lets the next step of
		/// plus or minus one land on a valid direction.
		/// </summary>
		private int m_blastIndex = 0;
		private int m_rotationDirection = 1;

		public override void OnSpawn()
		{
			//remake the artwork
			UpdateTheArt();

			base.OnSpawn();
		}

		/// <summary>
		/// Each key is optional. The art is rebuilt after each value is read, so the last rebuild
		/// wraps the index using the loaded rotation direction.
		/// </summary>
		public override void Load( Dictionary<string, object> saveData )
		{
			base.Load( saveData );

			object v;
			if( saveData.TryGetValue( BlastIndexKey, out v ) )
			{
				BlastIndex = System.Convert.ToInt32( v );
				UpdateTheArt();
			}

			object v3;
			if( saveData.TryGetValue( RotationIndexKey, out v3 ) )
			{
				RotationDirection = System.Convert.ToInt32( v3 );
				UpdateTheArt();
			}
		}

		public override Dictionary<string, object> GetSaveData()
		{
			var levelDataDictionary = base.GetSaveData();
			levelDataDictionary[ BlastIndexKey ] = BlastIndex;
			levelDataDictionary[ RotationIndexKey ] = RotationDirection;
			return levelDataDictionary;
		}

		public int BlastIndex
		{
			get { return m_blastIndex; }
			set { m_blastIndex = value; }
		}

		public int RotationDirection
		{
			get { return m_rotationDirection; }
			set
			{
				m_rotationDirection = value;
				// Zero is treated as clockwise, so there is no non-rotating state. For example, 0
				// or 5 becomes 1, and -3 becomes -1.
				if( m_rotationDirection == 0 )
					m_rotationDirection = 1;
				if( m_rotationDirection > 1 )
					m_rotationDirection = 1;
				if( m_rotationDirection < -1 )
					m_rotationDirection = -1;
			}
		}

		public void UpdateTheArt()
		{
			// Clears the old stage art and the cached arrow script before the new art is chosen.
			SetArt( null, artPlacement );
			m_artworkScript = null;

			switch( BlastIndex )
			{ 
			// Counterclockwise from left stores 2, so the next turn end gives 2 - 1 = 1, which is
			// right.
			case -1:
				SetArt( m_artPrefabStageLeft, artPlacement );
				//turning counter clockwise from the left wraps around
				if( RotationDirection < 0 )
					BlastIndex = 2;
				break;
			case 0:
				SetArt( m_artPrefabStageUp, artPlacement );
				break;
			case 1:
				SetArt( m_artPrefabStageRight, artPlacement );
				break;
			// With clockwise rotation, an index past right is rewritten to -1. Trace: 1 + 1 = 2
			// shows left and is stored as -1, then -1 + 1 = 0 is up.
			default:
				SetArt( m_artPrefabStageLeft, artPlacement );
				if( RotationDirection > 0 )
					BlastIndex = -1;
				break;
			}

			// Looked up after SetArt, so it finds the arrow script on the new art, if that art has
			// one.
			m_artworkScript = bubbleArt.GetComponentInChildren<ThreeWayBlastEditorScript>();
			if( m_artworkScript != null )
			{
				//RotateArrowLeft = counter clockwise
				//RotateArrowRight = clockwise
				if( RotationDirection > 0 )
					m_artworkScript.RotateArrowRight();
				else
					m_artworkScript.RotateArrowLeft();
			}
		}

		/// <summary>
		/// Activate runs first, so any pop triggers the blast, and the m_hasActivated guard keeps
		/// it to once.
		/// </summary>
		public override void Pop()
		{
			Activate();
			base.Pop();
		}

		/// <summary>
		/// Tree node holding one hex step from the parent's cell, plus the steps that continue from
		/// the cell it reaches. Nodes are structs, but their m_nextNodes lists are references.
		/// GetCopy therefore gives a new top-level list whose children still point at the original
		/// child lists.
		/// </summary>
		private struct Node
		{
			public static Node CreateEmpty()
			{
				return new Node()
				{
					m_direction = HexDirection.bottomLeft,
					m_nextNodes = new List<Node>( )
				};
			}

			public static Node GetCopy( Node source )
			{
				Node n = CreateEmpty();
				n.m_direction = source.m_direction;
				if( source.m_nextNodes.Count > 0 )
				{
					for( int i = 0; i < source.m_nextNodes.Count; ++i )
					{
						n.m_nextNodes.Add( source.m_nextNodes[i] );
					}
				}
				return n;
			}

			public static Node Create( HexDirection direction, Node[] nodeArray )
			{
				Node n = CreateEmpty();
				n.m_direction = direction;
				if( nodeArray.Length > 0 )
				{
					for( int i = 0; i < nodeArray.Length; ++i )
					{
						n.m_nextNodes.Add( nodeArray[i] );
					}
				}
				return n;
			}

			public static Node Create( HexDirection direction, List<Node> nodeList )
			{
				return Create( direction, nodeList.ToArray() );
			}

			public List<Node> m_nextNodes;
			public HexDirection m_direction;
		}

		public override void Activate()
		{
			if( m_hasActivated == true )
				return;
			m_hasActivated = true;
			// Hides the art at once by scaling it to zero.
			bubbleArt.transform.localScale = new Vector3( 0, 0, 0 );

			// Three depths match the depth of every fan below; AddNodeToDictionary adds a key if a
			// deeper node appears.
			int radiusCount = 3;
			Dictionary<int, HashSet<IBubble>> layers = new Dictionary<int, HashSet<IBubble>>();
			for( int i = 0; i < radiusCount; ++i )
			{
				layers.Add( i, new HashSet<IBubble>() );
			}

			//directions affect where the blast fans out
			List<Node> nodeList = new List<Node>();
			switch( BlastIndex )
			{
			// Each fan has two cells at depth 0, three at depth 1 and four at depth 2. A bubble
			// reached by two paths at the same depth is kept once by the HashSet.
			case 0:
				//pointing up, so the blast fans out to the top left and top right
				nodeList.Add( Node.Create( HexDirection.topLeft,
					new Node[]{
						Node.Create( HexDirection.topLeft,
							new Node[]{
								Node.Create( HexDirection.topLeft, new Node[]{ } ),
							}
						),
						Node.Create( HexDirection.topRight,
							new Node[]{
								Node.Create( HexDirection.topLeft, new Node[]{ } ),
								Node.Create( HexDirection.topRight, new Node[]{ } ),
							}
						),
					}
				) );
				nodeList.Add( Node.Create( HexDirection.topRight,
					new Node[]{
						Node.Create( HexDirection.topRight,
							new Node[]{
								Node.Create( HexDirection.topRight, new Node[]{ } ),
							}
						),
					}
				) );

				break;
			// Same shape as the up fan, using right and bottomRight.
			case 1:
				nodeList.Add( Node.Create( HexDirection.right,
					new Node[]{
						Node.Create( HexDirection.right,
							new Node[]{
								Node.Create( HexDirection.right, new Node[]{ } ),
							}
						),
						Node.Create( HexDirection.bottomRight,
							new Node[]{
								Node.Create( HexDirection.right, new Node[]{ } ),
								Node.Create( HexDirection.bottomRight, new Node[]{ } ),
							}
						),
					}
				) );
				nodeList.Add( Node.Create( HexDirection.bottomRight,
					new Node[]{
						Node.Create( HexDirection.bottomRight,
							new Node[]{
								Node.Create( HexDirection.bottomRight, new Node[]{ } ),
							}
						),
					}
				) );
				break;
			// Covers every other index, including -1 and 2, with the left and bottomLeft fan.
			default:
				nodeList.Add( Node.Create( HexDirection.left,
					new Node[]{
						Node.Create( HexDirection.left,
							new Node[]{
								Node.Create( HexDirection.left, new Node[]{ } ),
							}
						),
						Node.Create( HexDirection.bottomLeft,
							new Node[]{
								Node.Create( HexDirection.left, new Node[]{ } ),
								Node.Create( HexDirection.bottomLeft, new Node[]{ } ),
							}
						),
					}
				) );
				nodeList.Add( Node.Create( HexDirection.bottomLeft,
					new Node[]{
						Node.Create( HexDirection.bottomLeft,
							new Node[]{
								Node.Create( HexDirection.bottomLeft, new Node[]{ } ),
							}
						),
					}
				) );
				break;
			}

			// Each root node starts at depth 0 from this bubble's own cell.
			for( int i = 0; i < nodeList.Count; ++i )
				AddNodeToDictionary( ref layers, nodeList[i], 0, new GridPosition( this.col, this.row ) );

			foreach( var val in layers )
			{
				int radius = val.Key;
				var hashSet = val.Value;
				if( hashSet.Count > 0 )
				{
					foreach( var k in hashSet )
					{
						if( k.isPoppable )
						{
							// Example: with both delays at 0.25, depth 0 pops at 0.25 s, depth 1
							// at 0.5 s and depth 2 at 0.75 s.
							float timer = m_intervalDelay * radius + m_startDelay;
							Debug.LogWarning( "timer = " + timer );
							k.SchedulePop( timer, false );
						}
					}
				}
			}
			base.Activate();
		}

		private void AddNodeToDictionary( ref Dictionary<int, HashSet<IBubble>> layers, Node thisNode, int nodeRadius, GridPosition postion )
		{
			// Steps one cell in the node's direction from the parent position. The reached
			// position is passed on as the children's origin even when the cell is empty, so the
			// fan continues past gaps.
			GridPosition postionOfNode = Board.GetNeighborIndex( postion.col, postion.row, thisNode.m_direction, 1 );
			var col = board.GetCells( postionOfNode.col, postionOfNode.row );
			// Only the last entry in the cell's list is taken; an empty cell, or one whose last
			// entry is null, adds nothing at this depth.
			if( col != null && col.Count > 0 && col[col.Count - 1] != null )
			{
				if( !layers.ContainsKey( nodeRadius ) )
					layers.Add( nodeRadius, new HashSet<IBubble>() );
				layers[nodeRadius].Add( col[col.Count - 1] );
			}

			if( thisNode.m_nextNodes.Count > 0 )
			{
				for( int i = 0; i < thisNode.m_nextNodes.Count; ++i )
				{
					AddNodeToDictionary( ref layers, thisNode.m_nextNodes[i], nodeRadius + 1, postionOfNode );
				}
			}
		}

		/// <summary>
		/// This affects where bubbles point!
		/// At the end of the turn, the artwork is rotated by the given direction.
		/// </summary>
		public void OnTurnEnd()
		{
			// UpdateTheArt normalizes the index right after this step.
			BlastIndex += RotationDirection;
			UpdateTheArt();
		}

		/// <summary>
		/// When the bubble is touched before the turn resolves, it will eventually pop.
		/// </summary>
		public virtual void OnBubbleTouchBeforeActivation( IBubble bubble )
		{
			// Non-poppable bubbles ignore touches; otherwise the pop is scheduled after the start
			// delay.
			if( !isPoppable )
				return;
			this.SchedulePop( m_startDelay, true );
		}
	}
}
