/*
 * Tracks the race's drivers and answers ordering questions by follower.TotalAdvance. Init must run
 * before the queries. It clears all state, maps every MovementDetector by its transform, and
 * splits AutomaticDrivers into human and non-human lists. It also maps each driver's transform and
 * each of its collider transforms to that driver. Update re-sorts AllDrivers every frame with the
 * leader first and recomputes firstHuman and lastHuman. Start caches layer indices and finds the
 * PositionMgr that GetFirstCar reads.
 */
using System.Collections.Generic;
using UnityEngine;

public class Perception : MonoBehaviour
{
	
	public List<AutomaticDriver> AllDrivers = new List<AutomaticDriver>();
	public List<AutomaticDriver> IADrivers = new List<AutomaticDriver>();
	public List<AutomaticDriver> HumanDrivers = new List<AutomaticDriver>();
	
	public Dictionary<Transform, MovementDetector> MovementDetectorsDictionary = new Dictionary<Transform, MovementDetector>();
	/// <summary>
	/// Holds both driver roots and child collider transforms, so a collider that was hit resolves
	/// to its car.
	/// </summary>
	public Dictionary<Transform, AutomaticDriver> CarsDictionary = new Dictionary<Transform, AutomaticDriver>();
	
	public PositionMgr positionMgr;
	public AutomaticDriver firstHuman, lastHuman;

	public int Layer_CAR;
	public int Layer_OBSTACLE;
	public int Layer_RAGDOLL;
	public int Layer_ELEMENT;
	public int Layer_DINAMIC;
	public int Layer_WAY;
	public int Layer_WHEEL;

	
	void Start()
	{
		Layer_CAR = LayerMask.NameToLayer("CAR");
		Layer_OBSTACLE = LayerMask.NameToLayer("OBSTACLE");
		Layer_RAGDOLL = LayerMask.NameToLayer("RAGDOLL");
		Layer_ELEMENT = LayerMask.NameToLayer("ELEMENT");
		Layer_DINAMIC = LayerMask.NameToLayer("DINAMIC");
		Layer_WAY = LayerMask.NameToLayer("WAY");
		Layer_WHEEL = LayerMask.NameToLayer("WHEEL");

		positionMgr = FindObjectOfType<PositionMgr>();
	}


	public AutomaticDriver GetFirstCar()
	{
		// The leader comes from positionMgr.followers[0], not from AllDrivers. It is null if that
		// follower is not a mapped car.
		if (positionMgr.followers.Count > 0 && CarsDictionary.ContainsKey(positionMgr.followers[0].transform))
		{
			return CarsDictionary[positionMgr.followers[0].transform];
		}

		return null;
	}
   
	/// <summary>
	/// First looks for the closest car ahead by advance. For example, at 100 with others at 120 and
	/// 150, it returns the one at 120. For the leader it falls back to the nearest other car by
	/// squared world distance.
	/// </summary>
	public AutomaticDriver GetDriverMoreNearFrom(AutomaticDriver driver)
	{
		AutomaticDriver nearDriver = null;
		float nearDistance = float.MaxValue;

		for (int i = 0; i < AllDrivers.Count; i++)
		{
			float delta = AllDrivers[i].follower.TotalAdvance - driver.follower.TotalAdvance;
			// Strictly greater excludes the driver itself, where delta is 0, and any car tied with
			// it.
			if (delta > 0)
			{
				var distance = Mathf.Abs(delta);

				if (distance < nearDistance)
				{
					nearDistance = distance;
					nearDriver = AllDrivers[i];
				} 
			}
		}

		//if we couldnt find a driver ahead, get the driver in our positions
		if (nearDriver == null)
		{
			nearDistance = float.MaxValue;
			for (int i = 0; i < AllDrivers.Count; i++)
			{
				if (AllDrivers[i] != driver)
				{
					var distance = (driver.transform.position - AllDrivers[i].transform.position).sqrMagnitude;
					if (distance < nearDistance)
					{
						nearDistance = distance;
						nearDriver = AllDrivers[i];
					}
				}
			}
		}

        return nearDriver;
	}
	

	/// <summary>
	/// Same search ahead by advance, but with no fallback, so the leader gets null.
	/// </summary>
	public AutomaticDriver GetNextVehicleTo(AutomaticDriver driver)
	{
		AutomaticDriver nearDriver = null;
		float nearDistance = float.MaxValue;

		for (int i = 0; i < AllDrivers.Count; i++)
		{
			float delta = AllDrivers[i].follower.TotalAdvance - driver.follower.TotalAdvance;

			if (delta > 0)
			{
				var distance = Mathf.Abs(delta);

				if (distance < nearDistance)
				{
					nearDistance = distance;
					nearDriver = AllDrivers[i];
				}
			}
		}

		return nearDriver;
	}
	
