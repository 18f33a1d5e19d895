/*
 * Each call looks up the AudioSource on the same object again and starts the clip with
 * PlayOneShot, so a new sound overlaps one still playing instead of cutting it off.
 */
using UnityEngine;

/// <summary>
/// Plays the player's drum and reaction sounds on its AudioSource.
/// </summary>
public class AudioPlayer : MonoBehaviour
{
	// ======================================
	// ATTACHABLE
	// ======================================
	public AudioClip kick;
	public AudioClip snare;
	public AudioClip hihat;
	public AudioClip wo;
	public AudioClip coin;
	// ======================================

	public void PlayAudioKick() { GetComponent<AudioSource>().PlayOneShot(kick); }
	public void PlayAudioSnare() { GetComponent<AudioSource>().PlayOneShot(snare); }
	public void PlayAudioHihat() { GetComponent<AudioSource>().PlayOneShot(hihat); }
	public void PlayAudioWo() { GetComponent<AudioSource>().PlayOneShot(wo); }
	public void PlayAudioCoin() { GetComponent<AudioSource>().PlayOneShot(coin); }
}
