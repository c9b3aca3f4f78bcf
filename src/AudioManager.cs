/*
 * Plays music and effects on two sources according to the player's settings, which Start applies.
 * It also runs a volume fade on any source passed in, with one fade at a time through these
 * methods: FadeIn and FadeOut stop the running fade first. The coroutine clears _fadeLoop when it
 * ends.
 */
using System.Collections;
using UnityEngine;
using IXBERO.Core;

/// <summary>
/// Plays the music and the sound effects as the settings allow, and fades looping sources.
/// </summary>
public class AudioManager : SingletonMonobehaviour<AudioManager>
{
	[SerializeField]
	private AudioSource _musicSource;

	[SerializeField]
	private AudioSource _sfxSource;

	private Coroutine _fadeLoop;

	#region Public API

	public void EnableMusic(bool enabled)
	{
		// Playing only when not already playing means enabling twice doesn't restart the track.
		if (enabled && !_musicSource.isPlaying)
		{
			_musicSource.Play();
		}
		else if (!enabled)
		{
			_musicSource.Stop();
		}
	}

	public void EnableSFX(bool enabled)
	{
		// PlayClip checks mute, so later clips also stay silent while effects are disabled.
		_sfxSource.mute = !enabled;
		if (!enabled)
		{
			_sfxSource.Stop();
		}
	}

	public void PlayClip(AudioClip clip)
	{
		if (!_sfxSource.mute && clip != null)
		{
			_sfxSource.clip = clip;
			_sfxSource.Play();
		}
	}

	public void FadeIn(AudioSource source, float duration)
	{
		StopFadeLoop();
		source.volume = 0f;
		source.Play();
		// With a 2 s duration the volume is 0.5 after 1 s.
		_fadeLoop = StartCoroutine(Fade(source, 1f, duration));
	}

	public void FadeOut(AudioSource source, float duration)
	{
		StopFadeLoop();
		_fadeLoop = StartCoroutine(Fade(source, 0f, duration));
	}

	public void StopFadeLoop()
	{
		if (_fadeLoop != null)
		{
			StopCoroutine(_fadeLoop);
			_fadeLoop = null;
		}
	}

	#endregion

	private void Start()
	{
		EnableMusic(CIGSettings.Instance.MusicEnabled);
		EnableSFX(CIGSettings.Instance.SoundEffectsEnabled);
	}

	private IEnumerator Fade(AudioSource source, float target, float duration)
	{
		float start = source.volume;
		// Unscaled time keeps fades running when the time scale changes. A duration of zero or
		// less skips the loop and sets the target at once.
		for (float t = 0f; t < duration; t += Time.unscaledDeltaTime)
		{
			source.volume = Mathf.Lerp(start, target, t / duration);
			yield return null;
		}
		source.volume = target;
		// A fade to silence also stops the source.
		if (target <= 0f)
		{
			source.Stop();
		}
		_fadeLoop = null;
	}
}
