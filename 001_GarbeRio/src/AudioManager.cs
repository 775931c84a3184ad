using UnityEngine;

/// <summary>
/// Chooses the music of each screen and plays the sound effects, as the player's audio settings
/// allow. The clips are Resources under "Audio", named after the music or the SFX value.
/// </summary>
public class AudioManager : MonoBehaviour
{
	private static AudioManager _instance;

	private AudioSource musicSource;
	private AudioSource sfxSource;
	private string currentMusic;

	private bool musicOn = true;
	private bool soundFxOn = true;

	/// <summary>
	/// Made on first use and kept across scene loads.
	/// </summary>
	public static AudioManager Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject("AudioManager");
				go.AddComponent<AudioManager>();
			}
			return _instance;
		}
	}

	void Awake()
	{
		_instance = this;
		DontDestroyOnLoad(gameObject);
		musicSource = gameObject.AddComponent<AudioSource>();
		musicSource.loop = true;
		sfxSource = gameObject.AddComponent<AudioSource>();
		SaveManager.GetAudioPreferences(out musicOn, out soundFxOn);
	}

	public static void _PlaySfx(SFX sfx)
	{
		Instance.PlaySfx(sfx);
	}

	public static void _PlayMusicForState(STATES state)
	{
		Instance.PlayMusic(MusicForState(state));
	}

	/// <summary>
	/// Keeps the music playing when the next screen has the same.
	/// </summary>
	public static void _ChangeMusicForState(STATES state)
	{
		string music = MusicForState(state);
		if (music != Instance.currentMusic)
		{
			Instance.PlayMusic(music);
		}
	}

	public void PlaySfx(SFX sfx)
	{
		if (sfx == SFX.None || !soundFxOn)
		{
			return;
		}
		sfxSource.PlayOneShot(Resources.Load("Audio/" + sfx, typeof(AudioClip)) as AudioClip);
	}

	private void PlayMusic(string music)
	{
		currentMusic = music;
		musicSource.clip = Resources.Load("Audio/" + music, typeof(AudioClip)) as AudioClip;
		if (musicOn)
		{
			musicSource.Play();
		}
	}

	/// <summary>
	/// Matches have their own music; every menu shares one.
	/// </summary>
	private static string MusicForState(STATES state)
	{
		if (state == STATES.MainGame)
		{
			return "BattleMusic";
		}
		return "MenuMusic";
	}
}
