/*
 * Awake collects every particle system under each entry of ps into fullParticles. Start then gives
 * each ps object a sphere trigger whose enter event hands out pickups. Each cycle of DoWork waits
 * a random time and chooses a driver. Over the network it asks the local player to send a command.
 * Otherwise SetOnDriver shows the two pickups, lets them fade, and schedules the next cycle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine.Networking;

/// <summary>
/// Plain-race loop (single player and LAN) that places power-ups two track pieces ahead of the lead car, then rearms itself.
/// </summary>
public class RandomPowerUpMgr : MonoBehaviour
{
    /// <summary>
    /// Index of the next effect in gettit. It alternates between 0 and 1, so gettit needs at least
    /// two entries.
    /// </summary>
    int currentGetIt;
    /// <summary>
    /// The same alternating index for gettitError.
    /// </summary>
    int currentGetItError;

	public List<ParticleSystem> gettit= new List<ParticleSystem>(); 
	public List<ParticleSystem> gettitError= new List<ParticleSystem>(); 
	public List<ParticleSystem> ps= new List<ParticleSystem>(); 

	public float MinTime = 1;
	public float MaxTime = 4;

    Perception perception;

	public List<TriggerCallbacks> callbacks = new List<TriggerCallbacks>();
	public List<ParticleSystem> fullParticles= new List<ParticleSystem>();
	
	void Awake ()
	{


		perception= FindObjectOfType<Perception> ();
		for (int p = 0; p < ps.Count; p++) 
		{

			fullParticles.AddRange(ps[p].GetComponentsInChildren<ParticleSystem>());
		}
	}

    // Use this for initialization
    void Start()
    {
        // Outside the plain race the component disables itself before any triggers are created.
        if(GameSetup.Singleton.data.GameInfo.GameMode != GameInfo.GAMEMODE.MODE_NORMAL)
        {
            this.enabled = false;
            return;
        }
        Next();

        for (int c = 0; c < this.ps.Count; c++)
        {
            // Each pickup object gets a trigger, and its enter events are routed to
            // Callback_OnEnterEvt.
            var col = ps[c].gameObject.AddComponent<SphereCollider>();
            col.isTrigger = true;

            var callback = ps[c].gameObject.AddComponent<TriggerCallbacks>();

            callbacks.Add(callback);

            callback.OnEnterEvt += Callback_OnEnterEvt;
        }
    }

    private void OnDestroy()
    {
        foreach (var item in callbacks)
        {
            item.OnEnterEvt -= Callback_OnEnterEvt;
        }
    }

    private void Callback_OnEnterEvt(TriggerCallbacks mono, Collider other)
    {

        // Only colliders whose transform is a key in CarsDictionary count as a pickup. Anything
        // else passes through.
        if (perception.CarsDictionary.ContainsKey(other.transform))
        {
            AutomaticDriver driver = perception.CarsDictionary[other.transform];
            // If the capot is not linked, the pickup fails: an error effect plays and no gadget is
            // given.
            if (driver.damageMgr.capot.IsLinked() == false)
            {
                gettitError[currentGetItError].gameObject.SetActive(true);

                gettitError[currentGetItError].transform.position = mono.transform.position;
                gettitError[currentGetItError].Play();

                if (currentGetItError == 0)
                {

                    currentGetItError = 1;
                }
                else
                {

                    currentGetItError = 0;
                }
                driver.PlayPickedPowerFail();
            }
            else
            {


                if(driver.gadgetMgr != null)
                driver.gadgetMgr.avaibleGadget = Random.Range(0, 5);


                driver.PlayPickedPowerUp();

                gettit[currentGetIt].gameObject.SetActive(true);

                gettit[currentGetIt].transform.position = mono.transform.position;
                gettit[currentGetIt].Play();

                if (currentGetIt == 0)
                {

                    currentGetIt = 1;
                }
                else
                {

                    currentGetIt = 0;
                }
            }
        }
    }

    /// <summary>
    /// Stops any cycle already running so only one loop is active.
    /// </summary>
    public void Next()
	{			

		StopAllCoroutines ();
		StartCoroutine (DoWork ());

	}

	public IEnumerator DoWork()
    {
        // Only single player or the network server runs the cycle. A multiplayer client starts
        // nothing.
        if (GameSetup.MultiplayerMode == false || NetworkServer.active)
        {
            float waitingTime = Random.Range(MinTime, MaxTime);
            yield return new WaitForSeconds(waitingTime);

            AutomaticDriver driver = null;
            // The first human driver is preferred. Otherwise the leading car is used.
            if (perception.firstHuman != null)
            {
                driver = perception.firstHuman;
            }
            else
            {
                if (this.perception.GetFirstCar() != null)
                {

                    driver = perception.GetFirstCar();

                }
            }

            if (GameSetup.MultiplayerMode)
            {

                // Waits until the local network player exists before sending the command.
                while (NetworkPlayer.LocalPlayer == null)
                {
                    yield return null;
                }

                if (driver != null)
                {
                    NetworkPlayer.LocalPlayer.CmdStartRandomPowerUp(driver.GetComponent<NetworkIdentity>().netId);

                }
                else
                {
                    // Without a driver, the loop tries again after one second.
                    Invoke("Next", 1);
                }
            }
            else
            {
                if (
                    driver != null &&
                    driver.activated == true
                    )
                {
                    yield return StartCoroutine(SetOnDriver(driver));
                }
                else
                {
                    Invoke("Next", 1);
                }
            }
           
        }
    }

    public IEnumerator SetOnDriver(AutomaticDriver driver)
    {


       

        SceneTrack track = driver.follower.currentSceneTrack;


        // When there are not two track pieces ahead, nothing is placed, but the 8-second wait,
        // hiding and rearming below still run.
        if (track != null && track.GetNextTrack() != null && track.GetNextTrack().GetNextTrack() != null)
        {
            track = track.GetNextTrack().GetNextTrack();

            // One reload point per pickup: a piece with fewer than two is skipped.
            if (track.OnProblemReloadTO.Count < 2 ||
                track.OnProblemReloadTO[0] == null ||
                track.OnProblemReloadTO[1] == null ||
                ps[0] == null ||
                ps[1] == null)
            {
                this.Invoke("Next", 1);
                yield break;
            }
            // The pickups are lifted one unit above the reload points.
            ps[0].transform.position = (track.OnProblemReloadTO[0].transform.position + Vector3.up);
            ps[1].transform.position= (track.OnProblemReloadTO[1].transform.position + Vector3.up);

            for (int p = 0; p < ps.Count; p++) 
			{
					ps[p].gameObject.SetActive(true);
			}
			

			for (int p = 0; p < fullParticles.Count; p++) 
			{
				fullParticles[p].Play();
				var main =fullParticles[p].main;
				// Looping keeps the effects emitting during the 8-second display.
				main.loop=true;
			}
		}

       
		yield return new WaitForSeconds (8);

		for (int p = 0; p < fullParticles.Count; p++) 
		{
			var main =fullParticles[p].main;
			// Turning looping off lets each effect finish its current cycle. The loop below then
			// waits until none is alive before hiding the pickups.
			main.loop=false;
		}
		bool anyAlive = true;
		
		while (anyAlive) 
		{
			anyAlive = false;
            for (int p = 0; p < fullParticles.Count; p++)
            {
                if (fullParticles[p].IsAlive())
                {
                    anyAlive = true;
                    break;
                }
            }

            yield return new WaitForEndOfFrame ();
		}
			
		for (int p = 0; p < ps.Count; p++) 
		{
				ps[p].gameObject.SetActive(false);
		}

            

        // Each cycle ends by arming the next one a second later.
        Invoke ("Next", 1);
	}

}
