/*
 * Plays a sound once each time the ColliderCallbacks component on the same GameObject reports a
 * collision with an object on the CAR layer. Start resolves the layer, sets up the AudioSource,
 * and subscribes to the callback's collision event. OnDestroy removes that subscription.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(ColliderCallbacks))]
public class OnCollideSound : MonoBehaviour
{
    public AudioClip sound;    
    AudioSource source;
    public UnityEngine.Audio.AudioMixerGroup group;
    public ColliderCallbacks callback;
    int carLayer;


    // Use this for initialization
    void Start ()
    {
        // NameToLayer returns -1 when no layer is named CAR, and no GameObject can be on layer -1,
        // so in that case the sound never plays.
        carLayer = LayerMask.NameToLayer("CAR");
        source = GetComponent<AudioSource>();
        if (source == null)
        {
            source = this.gameObject.AddComponent<AudioSource>();
        }
        source.playOnAwake = false;
        source.clip = sound;

        callback = GetComponent<ColliderCallbacks>();
        if (callback == null)
        {
            callback = this.gameObject.AddComponent<ColliderCallbacks>();
        }
        // The subscription is made in Start, so collisions reported before this object's Start
        // runs are not heard.
        callback.OnCollisionEnterEvt += Callback_OnCollisionEnterEvt;       

        source.outputAudioMixerGroup = group;
    }

    private void Callback_OnCollisionEnterEvt(ColliderCallbacks mono, Collision other)
    {
        if (other.gameObject.layer == carLayer)
        {
            // PlayOneShot lets quick repeated hits overlap rather than restart the same clip.
            source.PlayOneShot(source.clip);
        }
    }

    void OnDestroy()
    {
        if (callback != null)
        {
            callback.OnCollisionEnterEvt -= Callback_OnCollisionEnterEvt;
        }
    }
}
