/*
 * The sound process: the component on the global object plays one
 * looping music clip at a time and one-shot sounds known by name (so they can be stopped), with
 * clips from Resources "BOW/Sound/"; the volumes are statics kept in PlayerPrefs.
 */
using UnityEngine;
using System.Collections;

public class BOW_SoundProcess : MonoBehaviour
{
	/// <summary>
	/// These defaults apply when PlayerPrefs holds no saved volume.
	/// </summary>
	static public float m_fDefaultMusicVolume = 0.8f;
	static public float m_fDefaultSoundVolume = 0.8f;
	static public float m_fMusicVolume = 0.8f;
	static public float m_fSoundVolume = 0.8f;

	/// <summary>
	/// Set by Awake on the global object; until then the play, stop and volume calls return without
	/// effect.
	/// </summary>
	static BOW_SoundProcess g_Instance;

	private AudioSource musicSource;
	private string musicName = string.Empty;
	private Hashtable soundSources = new Hashtable();

	void Awake()
	{
		g_Instance = this;
		musicSource = gameObject.AddComponent<AudioSource>();
		musicSource.loop = true;
	}

	static AudioClip LoadClip(string name)
	{
		return (AudioClip)Resources.Load("BOW/Sound/" + name, typeof(AudioClip));
	}

	static public void PlayMusic(string name)
	{
		if (g_Instance == null)
			return;

		AudioSource source = g_Instance.musicSource;
		// Asking for the clip that is already playing leaves it running, so music carries on
		// across scenes that request the same track.
		if (g_Instance.musicName == name && source.isPlaying)
			return;

		source.Stop();
		source.clip = LoadClip(name);
		source.volume = m_fMusicVolume;
		source.loop = true;
		source.Play();
		g_Instance.musicName = name;
	}

	static public void PlaySound(string name)
	{
		if (g_Instance == null)
			return;

		// There is one AudioSource per sound name, made on first use and reused, so replaying a
		// name restarts it instead of overlapping, and StopSound can find it.
		AudioSource source = g_Instance.soundSources[name] as AudioSource;
		if (source == null)
		{
			source = g_Instance.gameObject.AddComponent<AudioSource>();
			source.clip = LoadClip(name);
			source.loop = false;
			g_Instance.soundSources[name] = source;
		}
		// Volume is applied at each play, so a changed sound volume takes effect from the next
		// play.
		source.volume = m_fSoundVolume;
		source.Play();
	}

	static public void StopSound(string name)
	{
		if (g_Instance == null)
			return;

		AudioSource source = g_Instance.soundSources[name] as AudioSource;
		if (source != null)
			source.Stop();
	}

	static public void ChangeMusicVolume()
	{
		if (g_Instance == null)
			return;

		// A change to the music volume applies at once to the playing clip.
		g_Instance.musicSource.volume = m_fMusicVolume;
	}

	static public void SaveConfig()
	{
		// These keys must match the ones LoadConfig reads.
		PlayerPrefs.SetFloat("BOW_MusicVolume", m_fMusicVolume);
		PlayerPrefs.SetFloat("BOW_SoundVolume", m_fSoundVolume);
	}

	static public void LoadConfig()
	{
		m_fMusicVolume = PlayerPrefs.GetFloat("BOW_MusicVolume", m_fDefaultMusicVolume);
		m_fSoundVolume = PlayerPrefs.GetFloat("BOW_SoundVolume", m_fDefaultSoundVolume);
	}
}
