/*
 * Adds select and change sounds to a Dropdown. Start swaps both clip fields for clips from
 * Resources, creates an AudioSource on this object and routes it to an FX mixer group. A selection
 * plays one clip and picking an option plays the other, and neither starts while the source
 * reports it is playing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Audio;


[RequireComponent(typeof(Dropdown))]
public class SoundDropDown : MonoBehaviour, ISelectHandler{

    public  AudioClip               onSelect;
    public  AudioClip               sound;
    private Dropdown                dropdown;
    private AudioSource             source;
    public  AudioMixerGroup         group;
    public  bool                    ignoreNext;
    public  bool                    CancelOverrideCanvas;

    // Use this for initialization
    void Start ()
	{
		dropdown	    = GetComponent<Dropdown>();
		sound       = Resources.Load<AudioClip>("Sounds/Pato/UI/Pop");;
        onSelect    = Resources.Load<AudioClip>("Sounds/Pato/UI/Drok1");;
        
		if (source == null)
		{
			source          = gameObject.AddComponent<AudioSource>();
			source.playOnAwake = false;
			source.clip     = sound;
        }

        if (group == null)
        {
            AudioMixer mixer    = Resources.Load<AudioMixer>("Sounds/Effects");
            // Only the first match is used, so a mixer with no FX group makes Start throw on this
            // index.
            group               = mixer.FindMatchingGroups("FX")[0];
        }

        source.outputAudioMixerGroup = group;

        // Raised when the chosen option index changes; PlaySound plays the same clip whatever
        // index arrives.
        dropdown.onValueChanged.AddListener((int value) =>
        {
            PlaySound(value);
        });
    }

    void PlaySound(int val)
    {
        if (!source.isPlaying)
        {
            source.PlayOneShot(onSelect);
        }
    }
       
	private void CancelCanvas()
	{
    }

	public void OnSelect(BaseEventData eventData)
	{
		if (dropdown != null && source != null && !source.isPlaying && !ignoreNext)
		{
			source.PlayOneShot(sound);
		}

		// Reset on each selection, so ignoreNext swallows only the next one.
		ignoreNext = false;
	}
}
