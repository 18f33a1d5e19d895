/*
 * Each of four fields holds one clip with a method of its own that plays it once on the object's
 * AudioSource; SceneBuilder adds this to the camera, which is created with that AudioSource, so
 * overlapping one-shot sounds all go through it.
 */
using UnityEngine;

/// <summary>
/// Plays the interface sounds on the camera's AudioSource.
/// </summary>
public class AudioManager : MonoBehaviour
{
	// ======================================
	// ATTACHABLE
	// ======================================
	public AudioClip buttonOn;
	public AudioClip buttonOff;
	public AudioClip buttonPlay;
	public AudioClip shutter;
	// ======================================

	public void PlayButtonOn() { GetComponent<AudioSource>().PlayOneShot(buttonOn); }
	public void PlayButtonOff() { GetComponent<AudioSource>().PlayOneShot(buttonOff); }
	public void PlayButtonPlay() { GetComponent<AudioSource>().PlayOneShot(buttonPlay); }
	public void PlayShutter() { GetComponent<AudioSource>().PlayOneShot(shutter); }
}
