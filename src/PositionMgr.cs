/*
 * Tracks race standings and lap times for the TrackFollower cars and drives the standings UI. Init
 * must run first: it collects the cars, gives each a LapData seeded with the circuit's best lap,
 * and hooks each car's new-lap event. Every LateUpdate then sorts the cars still racing by
 * TotalAdvance and rebuilds OrdereredList with arrived cars ahead of them. It also refreshes the
 * position slots, ticks lap timers while RaceStarted is true, and checks whether the race is over.
 * Finished cars move from followers to arrivedCars, and End raises OnRaceFinish and disables the
 * component, which stops the per-frame updates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PositionMgr : MonoBehaviour
{

    /// <summary>
    /// Signature of OnRaceFinish, which End raises with this manager.
    /// </summary>
    public delegate void Callback(PositionMgr position);

    /// <summary>
    /// Signature of OnFinishCar and OnNewRecord, which also pass the car concerned.
    /// </summary>
    public delegate void FollowerCallback(PositionMgr position, TrackFollower follower);

    public GameObject Flag;

    public Animator Star;

    /// <summary>
    /// UpdateImages pairs entry i of Stars, Numbers and ExtraNumbers with the car at
    /// OrdereredList[i]. It uses Images, Marcos, Backs and TargetTransforms only for the first four
    /// positions.
    /// </summary>
    public List<StarsTransforms> Stars = new List<StarsTransforms>();

    public List<UnityEngine.UI.Text> Numbers = new List<UnityEngine.UI.Text>();

    public List<UnityEngine.UI.Text> ExtraNumbers = new List<UnityEngine.UI.Text>();

    public List<UnityEngine.UI.Image> Images = new List<UnityEngine.UI.Image>();

    public List<UnityEngine.UI.Image> Marcos = new List<UnityEngine.UI.Image>();

    public List<UnityEngine.UI.Image> Backs = new List<UnityEngine.UI.Image>();

    public List<Transform> TargetTransforms = new List<Transform>();

    public Perception perception;

    /// <summary>
    /// Per-car timing, filled by Init. Unlike followers, it keeps arrived cars, so their timers
    /// keep ticking while RaceStarted is true.
    /// </summary>
    public Dictionary<TrackFollower, LapData> Lapdata = new Dictionary<TrackFollower, LapData>();

    /// <summary>
    /// The local player's driver; UpdateTimers and AllEnded skip their work while it is null.
    /// </summary>
    public AutomaticDriver driver;

    private Text text;

    /// <summary>
    /// Cars still racing. AllEnded removes each one once it has finished.
    /// </summary>
    public List<TrackFollower> followers = new List<TrackFollower>();

    /// <summary>
    /// Full standings, rebuilt each frame: arrived cars first, then racing cars by advance.
    /// </summary>
    public List<TrackFollower> OrdereredList = new List<TrackFollower>();

    /// <summary>
    /// Finished cars, in the order AllEnded noticed them finishing.
    /// </summary>
    public List<TrackFollower> arrivedCars = new List<TrackFollower>();

    /// <summary>
    /// One slot per shown position. A slot stays non-null while its swap animation runs.
    /// </summary>
    private List<ManagedCoroutine> ManagedCoroutines = new List<ManagedCoroutine>(4) { null, null, null, null };

    /// <summary>
    /// Sprite last shown in each of the four slots; together with targetDrivers, a mismatch starts
    /// a new swap animation.
    /// </summary>
    private List<Sprite> targetSprites = new List<Sprite>(4) { null, null, null, null };

    private List<AutomaticDriver> targetDrivers = new List<AutomaticDriver>(4) { null, null, null, null };

    /// <summary>
    /// Mode thresholds read by Start from the circuit's extra parameters; they stay zero in normal
    /// mode.
    /// </summary>
    private float Param1;

    private float Param2;

    private float Param3;

    private string Param1Str;

    private string Param2Str;

    private string Param3Str;

    public bool _RaceStarted;

    public UnityEngine.UI.Text CurrentLap;

    public UnityEngine.UI.Text BestLap;

    public UnityEngine.UI.Text NumLaps;

    /// <summary>
    /// Seeded from the circuit's record in Init, or left at float.MaxValue when no circuit is
    /// selected.
    /// </summary>
    private float circuitBestLap = float.MaxValue;

    /// <summary>
    /// Set at the first completed lap in time trial; from then on UpdateImages returns early.
    /// </summary>
    private bool ended;

    public event Callback OnRaceFinish;

    public event FollowerCallback OnFinishCar;

    public event FollowerCallback OnNewRecord;

    /// <summary>
    /// One-based rank of the local car in OrdereredList; IndexOf gives -1 when the car is absent,
    /// so the result is then 0.
    /// </summary>
    public int GetMyPosition()
    {
        return OrdereredList.IndexOf(driver.follower)+1;
    }

    public void UpdateImages()
    {
        // A call with no Perception only looks it up and draws nothing that frame.
        if(perception==null)
        {
            perception = FindObjectOfType<Perception>();
            return;
        }
        GameInfo.GAMEMODE gameMode = GameSetup.Singleton.data.GameInfo.GameMode;
        // In multiplayer the normal-mode display is used, whatever mode is configured.
        if (GameSetup.MultiplayerMode)
        {
            gameMode = GameInfo.GAMEMODE.MODE_NORMAL;
        }
        for (int i=0;i<OrdereredList.Count;i++)
        {
            // Cars without a driver in the Perception map get no slot update, and their slot keeps
            // its old contents.
            if (OrdereredList[i] == null || !perception.CarsDictionary.ContainsKey(OrdereredList[i].transform))
            {
                continue;
            }
            AutomaticDriver Driver = perception.CarsDictionary[OrdereredList[i].transform];            
            Numbers[i].gameObject.SetActive(gameMode == GameInfo.GAMEMODE.MODE_NORMAL);
            ExtraNumbers[i].gameObject.SetActive(gameMode != GameInfo.GAMEMODE.MODE_NORMAL);
            switch (gameMode)
            {
                case GameInfo.GAMEMODE.MODE_KILL_TO_SNOWMAN:
                   
                    ExtraNumbers[i].text = Driver == null ? string.Empty : Driver.ImpactedSnowMans.Count + "/" + Param1Str;
                    // Stars light as the hit count reaches each threshold. For example, with
                    // Param1=10, Param2=6 and Param3=3, a count of 7 shows star1 and star2 only.
                    Stars[i].star1.gameObject.SetActive(Driver.ImpactedSnowMans.Count >= Param3);
                    Stars[i].star2.gameObject.SetActive(Driver.ImpactedSnowMans.Count >= Param2);
                    Stars[i].star3.gameObject.SetActive(Driver.ImpactedSnowMans.Count >= Param1);
                    break;
                case GameInfo.GAMEMODE.MODE_TIME_TRIAL:

                    if (ended)
                    {
                        // This return leaves the whole method, so no later slot is refreshed
                        // either.
                        return;
                    }
                    ExtraNumbers[i].text = Driver==null ? string.Empty :   CircuitsData.GetFormatedTime(Param1);                                                                 
                    if (Driver != null)
                    {
                        float currentLapTime = GetCurrentLapTime(Driver.follower);
                        // Stars go out as lap time grows. With Param1=60, Param2=75 and Param3=90,
                        // a time of 70 s keeps star1 and star2 and hides star3.
                        Stars[i].star1.gameObject.SetActive(currentLapTime < Param3);
                        Stars[i].star2.gameObject.SetActive(currentLapTime < Param2);
                        Stars[i].star3.gameObject.SetActive(currentLapTime < Param1);
                    }
                    break;
                default:
                    Stars[i].star1.gameObject.SetActive(false);
                    Stars[i].star2.gameObject.SetActive(false);
                    Stars[i].star3.gameObject.SetActive(false);
                    break;
            }
            // Only the first four positions (the capacity of targetSprites) get portraits.
            if (i<targetSprites.Count)
            {
                if(targetSprites[i]!=Driver.MySprite || targetDrivers[i]!=Driver)
                {
                    Images[i].color = Color.white;
                    Images[i].enabled = true;
                    targetDrivers[i] = Driver;
                    Backs[i].gameObject.SetActive(true);
                    Backs[i].transform.SetParent(TargetTransforms[i]);
                    Backs[i].color = Driver.marker.currentMaterial.color ;
                    // Local human players get a frame in their marker colour at half brightness
                    // with alpha forced to 1; all other cars get a white frame.
                    if(Driver.IsHuman&&(Driver.Class==Player.PLAYER_CLASS.HUMAN||Driver.Class==Player.PLAYER_CLASS.LOCAL))
                    {
                        Color inverse = Driver.marker.currentMaterial.color*0.5f;
                        inverse.a = 1;
                        Marcos[i].color = inverse;
                    }
                    else
                    {
                        Marcos[i].color = Color.white;
                    }
                    // Stops the running animation of this slot first, so that two coroutines never
                    // scale the same Back.
                    if(ManagedCoroutines[i]!=null)
                    {
                        ManagedCoroutines[i].Stop();
                    }
                    targetSprites[i] = Driver.MySprite;                                      
                    ManagedCoroutines[i] = new ManagedCoroutine(Change(Backs[i],Images[i],Driver.MySprite ,i));                    
                    StartCoroutine(ManagedCoroutines[i].Start());

                }
            }
        }
    }

    /// <summary>
    /// Shrinks back from its current scale to 0, swaps the portrait sprite while it is hidden, then
    /// grows it back to 1. It then clears its slot in ManagedCoroutines.
    /// </summary>
    private IEnumerator Change(Image back, Image image, Sprite targetSprite, int index)
    {
        float from = back.transform.localScale.x;
        float progress = 0;
        // Progress rises by 5 per second and is clamped so that it hits exactly 1. At 0.05 s per
        // frame, each half takes four frames, about 0.2 s.
        while (progress != 1)
        {
            progress += 5f * Time.deltaTime;
            progress = Mathf.Clamp01(progress);
            back.transform.localScale = Vector3.one * Mathf.Lerp(from, 0, progress);
            yield return null;
        }
        image.overrideSprite = targetSprite;
        from = back.transform.localScale.x;
        progress = 0;
        while (progress != 1)
        {
            progress += 5f * Time.deltaTime;
            progress = Mathf.Clamp01(progress);
            back.transform.localScale = Vector3.one * Mathf.Lerp(from, 1, progress);
            yield return null;
        }
        // Frees the slot so that a later change starts a fresh animation.
        ManagedCoroutines[index].Stop();
        ManagedCoroutines[index] = null;
    }




    /// <summary>
    /// Gates the lap timers. Within this class it is only ever set to false, when the local car
    /// finishes or in End.
    /// </summary>
    public bool RaceStarted
    {
        get
        {
            return this._RaceStarted;
        }
        set
        {
            this._RaceStarted = value;
        }
    }

    /// <summary>
    /// Outside normal mode, loads the circuit's three thresholds, both as numbers for comparisons
    /// and as text for display.
    /// </summary>
    private void Start()
    {
        if (GameSetup.Singleton.data.GameInfo.GameMode != GameInfo.GAMEMODE.MODE_NORMAL)
        {
            // int.Parse throws if the stored parameter is not an integer.
            Param1 = int.Parse(GameDatabase.Singleton.CircuitsDictionary[GameSetup.Singleton.data.GameInfo.SelectedCircuit].GameModeExtraParam1);
            Param2 = int.Parse(GameDatabase.Singleton.CircuitsDictionary[GameSetup.Singleton.data.GameInfo.SelectedCircuit].GameModeExtraParam2);
            Param3 = int.Parse(GameDatabase.Singleton.CircuitsDictionary[GameSetup.Singleton.data.GameInfo.SelectedCircuit].GameModeExtraParam3);
            Param1Str = GameDatabase.Singleton.CircuitsDictionary[GameSetup.Singleton.data.GameInfo.SelectedCircuit].GameModeExtraParam1;
            Param2Str = GameDatabase.Singleton.CircuitsDictionary[GameSetup.Singleton.data.GameInfo.SelectedCircuit].GameModeExtraParam2;
            Param3Str = GameDatabase.Singleton.CircuitsDictionary[GameSetup.Singleton.data.GameInfo.SelectedCircuit].GameModeExtraParam3;
        }
        perception = FindObjectOfType<Perception>();
        this.text = base.GetComponent<Text>();
        // Initial lap counter "1/N", where N is the configured lap count, using rich-text colour
        // tags.
        this.NumLaps.text = "<color=#ffdd00ff>1</color><color=#ffa500ff>/</color><color=#ffdd00ff>" + GameSetup.Singleton.data.GameInfo.numLaps.ToString() + "</color>";
    }

    /// <summary>
    /// Must run before timing starts. Calling it twice would add duplicate followers, and
    /// Dictionary.Add would throw on cars already in Lapdata.
    /// </summary>
    public void Init()
    {
        followers.AddRange(FindObjectsOfType<TrackFollower>());
        // The initial sort puts cars with the greatest TotalAdvance first.
        followers.Sort(PositionMgr.Comparer);

        if (!string.IsNullOrEmpty(GameSetup.Singleton.data.GameInfo.SelectedCircuit))
        {
            CircuitsData circuitsData = GameDatabase.Singleton.CircuitsDictionary[GameSetup.Singleton.data.GameInfo.SelectedCircuit];
            circuitBestLap = circuitsData.GetBestLap();            
        }

        foreach (TrackFollower follower in followers)
        {
            LapData data = new LapData();
            // Because every car starts with the circuit record as its best, OnNewRecord fires only
            // for a lap faster than that record.
            data.bestLapTime = circuitBestLap;
            this.Lapdata.Add(follower, data);
            follower.OnNewLap += Follower_OnNewLap;
        }
    }

    public void OnDisable()
    {
    }

    /// <summary>
    /// Runs when a car completes a lap. It compares the finished lap with the car's best, then
    /// restarts the car's lap timer.
    /// </summary>
    private void Follower_OnNewLap(TrackFollower follower)
    {
        if (Lapdata.ContainsKey(follower))
        {
            GameInfo.GAMEMODE gameType = GameSetup.Singleton.data.GameInfo.GameMode;
            switch (gameType)
            {
                case GameInfo.GAMEMODE.MODE_TIME_TRIAL:
                    // In time trial, the first completed lap freezes the standings display.
                    ended = true;                    
                    break;
            }
            LapData lapData = Lapdata[follower];
            // Example: with a best of 62.0 s, a 58.3 s lap becomes the new best and raises
            // OnNewRecord; a 63 s lap only resets the timer.
            if (lapData.currentLapTime < lapData.bestLapTime)
            {
                lapData.bestLapTime = lapData.currentLapTime;
                if (OnNewRecord != null)
                {
                    OnNewRecord(this, follower);
                }

            }
            // lapData refers to the stored entry, because UpdateTimers modifies it through the
            // indexer, so this reset reaches Lapdata.
            lapData.currentLapTime = 0;
        }
    }

    /// <summary>
    /// Seconds into the car's current lap, or -1 for a car Init did not register.
    /// </summary>
    public float GetCurrentLapTime(TrackFollower follower)
    {
        if (this.Lapdata.ContainsKey(follower))
        {
            LapData lapData = this.Lapdata[follower];
            return lapData.currentLapTime;
        }
        return -1f;
    }

    /// <summary>
    /// float.MaxValue means the car has not beaten the circuit record; -1 means the car is unknown.
    /// </summary>
    public float GetBestLapTime(TrackFollower follower)
    {
        if (this.Lapdata.ContainsKey(follower))
        {
            LapData lapData = this.Lapdata[follower];
            return lapData.bestLapTime == circuitBestLap ? float.MaxValue : lapData.bestLapTime ;
        }
        return -1f;
    }

    /// <summary>
    /// Refreshes the lap counter, best lap and current lap texts, but only for cars of class HUMAN
    /// or LOCAL.
    /// </summary>
    private void UpdateHumanUIFollower(TrackFollower follower)
    {
        if (perception.CarsDictionary.ContainsKey(follower.transform))
        {
            AutomaticDriver automaticDriver = perception.CarsDictionary[follower.transform];
            if (automaticDriver.Class == Player.PLAYER_CLASS.HUMAN || automaticDriver.Class == Player.PLAYER_CLASS.LOCAL)
            {
                LapData lapData = Lapdata[follower];
                if (follower.isLooped() && GameSetup.Singleton.data.GameInfo.GameMode
                    == GameInfo.GAMEMODE.MODE_NORMAL)
                {
                    // The count is capped at the configured total. With 3 laps, Lap 2 and Lap 3
                    // both show "3/3".
                    this.NumLaps.text = "<color=#ffdd00ff>" + Mathf.Min((follower.Lap + 1), GameSetup.Singleton.data.GameInfo.numLaps).ToString() + "</color><color=#ffa500ff>/</color><color=#ffdd00ff>" + GameSetup.Singleton.data.GameInfo.numLaps.ToString() + "</color>";
                }
                else
                {
                    this.NumLaps.text = string.Empty;
                }
                TimeSpan timesp = new TimeSpan();
                string mytime = string.Empty;
                // The best lap stays float.MaxValue only when no circuit record exists and no lap
                // has been completed; in that case the text shows zero time.
                if (lapData.bestLapTime != float.MaxValue)
                {                    
                    timesp = TimeSpan.FromSeconds(lapData.bestLapTime);
                    // Whole hours, minutes and seconds: 75.4 s displays as "00:01:15".
                    mytime = string.Format("{0:D2}:{1:D2}:{2:D2}", timesp.Hours, timesp.Minutes, timesp.Seconds);
                    this.BestLap.text = mytime;
                }
                else
                {
                    timesp = TimeSpan.FromSeconds(0);
                    mytime = string.Format("{0:D2}:{1:D2}:{2:D2}", timesp.Hours, timesp.Minutes, timesp.Seconds);
                    this.BestLap.text = mytime;
                }
                timesp = TimeSpan.FromSeconds(lapData.currentLapTime);
                mytime = string.Format("{0:D2}:{1:D2}:{2:D2}", timesp.Hours, timesp.Minutes, timesp.Seconds);
                CurrentLap.text = mytime;
            }
        }
    }

    /// <summary>
    /// Detaches the lap handler from each non-null car still in followers.
    /// </summary>
    private void OnDestroy()
    {
        foreach (TrackFollower follower in this.followers)
        {
            if (follower != null)
            {
                follower.OnNewLap -= Follower_OnNewLap;
            }
        }
    }

    /// <summary>
    /// Sorts in descending order of advance. For a car at 1200 against one at 900, the result is
    /// -1, so the car at 1200 comes first.
    /// </summary>
    public static int Comparer(TrackFollower a, TrackFollower b)
    {
        if (a.TotalAdvance > b.TotalAdvance)
        {
            return -1;
        }
        if (a.TotalAdvance < b.TotalAdvance)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Moves newly finished cars from followers to arrivedCars, raising OnFinishCar once per car.
    /// Returns true when no car in followers is still racing.
    /// </summary>
    private bool AllEnded()
    {
        bool allEnded = true;
        bool newEnd = false;
        if (driver == null)
        {
            // With no local driver, or no activated human among the race's cars, the race is never
            // considered over.
            return false;
        }
        bool humanInRace = false;
        // Every car of the race (Lapdata's keys), the arrived ones too: followers loses them.
        foreach (TrackFollower follower in Lapdata.Keys)
        {
            if (follower != null && follower.transform != null)
            {
                // The indexer requires every car in the race to be registered in CarsDictionary.
                AutomaticDriver otherDriver = perception.CarsDictionary[follower.transform];
                if (otherDriver != null && otherDriver.IsHuman && otherDriver.activated)
                {
                    humanInRace = true;
                    break;
                }
            }
        }
        if (!humanInRace)
        {
            return false;
        }
        for (int i = 0; i < followers.Count; i++)
        {
            if (followers[i] != null && followers[i].end)
            {
                // The IndexOf check keeps a car from being reported twice while it is still in
                // followers.
                if (arrivedCars.IndexOf(followers[i]) < 0)
                {
                    arrivedCars.Add(followers[i]);
                    if (followers[i] == driver.follower)
                    {
                        // Once the local car has finished, all lap timers stop.
                        RaceStarted = false;
                    }
                    if (OnFinishCar != null)
                    {
                        OnFinishCar(this, followers[i]);
                    }
                    newEnd = true;
                }
            }
            else
            {
                allEnded = false;
            }
        }
        // Arrived cars are removed only after the loop, so the list is not changed while it is
        // being iterated.
        if (newEnd)
        {
            for (int i = 0; i < arrivedCars.Count; i++)
            {
                if (followers.Contains(arrivedCars[i]))
                {
                    followers.Remove(arrivedCars[i]);
                }
            }
        }
        if (allEnded && RaceStarted)
        {
            // When every remaining car has ended while the race is running, they all go to
            // arrivedCars and followers becomes empty.
            arrivedCars.AddRange(followers);
            followers.Clear();
        }

        // An empty followers list leaves allEnded true, so the frame after the last car is removed
        // ends the race.
        return allEnded;

    }

    /// <summary>
    /// Ends the race at once. Cars still racing are appended to arrivedCars in their current order,
    /// behind the cars that have already finished.
    /// </summary>
    public void ForceEnd()
    {
        arrivedCars.AddRange(followers);
        End();
    }

    private void LateUpdate()
    {
        // Standings are refreshed before the timers and the end check in each frame.
        UpdatePositionText();
        UpdateTimers();
        UpdateEnd();
    }

    private void UpdateFullList()
    {
        OrdereredList.Clear();
        OrdereredList.AddRange(arrivedCars.ToArray());
        OrdereredList.AddRange(this.followers);
    }

    private void UpdatePositionText()
    {
        // With no cars left racing, the standings and portraits keep their last state.
        if (followers.Count != 0)
        {
            followers.Sort(PositionMgr.Comparer);
            UpdateFullList();
            UpdateImages();         


        }
    }

    private void UpdateEnd()
    {
        if (AllEnded())
        {
            End();
        }
    }

    /// <summary>
    /// Raises OnRaceFinish, then disables this component so that LateUpdate stops.
    /// </summary>
    private void End()
    {
        if (OnRaceFinish != null)
        {
            OnRaceFinish(this);
        }
        this.enabled = false;
        RaceStarted = false;

    }

    /// <summary>
    /// Refreshes the local player's HUD every frame, but adds frame time to each car's lap only
    /// while RaceStarted is true.
    /// </summary>
    public void UpdateTimers()
    {
        if (driver != null)
        {
            this.UpdateHumanUIFollower(driver.follower);
            if (this.RaceStarted)
            {
                foreach (TrackFollower current in Lapdata.Keys)
                {
                    this.Lapdata[current].currentLapTime += Time.deltaTime;
                }
            }
        }
    }
}
