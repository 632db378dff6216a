/*
 * Wraps a background Thread in a component: the worker calls OnStartThread once, then loops
 * waiting on the pause event, calling OnUpdateThread and sleeping SleepTime milliseconds until it
 * returns true, then calls OnFinishThread and sets finished. Begin starts the worker, and Update
 * destroys the component once finished is set.
 */
using System;
using System.Threading;
using UnityEngine;

public class UnityThread : MonoBehaviour {

	public delegate bool ThreadWork(UnityThread thread, System.Object obj);

	public Thread thread;
	public System.Object data;

	public ThreadWork OnStartThread;
	public ThreadWork OnUpdateThread;
	public ThreadWork OnFinishThread;

	public bool finished;

	public string ThreadDescription = string.Empty;

	public int SleepTime = 1;

	/// <summary>
	/// Static, so Pause or Resume on any instance gates every UnityThread's loop; it starts
	/// signaled, so loops run at once.
	/// </summary>
	static ManualResetEvent PauseEvent = new ManualResetEvent(true);

	void OnDestroy()
	{
		Finish();
	}

	virtual protected void Awake()
	{
		finished = false;
	}

	virtual protected void Update()
	{
		if(finished)
			Destroy(this);
	}

	public void SetupThread(ThreadWork OnStart, ThreadWork OnUpdate, ThreadWork OnFinish , System.Object ThreadData, int sleepTime)
	{
		OnStartThread = OnStart;
		OnUpdateThread = OnUpdate;
		OnFinishThread = OnFinish;
		data = ThreadData;
		SleepTime = sleepTime;
		if(thread == null)
			thread = new Thread( delegate()
	        {
	            if(OnStartThread != null)
	            	OnStartThread(this, data);
		        bool breaked = false;
	            while(!breaked && OnUpdateThread != null)
		        {
		            PauseEvent.WaitOne(Timeout.Infinite);
		            breaked = OnUpdateThread(this, data);
		            Thread.Sleep(SleepTime);
		        }
	            if(OnFinishThread != null)
	            	OnFinishThread(this, data);
	            finished = true;
	        });
	}

	public void Begin()
	{
		if(thread != null)
		{
	    	thread.IsBackground = true;
			thread.Start();
		}
	}

	public void Finish()
	{
		if(thread != null)
			thread.Abort();
		Destroy(this);
	}

	public void Pause()
	{
		if(thread != null)
			PauseEvent.Reset();
	}

	public void Resume()
	{
		if(thread != null)
		{
			// Reset followed by Set leaves the event signaled, releasing any waiting loop.
			PauseEvent.Reset();
			PauseEvent.Set();
		}
	}
}
