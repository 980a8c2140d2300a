/*
 * Plays pooled sound effects and crossfaded background music, and keeps the volume settings in
 * PlayerPrefs. Each sound effect takes an AudioSource from the AudioSourcePool and is tracked by
 * an integer id in soundEffects. A recycle loop that runs about once a second returns each source
 * to the pool after it stops. New music fades in on a fresh source while the previous one fades
 * out; faded sources wait in stoppingBgms until the same loop pools them. Effects marked as stings
 * duck the music to stingVolumeMultiplier while they play, and Update reapplies the music volume
 * whenever that state changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
	/// <summary>
	/// Set by Awake or created on demand by instance; a manager that wakes while this is already
	/// set destroys its own game object.
	/// </summary>
	private static AudioManager s_instance;
	public static AudioManager instance
	{
		get
		{
			if (s_instance == null)
			{
				GameObject audioManager = new GameObject("AudioManager");
				s_instance = audioManager.AddComponent<AudioManager>();
			}

			return s_instance;
		}
	}


	[SerializeField]
	private List<AudioConfigPair> configurations;
	private Dictionary<AudioClip, AudioClipConfiguration> m_audioClipConfigurations;
	/// <summary>
	/// Built once from the serialized list on first use: null clips are skipped, and for a repeated
	/// clip the first entry wins. Configurations created later by PlaySoundEffect are added to this
	/// same dictionary.
	/// </summary>
	private Dictionary<AudioClip, AudioClipConfiguration> audioClipConfigurations
	{
		get
		{
			if (m_audioClipConfigurations == null)
			{
				m_audioClipConfigurations = new Dictionary<AudioClip, AudioClipConfiguration>();

				if (configurations != null)
				{
					foreach (AudioConfigPair pair in configurations)
					{
						if (pair.audioClip == null) continue;

						if (m_audioClipConfigurations.ContainsKey(pair.audioClip))
						{
							Debug.LogWarning("Found duplicate audio clip configuration. Audio Clip: " + pair.audioClip.name);
							continue;
						}

						m_audioClipConfigurations.Add(pair.audioClip, pair.config);
					}
				}
			}

			return m_audioClipConfigurations;
		}
	}

	
	private AudioSourcePool m_audioSourcePool;
	/// <summary>
	/// Reuses an AudioSourcePool on this game object, adding one if none exists, so pooled sources
	/// live on the manager and persist with it.
	/// </summary>
	private AudioSourcePool audioSourcePool
	{
		get
		{
			if (m_audioSourcePool == null)
			{
				m_audioSourcePool = GetComponent<AudioSourcePool>();
				if (m_audioSourcePool == null)
				{
					m_audioSourcePool = gameObject.AddComponent<AudioSourcePool>();
				}
			}

			return m_audioSourcePool;
		}
	}


	private float? m_sfxVolume;
	/// <summary>
	/// Read from PlayerPrefs once, defaulting to 1; the setter clamps to 0..1 and writes back, so
	/// 1.4 is stored as 1.
	/// </summary>
	public float sfxVolume
	{
		get
		{
			if (!m_sfxVolume.HasValue)
			{
				m_sfxVolume = PlayerPrefs.GetFloat("sfxVolume", 1f);
			}

			return m_sfxVolume.Value;
		}
		private set
		{
			m_sfxVolume = Mathf.Clamp01(value);
			PlayerPrefs.SetFloat("sfxVolume", m_sfxVolume.Value);
		}
	}

	private float? m_bgmVolume;
	public float bgmVolume
	{
		get
		{
			if (!m_bgmVolume.HasValue)
			{
				m_bgmVolume = PlayerPrefs.GetFloat("bgmVolume", 1f);
			}

			return m_bgmVolume.Value;
		}
		private set
		{
			m_bgmVolume = Mathf.Clamp01(value);
			PlayerPrefs.SetFloat("bgmVolume", m_bgmVolume.Value);
		}
	}


	/// <summary>
	/// Static, so ids keep counting up across manager instances; GetId hands out 0, 1, 2 and so on.
	/// </summary>
	private static int idGenerator = 0;
	private Dictionary<int, AudioSource> m_soundEffects;

	private Dictionary<int, UnityEngine.AudioSource> soundEffects
	{
		get
		{
			if (m_soundEffects == null)
			{
				m_soundEffects = new Dictionary<int, AudioSource>();
			}
			return m_soundEffects;
		}
	}

	/// <summary>
	/// Frame number of each clip's most recent play, used to refuse a second play of the same clip
	/// within one frame.
	/// </summary>
	private Dictionary<AudioClip, int> s_soundEffectsLastPlayed;
	private Dictionary<AudioClip, int> soundEffectsLastPlayed
	{
		get
		{
			if (s_soundEffectsLastPlayed == null)
			{
				s_soundEffectsLastPlayed = new Dictionary<AudioClip, int>();
			}
			return s_soundEffectsLastPlayed;
		}
	}

	private int GetId()
	{
		int Id = idGenerator;
		idGenerator++;
		return Id;
	}


	private AudioSource activeBgm;
	private Coroutine fadeInCoroutine;
	/// <summary>
	/// True while StartBackgroundMusic runs, so SetBackgroundMusicVolume leaves the fading source
	/// alone.
	/// </summary>
	private bool bgmTransitioningIn = false;

	private HashSet<AudioSource> m_stoppingBgms;
	private HashSet<AudioSource> stoppingBgms
	{
		get
		{
			if (m_stoppingBgms == null)
			{
				m_stoppingBgms = new HashSet<AudioSource>();
			}

			return m_stoppingBgms;
		}
	}
	
	private HashSet<AudioSource> m_stingsPlaying;
	private HashSet<AudioSource> stingsPlaying
	{
		get
		{
			if (m_stingsPlaying == null)
			{
				m_stingsPlaying = new HashSet<AudioSource>();
			}

			return m_stingsPlaying;
		}
	}

	private bool stingPlaying
	{
		get
		{
			return stingsPlaying.Count > 0;
		}
	}

	/// <summary>
	/// Null until the first Update, which forces the music volume to be applied once at startup.
	/// </summary>
	private bool? stingPlayingLastFrame;


	private bool oneSecondSFXPlaying = false;


	private float stingVolumeMultiplier = 0.3f; 


	private void Update()
	{
		// Iterates a copy because removing from the set being enumerated would throw.
		HashSet<AudioSource> stingsPlayingCopy = new HashSet<AudioSource>(stingsPlaying); 

		foreach (AudioSource sting in stingsPlayingCopy)
		{
			if (sting.isPlaying == false)
			{
				stingsPlaying.Remove(sting); 
			}
		}

		// Reapplies the stored music volume only when ducking starts or ends, so the music drops
		// to 30% during a sting and returns to full afterwards.
		if (stingPlaying != stingPlayingLastFrame || !stingPlayingLastFrame.HasValue)
		{
			SetBackgroundMusicVolume(bgmVolume); 
		}


		stingPlayingLastFrame = stingPlaying;
	}

	public bool PlaySFXOnceWithinOneSecond(AudioClip sfx)
	{
		// The flag is cleared by ResetOneSecondSFX after one second of scaled time, because
		// WaitForSeconds does not advance while Time.timeScale is 0.
		if (!oneSecondSFXPlaying)
		{
			oneSecondSFXPlaying = true;
			StartCoroutine(ResetOneSecondSFX(1));
			PlaySoundEffect(sfx);
			return true; 
		}
		return false; 
	}

	private IEnumerator ResetOneSecondSFX(float delay)
	{
		yield return new WaitForSeconds(delay); 
		oneSecondSFXPlaying = false; 
	}

	public bool PlaySoundEffect(AudioClip audioClip, out int storeId)
	{
		// Uses the stored configuration when there is one; otherwise plays at full volume without
		// looping, which also registers a default configuration for the clip.
		if (audioClipConfigurations.ContainsKey(audioClip))
		{
			return PlaySoundEffect(audioClip, audioClipConfigurations[audioClip], out storeId);
		}

		Debug.LogWarning("Couldn't find configuration for " + audioClip.name + " AudioClip. Setting to default.");
		return PlaySoundEffect(audioClip, 1f, false, out storeId);
	}
	
	public bool PlaySoundEffect(AudioClip audioClip)
	{
		int storeId;
		return PlaySoundEffect(audioClip, out storeId);
	}

	/// <summary>
	/// Writes volume and loop into the clip's stored configuration object, creating one if needed,
	/// so these values stay in place for later plays and for RefreshSfxVolume.
	/// </summary>
	public bool PlaySoundEffect(AudioClip audioClip, float volume, bool looping, out int storeId)
	{
		AudioClipConfiguration config;

		if (audioClipConfigurations.ContainsKey(audioClip))
		{
			config = audioClipConfigurations[audioClip];
		}
		else
		{
			config = new AudioClipConfiguration();
			audioClipConfigurations.Add(audioClip, config);
		}

		config.volume = volume;
		config.loop = looping;

		return PlaySoundEffect(audioClip, config, out storeId);
	}

	public bool PlaySoundEffect(AudioClip audioClip, AudioClipConfiguration config, out int storeId)
	{
		// A clip already started in this frame is refused with storeId -1 and false; later frames
		// play it normally.
		if (soundEffectsLastPlayed.ContainsKey(audioClip) && soundEffectsLastPlayed[audioClip] == Time.frameCount)
		{
			storeId = -1;
			return false;
		}

		if (soundEffectsLastPlayed.ContainsKey(audioClip))
		{
			soundEffectsLastPlayed[audioClip] = Time.frameCount;
		}
		else
		{
			soundEffectsLastPlayed.Add(audioClip, Time.frameCount);
		}

		int channel = config.channel;
		// Channels with no volume set use multiplier 1. Example: config volume 0.5, sfxVolume 0.8
		// and channel volume 0.5 give 0.5 × 0.8 × 0.5 = 0.2.
		float channelVolumeMultiplier = (channelVolumes == null || !channelVolumes.ContainsKey(channel)) ? 1 : channelVolumes[channel];

		AudioSource temp = audioSourcePool.GetInstance();
		temp.clip = audioClip;
		temp.volume = config.volume * sfxVolume * channelVolumeMultiplier;
		temp.loop = config.loop;
		// The id is the caller's handle for StopSoundEffect and IsSoundEffectPlaying until the
		// recycle loop removes the entry after the sound stops.
		storeId = GetId();

		soundEffects.Add(storeId, temp);
		temp.Play();

		if (config.stopBgm)
		{
			StopBackgroundMusic();
		}

		// Registered stings duck the music; Update drops each one once it stops playing.
		if (config.isSting)
		{
			stingsPlaying.Add(temp); 
		}

		return true;
	}

	public void StopSoundEffect(int id)
	{
		// Unknown or already recycled ids are ignored. The stopped source stays in soundEffects
		// until the next recycle pass pools it.
		if (!soundEffects.ContainsKey(id)) return;

		AudioSource temp = soundEffects[id];
		temp.Stop();
	}

	public void SetSoundEffectsVolume(float volume)
	{
		sfxVolume = volume;
		RefreshSfxVolume();
	}

	public void PlayBackgroundMusic(AudioClip audioClip)
	{
		PlayBackgroundMusic(audioClip, 1f);
	}
	
	public void PlayBackgroundMusic(AudioClip audioClip, float volume)
	{
		AudioClipConfiguration config = new AudioClipConfiguration();
		config.volume = volume;
		PlayBackgroundMusic(audioClip, config);
	}

	private void PlayBackgroundMusic(AudioClip audioClip, AudioClipConfiguration config)
	{
		// Asking for the clip that is already active does nothing, so repeated calls do not
		// restart the track.
		if (activeBgm != null && activeBgm.clip == audioClip) return;

		AudioSource temp = audioSourcePool.GetInstance();
		temp.clip = audioClip;
		temp.loop = true;

		if (activeBgm == null)
		{
			fadeInCoroutine = StartCoroutine(StartBackgroundMusic(temp, false, config));
		}
		else
		{
			// With music already playing, any pending fade-in is cancelled; the new source waits
			// one second before fading in while the old one fades out at the same time.
			if (fadeInCoroutine != null)
			{
				StopCoroutine(fadeInCoroutine);
			}
			fadeInCoroutine = StartCoroutine(StartBackgroundMusic(temp, true, config));

			stoppingBgms.Add(activeBgm);
			StartCoroutine(StopBackgroundMusic(activeBgm));
		}

		activeBgm = temp;
	}

	public void StopBackgroundMusic()
	{
		if (activeBgm == null) return;

		if (fadeInCoroutine != null)
		{
			StopCoroutine(fadeInCoroutine);
		}

		// Tracked in stoppingBgms so RecycleFinishedSound pools the source once its fade has
		// stopped it.
		stoppingBgms.Add(activeBgm);
		StartCoroutine(StopBackgroundMusic(activeBgm));

		activeBgm = null;
	}

	public void SetBackgroundMusicVolume(float volume)
	{
		bgmVolume = volume;

		// Skipped during a fade-in, which reads bgmVolume every frame itself. The value applied
		// here is bgmVolume times the ducking factor, without the per-track volume passed to
		// PlayBackgroundMusic.
		if (!bgmTransitioningIn && activeBgm)
		{
			float targetVolume = bgmVolume * (!stingPlaying ? 1 : stingVolumeMultiplier); 
			activeBgm.volume = targetVolume;
		}
	}

	public bool IsSoundEffectPlaying(int id)
	{
		return soundEffects.ContainsKey(id) && soundEffects[id].isPlaying;
	}

	private void Awake()
	{
		if (s_instance != null)
		{
			Destroy(this.gameObject);
		}
		else
		{
			s_instance = this;
		}
	}

	private void Start()
	{
		// Keeps the manager and its pooled sources across scene loads, then starts the periodic
		// recycling.
		DontDestroyOnLoad(gameObject);
		StartCoroutine(RecycleLoop());
	}

	private void RecycleFinishedSound()
	{
		// Ids are collected first and removed afterwards because the dictionary cannot change
		// during enumeration. Looping effects stay in use until something stops them.
		List<int> toRemove = new List<int>();

		foreach (KeyValuePair<int, AudioSource> keyValuePair in soundEffects)
		{
			int id = keyValuePair.Key;
			AudioSource item = keyValuePair.Value;
			if (!item.isPlaying)
			{
				toRemove.Add(id);
			}
		}

		foreach (int id in toRemove)
		{
			audioSourcePool.Pool(soundEffects[id]);
			soundEffects.Remove(id);
		}

		{
			List<AudioSource> toRemovebgms = new List<AudioSource>();

			foreach (AudioSource bgm in stoppingBgms)
			{
				if (!bgm.isPlaying)
				{
					toRemovebgms.Add(bgm);
				}
			}

			foreach (AudioSource bgm in toRemovebgms)
			{
				stoppingBgms.Remove(bgm);
				audioSourcePool.Pool(bgm);
			}
		}
	}

	private IEnumerator RecycleLoop()
	{
		while (true)
		{
			yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(1));
			RecycleFinishedSound();
		}
	}

	private IEnumerator StopBackgroundMusic(AudioSource audioSource)
	{
		// A source that is no longer playing is left for the recycle loop without a fade.
		if (!audioSource.isPlaying) yield break;

		float fadeDuration = 1;
		// Fixed rate taken from the starting volume: from 0.8 it drops 0.8 per real second,
		// reaching silence after about one second, regardless of time scale.
		float speed = audioSource.volume / fadeDuration;

		while (audioSource.volume > 0)
		{
			yield return null;
			audioSource.volume -= speed * Time.unscaledDeltaTime;
		}

		audioSource.Stop();
	}

	private IEnumerator StartBackgroundMusic(AudioSource audioSource, bool hasDelay, AudioClipConfiguration config)
	{
		bgmTransitioningIn = true;
		if (hasDelay)
		{
			yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(1));
		}

		audioSource.volume = 0;
		audioSource.Play();

		float fadeDuration = 1;
		// Recomputed every frame so volume or sting changes during the fade take effect. Example:
		// track volume 1, bgmVolume 0.5 and a sting playing give 0.15, reached after about one
		// second at 0.15 per second.
		float targetVolume = config.volume * bgmVolume * (!stingPlaying ? 1 : stingVolumeMultiplier); ;
		while (audioSource.volume < targetVolume)
		{
			yield return null;
			targetVolume = config.volume * bgmVolume * (!stingPlaying ? 1 : stingVolumeMultiplier);
			float speed = targetVolume / fadeDuration;
			audioSource.volume += speed * Time.unscaledDeltaTime;
		}

		// Snaps to the exact target, since the last step can overshoot.
		audioSource.volume = config.volume * bgmVolume * (!stingPlaying ? 1 : stingVolumeMultiplier);

		bgmTransitioningIn = false;
	}


	/// <summary>
	/// Null until the first SetChannelVolume; a channel with no entry counts as 1.
	/// </summary>
	private Dictionary<int, float> channelVolumes;

	public void SetChannelVolume(int channel, float volume)
	{
		if (channelVolumes == null)
		{
			channelVolumes = new Dictionary<int, float>();
		}

		if (channelVolumes.ContainsKey(channel))
		{
			channelVolumes[channel] = volume;
		}
		else
		{
			channelVolumes.Add(channel, volume);
		}

		// Applies the new channel level to effects that are already playing.
		RefreshSfxVolume();
	}

	private void RefreshSfxVolume()
	{
		foreach (KeyValuePair<int, AudioSource> keyValuePairs in soundEffects)
		{
			int id = keyValuePairs.Key;
			AudioSource source = keyValuePairs.Value;

			AudioClipConfiguration config;
			// Sources whose clip has no configuration keep their current volume.
			if (!audioClipConfigurations.TryGetValue(source.clip, out config)) continue;
			int channel = config.channel;
			float channelVolumeMultiplier = (channelVolumes == null || !channelVolumes.ContainsKey(channel)) ? 1 : channelVolumes[channel];

			source.volume = config.volume * sfxVolume * channelVolumeMultiplier;
		}
	}


	/// <summary>
	/// Returns null once StopBackgroundMusic has run, even while the old track is still fading out.
	/// </summary>
	public AudioClip GetActiveBackgroundMusic()
	{
		if (activeBgm != null)
		{
			return activeBgm.clip;
		}

		return null;
	}	
}
