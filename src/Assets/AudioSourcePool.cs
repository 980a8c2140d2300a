/*
 * Keeps a list of reusable AudioSource components on its game object. GetInstance takes the first
 * pooled source or adds a new component, and Pool puts one back. Both paths reset the source
 * (stopped, volume 1, no clip, not looping, unmuted, no play on awake). Awake adds prewarmCount
 * sources up front.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioSourcePool : MonoBehaviour
{
	public int prewarmCount = 0;

	private List<AudioSource> m_pool;
	private List<AudioSource> pool
	{
		get
		{
			if (m_pool == null)
			{
				m_pool = new List<AudioSource>();
			}

			return m_pool;
		}
	}

	public AudioSource GetInstance()
	{
		AudioSource temp = null;
		if (pool.Count > 0)
		{
			temp = m_pool[0];
			pool.RemoveAt(0);
		}
		else
		{
			temp = gameObject.AddComponent<AudioSource>();
		}

		CleanAudioSource(temp);
		return temp;
	}
	
	public void Pool(AudioSource audioSource)
	{
		CleanAudioSource(audioSource);
		pool.Add(audioSource);
	}

	private void CleanAudioSource(AudioSource audioSource)
	{
		audioSource.Stop();
		audioSource.volume = 1f;
		audioSource.clip = null;
		audioSource.loop = false;
		audioSource.mute = false;
		audioSource.playOnAwake = false;
	}

	private void Prewarm()
	{
		for (int i = 0; i < prewarmCount; i++)
		{
			AudioSource temp = gameObject.AddComponent<AudioSource>();
			pool.Add(temp);
		}
	}

	private void Awake()
	{
		Prewarm();
	}
}
