/*
 * Plays one-shot sound effects and fades the boost music toward a target volume, muting or
 * skipping everything while GlobalStat has sound disabled. SetBoostMusicVolume records the target
 * and the start time, and Update moves the boost source's volume toward that target each frame.
 */
using System;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

public class AudioController : MonoBehaviour 
{
	public AudioSource BgMusicSource, BoostMusicSource;
	public float speedLevel;
	public float duration;
	private float targetVolumeLevel;
	private float start_change_time;

	public AudioClip[] wooshSounds;
	public AudioClip purchaseSound, multiplierSound, mmmSound, mmmCountdown60Sound, mmmCountdown5Sound;

	[NonSerialized]
	[Inject] private GlobalStat _globalStat;

	void Update()
	{
		if (!_globalStat.soundEnabled)
		{
			BgMusicSource.mute = true;
			BoostMusicSource.mute = true;
			return;
		}
		BgMusicSource.mute = false;
		BoostMusicSource.mute = false;
		// The lerp starts from the current level rather than the level at the start, with t rising
		// from 0 to 1 over duration seconds, so the fade eases out; halfway through, each frame
		// closes half of the remaining gap, and at t = 1 the level reaches the target.
		speedLevel = Mathf.Lerp (speedLevel, targetVolumeLevel, Mathf.Clamp01 ((Time.time - start_change_time) / duration));
		BoostMusicSource.volume = speedLevel;
	}

	public void PlayWooshSound()
	{
		if (!_globalStat.soundEnabled)
		{
			return;
		}

		// Integer Random.Range excludes the upper bound, so every clip in the array can be chosen.
		int index = Random.Range(0, wooshSounds.Length);

		AudioSource.PlayClipAtPoint(wooshSounds[index], Vector3.zero);
	}

    public void PlayMultiplierSound()
    {
        if (!_globalStat.soundEnabled)
        {
            return;
        }

        AudioSource.PlayClipAtPoint(multiplierSound, Vector3.zero);
    }

    public void PlayMmmSound()
	{
		if (!_globalStat.soundEnabled)
		{
			return;
		}

		AudioSource.PlayClipAtPoint(mmmSound, Vector3.zero);
	}

	public void PlayMmm5sCountdownSound()
	{
		if (!_globalStat.soundEnabled)
		{
			return;
		}
		AudioSource.PlayClipAtPoint(mmmCountdown5Sound, Vector3.zero);
	}

	public void PlayMmm60sCountdownSound()
	{
		if (!_globalStat.soundEnabled)
		{
			return;
		}
		AudioSource.PlayClipAtPoint(mmmCountdown60Sound, Vector3.zero);
	}

	public void PlayPurchaseSound()
	{
		if (!_globalStat.soundEnabled)
		{
			return;
		}
		AudioSource.PlayClipAtPoint(purchaseSound, Vector3.zero);
	}
		
	public void SetBoostMusicVolume(float boost)
	{
		start_change_time = Time.time;
		targetVolumeLevel = boost;
	}
}
