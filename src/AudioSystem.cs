/*
 * Plays named clips through one audio source, reached through the static instance set in Awake.
 */
using UnityEngine;

public class AudioSystem : MonoBehaviour
{
	public static AudioSystem instance;

	public AudioSource audioSource;
	public AudioClip[] clips;

	private void Awake()
	{
		instance = this;
	}

	// Plays the clip of that name
	public void PlaySound2D(string clipName)
	{
		foreach(AudioClip clip in clips)
		{
			// The first matching clip plays, and an unknown name plays nothing.
			if(clip.name == clipName)
			{
				audioSource.PlayOneShot(clip);
				return;
			}
		}
	}
}
