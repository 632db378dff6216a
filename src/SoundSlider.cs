/*
 * Attaches select and value-change sounds to a Slider. Start swaps in clips from Resources, adds
 * an AudioSource routed to an FX mixer group, and subscribes to value changes. A selection plays
 * one clip and a value change plays the other, each only when the source reports it is idle.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Audio;

[RequireComponent(typeof(Slider))]
public class SoundSlider : MonoBehaviour, ISelectHandler {
    
    public  AudioClip           onSelect;
    public  AudioClip           sound;
    private Slider              slider;
    private AudioSource         source;
    public  AudioMixerGroup     group;
    public  bool                ignoreNext;

	// Use this for initialization
	void Start ()
	{
		slider	= GetComponent<Slider>();
		sound   = Resources.Load<AudioClip>("Sounds/Pato/UI/Pop");;
        onSelect = Resources.Load<AudioClip>("Sounds/Pato/UI/Drok1");;


		if (source == null)
		{
			source              = gameObject.AddComponent<AudioSource>();
			source.playOnAwake  = false;
			source.clip         = sound;
		}

        if (group == null)
        {
            AudioMixer  mixer   = Resources.Load<AudioMixer>("Sounds/Effects");
            group               = mixer.FindMatchingGroups("FX")[0];
        }

        source.outputAudioMixerGroup = group;

	    // A single drag can raise many value changes; the isPlaying check in PlaySound keeps their
	    // clips from stacking.
	    slider.onValueChanged.AddListener((float value) =>
	    {
	        PlaySound(value);
	    });
	}

    public void PlaySound(float value)
    {
        if (!source.isPlaying)
        {
            source.PlayOneShot(onSelect);
        }
    }

    public void OnSelect(BaseEventData eventData)
	{
		if (slider != null && source != null && !source.isPlaying && !ignoreNext)
		{
			source.PlayOneShot(sound);
		}	

		// Resetting here makes ignoreNext mute only one selection.
		ignoreNext = false;
	}
}
