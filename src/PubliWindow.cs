/*
 * Fills a window's images, title and link from a PubliData, loading each image through a coroutine
 * on the caller's MonoBehaviour, and shows or hides it through the Animator's "Show" bool.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

public class PubliWindow : MonoBehaviour
{
	public RawImage Icon;
	public RawImage LargeImage;
	public Text GameTitle;
	public Text DownloadButtonText;
	public WebURL webURL;
	public Animator animator;

	public PubliData Data;

	public void Awake()
	{
		animator = GetComponent<Animator>();
	}
	
	public void ApplyData(PubliData data, MonoBehaviour mono)
	{
		Data = data;

		// The two downloads run as separate coroutines, so either may finish first.
		LoadImage(mono, Icon, data.IconURL);
		LoadImage(mono, LargeImage, data.LargeImageURL);

		GameTitle.text = data.GameTitle;
		webURL.URL = data.DownloadURL;
	}

	public void Show(bool yes)
	{
		if(animator != null)
			animator.SetBool("Show", yes);

	}

	public void SetDownloadButtonText(string text)
	{
		DownloadButtonText.text = text;
	}
	
	private void LoadImage(MonoBehaviour mono, RawImage targetImage, string URL)
	{
		mono.StartCoroutine(LoadImageCoroutine(targetImage, URL));
	}
	
	private IEnumerator LoadImageCoroutine(RawImage targetImage, string URL)
	{
		WWW www = new WWW(URL);
		
		yield return www;
		
		// On error the image keeps its old texture; the request is disposed either way.
		if(string.IsNullOrEmpty(www.error))
		{
			targetImage.texture = www.textureNonReadable;
		}
		
		www.Dispose();
	}
}
