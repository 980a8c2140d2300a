using System;

/// <summary>How AudioManager plays a clip: volume, loop, mixer channel, and whether it is a sting over the music.</summary>
[Serializable]
public class AudioClipConfiguration
{
	public float volume = 1f;
	public bool loop;
	public int channel;
	public bool isSting;
	public bool stopBgm;
}

/// <summary>A clip and the configuration AudioManager plays it with.</summary>
[Serializable]
public class AudioConfigPair
{
	public UnityEngine.AudioClip audioClip;
	public AudioClipConfiguration config = new AudioClipConfiguration();
}
