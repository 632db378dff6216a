/*
 * Plays a selection clip and a switch clip for a Toggle through one AudioSource that Start
 * creates, routes to an FX mixer group and hooks to value changes. Start overwrites both clip
 * fields with clips from Resources, and no clip starts while the source reports it is playing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Audio;


[RequireComponent(typeof(Toggle))]
public class SoundToogle : MonoBehaviour, ISelectHandler {

    public  AudioClip           onSelect;
    public  AudioClip           sound;
    private Toggle              toggle;
    private AudioSource         source;
    public  AudioMixerGroup     group;
    public  bool                ignoreNext;

    // Use this for initialization
    void Start ()
	{
		toggle	    = GetComponent<Toggle>();
		sound       = Resources.Load<AudioClip>("Sounds/Pato/UI/Pop");;
        onSelect    = Resources.Load<AudioClip>("Sounds/Pato/UI/Drok1");;	


		if (source == null)
		{
			source              = gameObject.AddComponent<AudioSource>();
			source.playOnAwake  = false;
			source.clip         = sound;
    	}

        if (group == null)
        {
            AudioMixer mixer    = Resources.Load<AudioMixer>("Sounds/Effects");
            group               = mixer.FindMatchingGroups("FX")[0];
        }

        source.outputAudioMixerGroup = group;

        // Raised both when the toggle turns on and when it turns off, and both cases play the same
        // clip.
        toggle.onValueChanged.AddListener((bool isOn) =>
        {
            PlaySound(isOn);
        });
    }

    public void PlaySound(bool activated)
    {
        if (!source.isPlaying)
        {
            source.PlayOneShot(onSelect);
        }
    }

    public void OnSelect(BaseEventData eventData)
	{
		if (toggle != null && source != null && !source.isPlaying && !ignoreNext)
		{
            source.PlayOneShot(sound);
		}

		// Reset on every selection event, so ignoreNext suppresses just one select sound.
		ignoreNext = false;
	}
}
