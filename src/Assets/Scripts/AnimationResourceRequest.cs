using UnityEngine;
using QuameVio.Lannodex;

/// <summary>
/// Waits, in a coroutine, for an NPC's collection animation to be loaded and instantiated by a
/// CollectionNpcAnimationLoader; anim is the instance (null when it could not be loaded).
/// </summary>
public class AnimationResourceRequest : CustomYieldInstruction
{
	private bool m_isDone;

	public CollectNpcAnimController anim { get; private set; }

	public bool isDone
	{
		get { return m_isDone; }
	}

	public override bool keepWaiting
	{
		get { return !m_isDone; }
	}

	public AnimationResourceRequest(CollectionNpcAnimationLoader loader, string npcId) : this(loader, npcId, null)
	{
	}

	public AnimationResourceRequest(CollectionNpcAnimationLoader loader, string npcId, Transform parent)
	{
		if (loader == null)
		{
			LogIt.Error("AnimationResourceRequest", "null loader for " + npcId);
			m_isDone = true;
			return;
		}
		loader.GetAnimInstance(npcId, HandleAnimLoaded, parent);
	}

	private void HandleAnimLoaded(CollectNpcAnimController loadedAnim)
	{
		anim = loadedAnim;
		m_isDone = true;
	}
}
