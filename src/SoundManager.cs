using UnityEngine;

/// <summary>
/// The scene's sound object: music clips play on music, sound clips once on sound.
/// </summary>
public class SoundManager : MonoBehaviour {
	public static SoundManager Instance;
	public AudioSource sound;
	public AudioSource music;
	public AudioClip[] musicClips;
	public AudioClip[] soundClips;

	void Awake () {
		Instance = this;
	}

	public void PlayMusic(int index) {
		music.clip = musicClips [index];
		music.Play ();
	}

	public void PlaySFX(int index) {
		sound.PlayOneShot (soundClips [index]);
	}
}
