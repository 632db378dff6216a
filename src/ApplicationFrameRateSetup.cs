/*
 * Applies FrameRate with vSync off, then mirrors the live target back into it each frame.
 */
using UnityEngine;

public class ApplicationFrameRateSetup : MonoBehaviour 
{
	public int FrameRate = 50;

	private void Awake()
	{
		Application.targetFrameRate = FrameRate;
		QualitySettings.vSyncCount = 0;
	}

	private void Update()
	{
		FrameRate = Application.targetFrameRate;
	}
}
