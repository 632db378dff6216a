using UnityEngine.Audio;
using UnityEngine;
using System.Collections;

/// <summary>
/// Two sources cross-fade: the one playing fades out while the other fades in.
/// </summary>
public class AudioCrossFade : MonoBehaviour
{
	public delegate void AudioCallback(AudioCrossFade mgr);
	public event AudioCallback onAudioFinishCallback;

	public AudioSource Player1;
	public AudioSource Player2;

	//audio source with enabled clip
	public AudioSource CurrentAudioSource;

	//audio source with to play next clip
	public AudioSource FreeChannelAudioSource;

	//this is the total time the audios are cross fading
	public float FadeTime = 1f;

    public bool loop = true;

	
	public void Awake()
	{
		//first player on start.
		Player1.volume = 0;
		// Both start silent; each track reaches full volume only through a fade.
		Player2.volume = 0;
	}

	//change the music track to clip & perform the crossfade in time.
	public void PlayMusic(MonoBehaviour mono, AudioClip clip)
	{
		//we want to change music track

		//first set the audio source to the current playing audio source
		if (CurrentAudioSource == null)
		{
			//initial start
			CurrentAudioSource = Player1;
		}

		//fade out
		if (CurrentAudioSource.clip != null && CurrentAudioSource.isPlaying)
		{
			// Only a source that is actually playing is faded out.
			DoFade(CurrentAudioSource, 0, FadeTime);
		}


		//determine which player has
		AlternateChannels();

		//set up the new audio the 'freeplayer' should be playing
		CurrentAudioSource.clip = clip;
	    // Loop is set on both sources so a later swap keeps the same setting.
	    Player1.loop = loop;
	    Player2.loop = loop;
        CurrentAudioSource.Play();

	    if (onAudioFinishCallback != null)
	    {
	        // Started only if a listener is attached when the music begins.
	        StartCoroutine(CallMeWhenFinishAudio(mono));
	    }

		// Reset to zero so the fade-in always starts from silence.
		CurrentAudioSource.volume = 0;
		DoFade(CurrentAudioSource, 1, FadeTime);
	}


	private void AlternateChannels()
	{
		//Alternate the channels
		CurrentAudioSource = CurrentAudioSource == Player1 ? Player2 : Player1;
		// After the swap the free source is the one fading out.
		FreeChannelAudioSource = CurrentAudioSource == Player1 ? Player2 : Player1;
	}

	public void CallMeAtTime(MonoBehaviour mono, float time, AudioCallback callback)
	{
		StartCoroutine(CallMeAtTimeCoroutine(mono, time, callback));	
	}

	private IEnumerator CallMeAtTimeCoroutine(MonoBehaviour mono, float time, AudioCallback callback)
	{
		// Polls every frame until playback reaches the given time; a destroyed mono stops the wait
		// with no callback.
		while (CurrentAudioSource.time < time && mono != null)
		{
			yield return null;
		}

		if (mono != null)
		{
			if (callback != null)
			{
				callback(this);
			}
		}
	}

	private IEnumerator CallMeWhenFinishAudio(MonoBehaviour mono)
	{
		float lastTime = 0;
		bool started = false;
        // Control for invalid cast exception, when finish a song
        while ( (CurrentAudioSource.time >= lastTime) && (CurrentAudioSource.time < CurrentAudioSource.clip.length) && (mono != null))
		{
		    // A jump back to 0 after progress means a looping clip restarted, which counts as
		    // finished.
		    if (started && CurrentAudioSource.time == 0 && lastTime > 0)
		    {
		        break;
		    }

		    started = true;
		    lastTime = CurrentAudioSource.time;
			yield return null;
		}

		if (mono != null)
		{
			if (onAudioFinishCallback != null)
			{
				onAudioFinishCallback(this);
			}
		}
	}

	private void DoFade(AudioSource source, float targetVolume, float inTime)
	{
		StartCoroutine(DoFadeCoroutine(source, targetVolume, inTime));
	}

	private IEnumerator DoFadeCoroutine(AudioSource source, float targetVolume, float inTime)
	{
		 float initialVolume= source.volume;
		float currentTime = 0.0f;

		// The fade lasts inTime seconds of fixed steps and ends on the target volume.
		while (currentTime < inTime)
		{
			source.volume = Mathf.Lerp(initialVolume, targetVolume, currentTime / inTime);
			yield return new WaitForFixedUpdate();
			currentTime += Time.fixedDeltaTime;
		}
		source.volume = targetVolume;
	}

	public AudioClip GetCurrentAudio()
	{
		if (CurrentAudioSource != null)
		{
			return CurrentAudioSource.clip;
		}

		return null;
	}
}
