/*
 * Runs queued UnityThread objects with at most MaxThreads active at once. The threads and
 * FinishCallbacks lists stay parallel by index; a started thread's finish callback is redirected
 * here, so the caller's callback runs, both entries are removed and the next waiting thread
 * starts.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class ThreadManager : MonoBehaviour {
	int currentWorkingThreads = 0;

	public List<UnityThread> threads = new List<UnityThread>();
	public List<UnityThread.ThreadWork> FinishCallbacks = new List<UnityThread.ThreadWork>();

	public int MaxThreads = 2;

	public void AddThread(UnityThread thread)
	{
		threads.Add(thread);
		FinishCallbacks.Add(thread.OnFinishThread);
		if(currentWorkingThreads < MaxThreads)
		{
			thread.OnFinishThread = OnFinishThread;
			currentWorkingThreads ++;
			thread.Begin();
		}
	}
		
	public bool OnFinishThread(UnityThread thread, System.Object obj )
	{
		int i = threads.IndexOf(thread);
		if(FinishCallbacks[i] != null)
			FinishCallbacks[i](thread, obj);

		threads.RemoveAt(i);
		threads.TrimExcess();
		FinishCallbacks.RemoveAt(i);
		FinishCallbacks.TrimExcess();
		currentWorkingThreads --;
		if(currentWorkingThreads < MaxThreads && threads.Count > currentWorkingThreads)
		{
			// Running threads sit at the front of the list, so this index is the first one still
			// waiting.
			UnityThread nextThread = threads[currentWorkingThreads];
			nextThread.OnFinishThread = OnFinishThread;
			currentWorkingThreads ++;
			nextThread.Begin();
		}
		return true;
	}

	void Update () {
	
	}
}
