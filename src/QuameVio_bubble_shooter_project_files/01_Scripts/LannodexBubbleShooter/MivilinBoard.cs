/*
 * Maps a super type string to a configured entry, keeps that entry's win and super sound clips,
 * and asynchronously loads and spawns its animation prefab under a parent transform.
 * ShowSuperMivilinAnim does the lookup and starts the load coroutine; when the coroutine finishes,
 * mivilinAnim is set for other code to drive. AnnounceSuperActivated separately relays a super
 * bubble to SuperActivated subscribers.
 */
using System;
using System.Collections;
using UnityEngine;
using DG.Tweening;

namespace QuameVio.Lannodex
{
	public class MivilinBoard : BubbleShooter.Board
	{
		[Serializable]
		struct SuperMivilin
		{
			public string superType;
			public string animResourcePath;
			public AudioClip sfxWin;
			public AudioClip sfxSuper;
		}
		[SerializeField] private SuperMivilin[] m_lannodex;

		public event Action<BubbleShooter.IBubble> SuperActivated;
		public BaseNpcAnimationController mivilinAnim{ get; private set; }
		public AudioClip mivilinSfxWin{ get; private set; }
		public AudioClip mivilinSfxSuper{ get; private set; }

		[SerializeField] MivilinDatabase m_mivilinDatabase;

		[SerializeField] Transform m_mivilinAnimParent;

		public void AnnounceSuperActivated(BubbleShooter.IBubble superBubble)
		{
			// A null bubble is only logged; the event is still raised with null.
			if( superBubble == null )
			{
				Debug.LogError("How is a null bubble activating a super?");
			}
			if( SuperActivated != null )
			{
				SuperActivated(superBubble);
			}
		}

		public void ShowSuperMivilinAnim(string superType)
		{
			SuperMivilin mivilin = new SuperMivilin();
			bool found = false;
			// The first entry whose superType matches wins; later duplicates are ignored.
			foreach( SuperMivilin s in m_lannodex )
			{
				if( superType == s.superType )
				{
					mivilin = s;
					found = true;
					break;
				}
			}

			if( !found )
			{
				LogIt.ErrorFormat( "MivilinBoard", "Missing superType {0} in m_lannodex", superType );
				return;
			}

			string prefabPath = mivilin.animResourcePath;
			// The sound clips are stored even when the entry has no animation path, because they
			// are set before the empty-path return.
			mivilinSfxSuper = mivilin.sfxSuper;
			mivilinSfxWin = mivilin.sfxWin;

			if( string.IsNullOrEmpty ( prefabPath ) ){ return; }

			StartCoroutine(LoadSuperMivilinAnimFromResources(prefabPath));
		}

		IEnumerator LoadSuperMivilinAnimFromResources(string animResourcePath)
		{
			if( string.IsNullOrEmpty ( animResourcePath ) ){ LogIt.Error("MivilinBoard", "null or empty animResourcePath"); yield break; }

			//Load the anim
			ResourceRequest r = Resources.LoadAsync<BaseNpcAnimationController>( animResourcePath );
			// mivilinAnim keeps its previous value, null on the first call, until this load
			// completes.
			yield return r;

			BaseNpcAnimationController prefab = r.asset as BaseNpcAnimationController;
			if( prefab == null ){ LogIt.Error( "MivilinBoard", "null animPrefab"); yield break; }

			//Instantiate the anim only if you have to, override if you missed something (this should always be null the first time)
			if( mivilinAnim != null )
			{
				LogIt.Error( "MivilinBoard", "mivilinAnim already exists.");
				// A second load replaces the earlier instance instead of leaving two.
				Destroy(mivilinAnim.gameObject);
			}
			mivilinAnim = Instantiate(prefab, m_mivilinAnimParent) as BaseNpcAnimationController;
			mivilinAnim.transform.localPosition = Vector3.zero;
			// Starts at near-zero scale and tweens to full size over 0.33 seconds with an
			// overshooting OutBack ease.
			mivilinAnim.transform.localScale = Vector3.one * 0.00001f;
			mivilinAnim.transform.DOScale(1.0f, 0.33f).SetEase(Ease.OutBack);
		}
	}
}