	/// <summary>
	/// Closest car behind by advance; null for the last car or when all others are tied or ahead.
	/// </summary>
	public AutomaticDriver GetPrevVehicleTo(AutomaticDriver driver)
	{
		AutomaticDriver nearDriver = null;
		float nearDistance = float.MaxValue;

		for (int i = 0; i < AllDrivers.Count; i++)
		{
			float delta = AllDrivers[i].follower.TotalAdvance - driver.follower.TotalAdvance;
			
			if (delta < 0)
			{
				var distance = Mathf.Abs(delta);

				if (distance < nearDistance)
				{
					nearDistance = distance;
					nearDriver = AllDrivers[i];
				} 
			}
		}

		return nearDriver;
	}
	
	void RemoveAll()
	{
		AllDrivers.Clear();
		HumanDrivers.Clear();
		IADrivers.Clear();
		CarsDictionary.Clear();
		MovementDetectorsDictionary.Clear();

		firstHuman = null;
		lastHuman = null;
	}

	public void Init()
	{
		RemoveAll();

		MovementDetector[] detectors = FindObjectsOfType<MovementDetector>();
		foreach (var item in detectors)
		{
			MovementDetectorsDictionary.Add(item.transform, item);
		}

		AllDrivers = new List<AutomaticDriver>(FindObjectsOfType<AutomaticDriver>());
		if (AllDrivers == null) return;

		for (int i = 0; i < AllDrivers.Count; i++)
		{
			var driver = AllDrivers[i];
			if (driver.IsHuman) HumanDrivers.Add(driver);
			else IADrivers.Add(driver);
			

			CarsDictionary.Add(AllDrivers[i].transform, AllDrivers[i]);
			Collider[] cols = driver.GetComponentsInChildren<Collider>();
			foreach (var col in cols)
			{
				// Skips the driver's own transform, which is already added. A transform already
				// mapped keeps its first driver.
				if (!CarsDictionary.ContainsKey(col.transform))
				{
					CarsDictionary.Add(col.transform, driver);
				}


			}
		}
	}

	/// <summary>
	/// Sorts descending by advance, so AllDrivers[0] is the leader after Update.
	/// </summary>
	public static int SortingMethod(AutomaticDriver driver1, AutomaticDriver driver2)
	{
		// Descending order: advances 50 and 80 sort as 80 then 50.
		return driver2.follower.TotalAdvance.CompareTo(driver1.follower.TotalAdvance);
	}

	public bool MyPositionIsBetterThan(AutomaticDriver me, AutomaticDriver toCompare)
	{
		// Ties make both MyPositionIsBetterThan and MyPositionIsWorseThan return false.
		if (me.follower.TotalAdvance > toCompare.follower.TotalAdvance) return true;

		return false;
	}

	public bool MyPositionIsWorseThan(AutomaticDriver me, AutomaticDriver toCompare)
	{
		if (me.follower.TotalAdvance < toCompare.follower.TotalAdvance) return true;

		return false;
	}

	AutomaticDriver GetFirstHuman()
	{
		AutomaticDriver firstHuman = null;
		// Returns null when HumanDrivers is empty.
		float max = float.MinValue;
		for (int i = 0; i < HumanDrivers.Count; i++)
		{
			float TotalAdvance = HumanDrivers[i].follower.TotalAdvance;
			if (TotalAdvance > max)
			{
				firstHuman = HumanDrivers[i];
				max = TotalAdvance;
			}
		}

		return firstHuman;
	}

	AutomaticDriver GetLastHuman()
	{
		AutomaticDriver lastHuman = null;
		float min = float.MaxValue;
		for (int i = 0; i < HumanDrivers.Count; i++)
		{
			float TotalAdvance = HumanDrivers[i].follower.TotalAdvance;
			if (TotalAdvance < min)
			{
				lastHuman = HumanDrivers[i];
				min = TotalAdvance;
			}
		}

		return lastHuman;
	}

    void Update()
	{
		// Re-sorted every frame so that AllDrivers order matches the current standing.
		AllDrivers.Sort(SortingMethod);

		firstHuman = GetFirstHuman();
		lastHuman = GetLastHuman();
	}
	
}
