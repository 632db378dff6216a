/*
 * Gives a Button audio feedback through one AudioSource: one clip when it is selected and another
 * when it is clicked. Start loads both clips from Resources, replacing any Inspector values, then
 * adds the source, routes it to an FX mixer group and wires the click. Neither clip starts while
 * the source reports it is playing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Audio;


[RequireComponent(typeof(Button))]
public class SoundButton : MonoBehaviour, ISelectHandler{

	public  AudioClip                onSelect;
	public  AudioClip                sound;
	private Button                  button;
	private AudioSource         source;
	public  AudioMixerGroup     group;
	public  bool                    ignoreNext;
	// Use this for initialization
	void Start ()
	{
		button	= GetComponent<Button>();
		sound   = Resources.Load<AudioClip>("Sounds/Pato/UI/Pop");;
        onSelect = Resources.Load<AudioClip>("Sounds/Pato/UI/Drok1"); ;


	    if (source == null)
		{
			source          = gameObject.AddComponent<AudioSource>();
			source.playOnAwake = false;
			source.clip     = sound;
		}

        if (group == null)
        {
            AudioMixer mixer    = Resources.Load<AudioMixer>("Sounds/Effects");
            // Takes the first group whose path matches FX, so a mixer with no such group makes
            // Start throw here.
            group               = mixer.FindMatchingGroups("FX")[0];
        }

        source.outputAudioMixerGroup = group;

		button.onClick.AddListener(() => { PlaySound(); } );
    }
	
	public void PlaySound()
	{
		if (!source.isPlaying)
		{
			source.PlayOneShot(onSelect);
		}
	}

	public void OnSelect(BaseEventData eventData)
	{
		if (button != null && source != null && !source.isPlaying && !ignoreNext)
		{
			source.PlayOneShot(sound);
		}	

		// Cleared after every selection, so setting ignoreNext silences exactly one select sound.
		ignoreNext = false;
	}
}
