/*
 * Pairs an audio clip with two object lists that callers fill; both start empty.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class AudioClipDetails
{
	public AudioClip audio;
	public List<Object> FoundInScripts = new List<Object>();
	public List<Object> FoundInAudioSource = new List<Object>();
}
