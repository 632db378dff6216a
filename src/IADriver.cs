/*
 * Makes the driving decisions for an AI car on top of an AutomaticDriver. Trigger sensors report
 * obstacles and nearby cars, the code classifies the current and coming track pieces as curves,
 * and from that it decides braking, turbo, lane changes and gadget use. Start hooks the side
 * sensors and the track-change event, and builds the easy, normal and hard modes from the driver's
 * own stats scaled by IALEVELS multipliers. Update sets the recommended speed, picks a mode from
 * race position and visibility, and runs detectors, the downward push and gadgets, while
 * FixedUpdate refreshes curve flags before braking, lane change and turbo. Sensor callbacks only
 * fill shared fields (DetectedObstacle, LeftDriver, RightDriver, FrontDriver), which these update
 * passes read.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;


public class IADriver : MonoBehaviour
{
	/// <summary>
	/// NONE means no mode has been chosen; Update treats it as a speed-limit multiplier of 1.
	/// </summary>
	public enum IA_MODE { NONE, EASY, NORMAL, HARD };

	public GadgetMgr gadgetMgr;
	/// <summary>
	/// When this is not NONE, KeepTheGroup skips the position-based choice and activates this mode
	/// every frame.
	/// </summary>
	public IA_MODE forceMode = IA_MODE.NONE;
	public IA_MODE currentMode = IA_MODE.NONE;
	/// <summary>
	/// InitializeIAModes fills this once with the three levels. NONE has no entry, so indexing by
	/// currentMode depends on KeepTheGroup having already set a real mode.
	/// </summary>
	Dictionary<IA_MODE, IAMODE> IADict = new Dictionary<IA_MODE, IAMODE>();

	public IALEVELS levels;

	public IAMODE HARD_LEVEL;
	public IAMODE EASY_LEVEL;
	public IAMODE NORMAL_LEVEL;

	/// <summary>
	/// Compared against a squared distance in the XY plane, so 400 means a 20-unit radius.
	/// </summary>
	public float SqrDistanceToActivateGroup = 400;
	/// <summary>
	/// Thresholds on AdvanceInCurrentPiece, which the code treats as a fraction of the piece from 0
	/// to 1.
	/// </summary>
	public float valueForEnteringInACurve = 0.1f;
	public float valueForOuttingInACurve = 0.3f;
	public float MaxSpeedAllowedForTurbo = 90f;

	/// <summary>
	/// Optional label that UpdateTurbo writes the recommended speed into: green while turbo is
	/// allowed, red otherwise.
	/// </summary>
	public UnityEngine.UI.Text recomendedSpeed;

	public AutomaticDriver Automatic;

	/// <summary>
	/// FixedUpdate refreshes these from the piece under the car and its neighbours, and the lane,
	/// curve-entry and turbo checks then read them.
	/// </summary>
	public bool isACurve;
	public bool prevIsACurve;
	public bool nextIsACurve;
	public bool nextnextIsACurve;
	public bool nextnextnextIsACurve;

	public bool OuttingOfCurve;
	public bool EnteringInCurve;
	public bool Braking;
	public bool Sliding;
	public bool InMeta;
	public bool UsingTurbo;

	/// <summary>
	/// The nearest obstacle sensor on the current piece that is reporting a stay. It is cleared
	/// when that sensor reports an exit or when the piece changes.
	/// </summary>
	public SideSensor DetectedObstacle = null;
	/// <summary>
	/// A car caught by this object's trigger. OnDetectedCarOnTheWay sets it, and UpdateDetectedCar
	/// drops it once it leaves a box around the car.
	/// </summary>
	private Transform DetectedCar = null;
	/// <summary>
	/// Recomputed every Update as the look-ahead speed times the mode's limit multiplier;
	/// ManageBrakes and UpdateTurbo compare the car's speed against it.
	/// </summary>
	float RecommendedSpeedInPiece;
	public AutomaticDriver FrontDriver = null;
	/// <summary>
	/// Cars currently inside the left and right side sensors. Each is set on stay and cleared on
	/// exit, but only if the leaving car is the one stored.
	/// </summary>
	public AutomaticDriver LeftDriver = null;
	public AutomaticDriver RightDriver = null;

	/// <summary>
	/// Holds one sensor per side; Dictionary.Add throws if two child sensors share a side.
	/// </summary>
	Dictionary<SideSensor.SIDE, SideSensor> Sensors = new Dictionary<SideSensor.SIDE, SideSensor>();
	public List<SideSensor> obstacles;
	public List<MovementDetector> movements;

	public string vlaue = string.Empty; 

	public string CURRENT_IA_MODE; 

	/// <summary>
	/// True only when the stored obstacle's side equals the lane the car follows. The two enums are
	/// compared by integer value, so their member orders must line up.
	/// </summary>
	bool MustAvoidObstacle()
	{
		if (DetectedObstacle==null)
			return false;
		
		return (int)DetectedObstacle.mySide == (int)Automatic.follower.currentSide;
	}

	#region Event Callbacks

	public void OnFirstObstacleDetection(SideSensor sensor, Collider other)
	{
		if (!this.enabled)
			return;
		
	}
	/// <summary>
	/// Keeps the closest sensor among those reporting a stay. A different sensor replaces the
	/// stored one only if it is nearer to this car (squared distances, no square root), and an
	/// empty slot takes the first sensor that reports.
	/// </summary>
	public void OnObstacleDetection(SideSensor sensor, Collider other)
	{
		if (!this.enabled)
			return;
		
		if(DetectedObstacle!=sensor && DetectedObstacle!=null)
		{
			float sqrDist = (sensor.transform.position - transform.position).sqrMagnitude;
			float OtherSqrDist = (DetectedObstacle.transform.position - transform.position).sqrMagnitude;

			if(sqrDist < OtherSqrDist)
				DetectedObstacle = sensor;
		}
		else if(DetectedObstacle!=sensor)
		{
			if(DetectedObstacle==null)
				DetectedObstacle = sensor;
		}
	}
	/// <summary>
	/// Clears the stored obstacle only when the sensor that fires is the stored one, so an exit
	/// from a farther sensor keeps the current target.
	/// </summary>
	public void OnEndObstacleDetection(SideSensor sensor, Collider other)
	{
		if (!this.enabled)
			return;

		if(DetectedObstacle==sensor)
			DetectedObstacle = null;	
		
	}


	/// <summary>
	/// Subscribes or unsubscribes, as yes selects, the three obstacle callbacks on every sensor in
	/// the current obstacles list.
	/// </summary>
	void RegisterCurrentObstacles(bool yes)
	{
		for(int it=0 ; it<obstacles.Count  ; it++)
		{
			SideSensor sensor = obstacles[it];

			RegisterObstacle(yes,sensor);
		}
		
	}

	void RegisterObstacle(bool yes, SideSensor sensor)
	{
		if(yes)
		{
			sensor.OnEnter += OnFirstObstacleDetection;
			sensor.OnStay  += OnObstacleDetection;
			sensor.OnExit  += OnEndObstacleDetection;
		}
		else
		{
			sensor.OnEnter -= OnFirstObstacleDetection;
			sensor.OnStay  -= OnObstacleDetection;
			sensor.OnExit  -= OnEndObstacleDetection;
		}
	}

	/// <summary>
	/// Runs when the follower moves to a new piece. It drops the stored obstacle and unhooks from
	/// the old piece's sensors before the lists are replaced, then hooks the new piece's sensors,
	/// so only the current piece's sensors can report to this driver.
	/// </summary>
	void OnChangeTrack(TrackFollower follower)
	{
		DetectedObstacle = null;

		if(obstacles!=null)
			RegisterCurrentObstacles(false);
		
		SceneTrack piece = follower.currentSceneTrack;

		obstacles = piece.Obstacles;
		movements = piece.MovementDetectors;

		RegisterCurrentObstacles(true);

	}


	public void OnSomeEnterInSensor(SideSensor sensor, Collider other)
	{
		if (!this.enabled)
			return;
		
	}

	/// <summary>
	/// Skips colliders tagged Obstacle and any collider that is not a registered car. A known car
	/// becomes the left or right neighbour by the sensor's side, and any other side is ignored by
	/// the switch.
	/// </summary>
	public void OnSomeStayInSensor(SideSensor sensor, Collider other)
	{
		if(!this.enabled)
			return;

		if(other.tag=="Obstacle")
			return;
		
		if(Automatic.perception.CarsDictionary.ContainsKey(other.transform))
		{
			AutomaticDriver driver = Automatic.perception.CarsDictionary[other.transform];

			switch(sensor.mySide)
			{
			case SideSensor.SIDE.LEFT: LeftDriver = driver; break;
			case SideSensor.SIDE.RIGHT: RightDriver = driver; break;
			}
		}
		
	}

	public void OnSomeExitInSensor(SideSensor sensor, Collider other)
	{
		if (!this.enabled)
			return;
		
		if(other.tag=="Obstacle")
			return;
		
		if(Automatic.perception.CarsDictionary.ContainsKey(other.transform))
		{
			AutomaticDriver driver = Automatic.perception.CarsDictionary[other.transform];

			switch(sensor.mySide)
			{
			case SideSensor.SIDE.LEFT: 
				if(LeftDriver==driver) LeftDriver = null; 
				break;
				
			case SideSensor.SIDE.RIGHT: 
				if(RightDriver==driver) RightDriver = null; 
				break;
			}
		}
	}

	#endregion

	/// <summary>
	/// Unsubscribes from every registered side sensor and empties the map. Start calls it first, so
	/// calling Start again neither subscribes twice nor adds duplicate keys.
	/// </summary>
	void RemoveSensors()
	{
		foreach (var item in Sensors.Keys)
		{
			Sensors[item].OnEnter -= OnSomeEnterInSensor;
			Sensors[item].OnStay -= OnSomeStayInSensor;
			Sensors[item].OnExit -= OnSomeExitInSensor;
		}

		Sensors.Clear();
	}

	/// <summary>
	/// Undoes every subscription made in Start and OnChangeTrack so destroyed drivers stop
	/// receiving sensor and track events.
	/// </summary>
	private void OnDestroy()
	{
		Automatic.follower.OnChangeTrackEvent -= OnChangeTrack;
		if(obstacles!=null)
			RegisterCurrentObstacles(false);
		RemoveSensors();
	}

	

	/// <summary>
	/// Builds every mode from the same base stats read off this driver, multiplied by the per-level
	/// multipliers from the IALEVELS object in the scene. Dictionary.Add throws on repeated keys,
	/// so this must run only once.
	/// </summary>
	void InitializeIAModes()
	{
		levels = GameObject.FindObjectOfType<IALEVELS>();

		IAPARAMETERS stats = new IAPARAMETERS();
		stats.SetFromDriver(Automatic);

		EASY_LEVEL.InitializeParameters(stats*levels.EASY_LEVEL_MULTIPLIERS);
		NORMAL_LEVEL.InitializeParameters(stats*levels.NORMAL_LEVEL_MULTIPLIERS);
		HARD_LEVEL.InitializeParameters(stats*levels.HARD_LEVEL_MULTIPLIERS);

		IADict.Add(IA_MODE.EASY,EASY_LEVEL);
		IADict.Add(IA_MODE.NORMAL,NORMAL_LEVEL);
		IADict.Add(IA_MODE.HARD,HARD_LEVEL);
	}

	public void Start ()
	{
		// Searches the parent's children, so the manager may sit on a sibling. If none is found it
		// stays null and Update skips gadgets.
		gadgetMgr = transform.parent.GetComponentInChildren<GadgetMgr>();

		InitializeIAModes();

		Automatic.follower.OnChangeTrackEvent += OnChangeTrack;

		RemoveSensors();

		SideSensor[] detectors = GetComponentsInChildren<SideSensor>();
		for (int it = 0; it < detectors.Length; it++)
		{
			Sensors.Add(detectors[it].mySide, detectors[it]);

			detectors[it].OnEnter += OnSomeEnterInSensor;
			detectors[it].OnStay += OnSomeStayInSensor;
			detectors[it].OnExit += OnSomeExitInSensor;
		}
		
	}

	#region Update

	/// <summary>
	/// Routes by layer. Obstacle and ragdoll layers may trigger a lane change, the dynamic layer is
	/// ignored, and anything else is checked as a possible car ahead.
	/// </summary>
	void OnTriggerStay (Collider other)
	{
		if (!this.enabled)
			return;

		if(!IsReady()) return;

		int otherLayer = other.gameObject.layer;

		if(otherLayer==Automatic.perception.Layer_OBSTACLE) {OnDetectedObstacleOnTheWay(other); return;}
		if(otherLayer==Automatic.perception.Layer_RAGDOLL)  {OnDetectedRagdollOnTheWay(other); return;}
		if(otherLayer==Automatic.perception.Layer_DINAMIC)  return;

		OnDetectedCarOnTheWay(other);
	}

	/// <summary>
	/// Finds the nearest movement detector ahead of the car, then changes lane if one of three lane
	/// and offset conditions holds and the detector is more than 6 units ahead.
	/// </summary>
	void AvoidDetectors()
	{
		MovementDetector detector = null;
		float dist = float.MaxValue;

		//Buscar el detector mas cercano
		for(int it=0 ; it<movements.Count ; it++ )
		{
			MovementDetector _det = movements[it];

			// This is the local z of the detector; detectors behind the car (negative values) are
			// skipped.
			Vector3 pos = Automatic.transform.InverseTransformPoint(_det.transform.position);
			float distance = pos.z;

			if(distance > 0 && distance < dist)
			{ dist = distance; detector = _det; }

		}


		if(detector!=null)
		{
			TrackFollower.TRACK_SIDE side = Automatic.follower.currentSide;

			bool OnLinkedRail = detector.Side == side;
			float dist2Center = Mathf.Abs(detector.DistanceFromCenter);

			// condition_0 is a detector within 0.1 of centre on the other lane whose movement side
			// is our lane. condition_1 is one within 0.3 of centre on our lane moving on our lane.
			// condition_2 is one more than 0.5 from centre on our lane.
			bool condition_0 = dist2Center<0.1f && !OnLinkedRail && detector.MovementSide == side;
			bool condition_1 = dist2Center<0.3f && OnLinkedRail && detector.MovementSide == side;
			bool condition_2 = dist2Center>0.5f && OnLinkedRail;
			bool Condition = condition_0 || condition_1 || condition_2;

			if(Condition && dist>6 )
				Automatic.follower.ChangeTrack();
		}
		




	}



	void OnDetectedRagdollOnTheWay(Collider other)
	{
		if(isObjectInSameRail(other.transform))
		{


			Debug.Log("OnDetectedRagdollOnTheWay");
			Automatic.follower.ChangeTrack();
		}
	}

	/// <summary>
	/// Changes lane when a known movement detector sits on our lane and its movement side is also
	/// our lane.
	/// </summary>
	void OnDetectedDinamicObstacleOnTheWay(Collider other)
	{
		
		Perception _perception = Automatic.perception;
		if(_perception.MovementDetectorsDictionary.ContainsKey(other.transform))
		{
			
			MovementDetector detector = _perception.MovementDetectorsDictionary[other.transform];
			TrackFollower.TRACK_SIDE side = Automatic.follower.currentSide;
			
			if(detector.Side==side && detector.MovementSide==side)
				Automatic.follower.ChangeTrack();
	
		}

	}


	void OnDetectedObstacleOnTheWay(Collider other)
	{
		if(isObjectInSameRail(other.transform))
		{
			Automatic.follower.ChangeTrack();
		}
	}

	/// <summary>
	/// Only a registered car on the CAR layer that is not already tracked becomes DetectedCar and
	/// FrontDriver. A new car replaces the previous one.
	/// </summary>
	void OnDetectedCarOnTheWay(Collider other)
	{
		
		//primero si no estbamos detectando este auto, lo vamos 
		//a detectar como front
		//asegurarse que sea un auto (capa car) 
		if(DetectedCar != other.transform && other.gameObject.layer == LayerMask.NameToLayer("CAR"))
		{
			if(Automatic.perception.CarsDictionary.ContainsKey(other.transform))
			{
				DetectedCar = other.transform;
				FrontDriver = Automatic.perception.CarsDictionary[DetectedCar];
			}
		}
		
	}
	#endregion

	void OnTriggerExit (Collider other)
	{
		if (!this.enabled)
			return;

	}

	#region Decisiones

	/// <summary>
	/// True when the piece after track is a curve; the turn direction from isCurve is discarded. A
	/// null track, or no next piece, gives false.
	/// </summary>
	bool NextIsACurve(SceneTrack track)
	{
		if(track==null)return false;

		SceneTrack next = track.GetNextTrack();


		if(next==null) return false;

		bool izq_der = false;
		return  next.isCurve(out izq_der);
	}

	/// <summary>
	/// Looks two pieces ahead by running NextIsACurve from the next piece.
	/// </summary>
	bool NextNextIsACurve(SceneTrack track)
	{
		if(track==null)return false;

		SceneTrack next = track.GetNextTrack();
		if(next==null) return false;

		return NextIsACurve(next);
	}

	bool PrevIsACurve(SceneTrack track)
	{
		SceneTrack prev = track.GetPrevTrack();
		if(prev==null) return false;

		bool izq_der = false;
		return prev.isCurve(out izq_der);
	}

	/// <summary>
	/// Leaving a curve means standing on a curve with a straight next and being past
	/// valueForOuttingInACurve of the piece (0.3 by default).
	/// </summary>
	bool IsOuttingOfCurve()
	{
		if( isACurve && !nextIsACurve && Automatic.follower.AdvanceInCurrentPiece > valueForOuttingInACurve ) {return true;}
		return false;
	}

	/// <summary>
	/// Entering means being on a straight with a curve next, past valueForEnteringInACurve (0.1 by
	/// default).
	/// </summary>
	bool EnteringInACurve()
	{
		return ( !isACurve && nextIsACurve && Automatic.follower.AdvanceInCurrentPiece > valueForEnteringInACurve );
	}

	#endregion

	bool IsReady()
	{
		return Automatic!=null && Automatic.follower!=null && Automatic.follower.currentSceneTrack!=null && Automatic.activated;
	}

	bool IsInMeta()
	{
		return Automatic.follower.currentSceneTrack.Type==SceneCreator.PIECES.META;
	}

	/// <summary>
	/// Compares the ground-plane heading with the ground-plane velocity; an angle above 10 degrees
	/// counts as sliding.
	/// </summary>
	bool IsSliding()
	{
		
		Vector3 A = transform.forward;	A.y=0;	A.Normalize();
		Vector3 B = Automatic.body.velocity;	B.y=0;	B.Normalize();

		float mAngle = Vector3.Angle(A, B);

		return mAngle>10;
	}


	/// <summary>
	/// Faster than 60 with a curve two pieces ahead, or faster than 40 with a curve next, counts as
	/// too fast.
	/// </summary>
	bool DangerousVelocityInNextCurve()
	{
		if(Automatic.speed>60 && nextnextIsACurve) return true;
		if(Automatic.speed>40 && nextIsACurve) return true;

		return false;
	}

	/// <summary>
	/// Brakes first by the follower's error factor when it exceeds 0.2 above speed 40. Otherwise it
	/// brakes by the gap to the recommended speed as a fraction of maxspeed: recommended 60, speed
	/// 80 and maxspeed 100 give a brake of 0.2. Below speed 10 it never brakes. The return value
	/// says whether braking was applied.
	/// </summary>
	bool ManageBrakes()
	{
		float errorFactor = Automatic.follower.ErrorFactor;
		if(errorFactor > 0.2f && Automatic.speed > 40)
		
		{
			Automatic.brakeInput = errorFactor;
			return true;
		}

		errorFactor = Mathf.Abs((RecommendedSpeedInPiece - Automatic.speed) / Automatic.maxspeed);

		if(Automatic.speed<10) return false;

		if(Automatic.speed>RecommendedSpeedInPiece)
		{
			Automatic.brakeInput = errorFactor;
			return true;
		}

		return false;
	}


	/// <summary>
	/// Samples the recommended speed at the car's position and at a look-ahead that grows with
	/// speed (speed / 120 * 0.5 of a piece, so 0.25 at speed 60). It returns the lower of the two,
	/// truncated to an integer.
	/// </summary>
	public float GetRecommendedSpeedPrediction()
	{
		if(Automatic.follower.currentSceneTrack==null) return 0;

		float anticipDistance = Automatic.speed / 120f * 0.5f;
		float myDist = Automatic.follower.AdvanceInCurrentPiece;
		float distanceAhead = myDist + anticipDistance;

		float recommended_0 = 0;
		float recommended_1 = 0;

		SceneTrack current = Automatic.follower.currentSceneTrack;
		// A look-ahead past 1 lies beyond the current piece, and only then is the next piece
		// fetched. The offset is then wrapped by subtracting 1, so 1.15 is queried as 0.15 on the
		// next piece.
		SceneTrack next = (current != null && distanceAhead > 1) ? Automatic.follower.currentSceneTrack.GetNextTrack() : null;

		if(current!=null)
		{
			recommended_0 = current.GetRecommendedSpeed(Automatic.follower.currentSide, Automatic.maxspeedOnTurbo, myDist);
			if(next!=null) recommended_1 = next.GetRecommendedSpeed(Automatic.follower.currentSide, Automatic.maxspeedOnTurbo, distanceAhead-1);
			else		   recommended_1 = current.GetRecommendedSpeed(Automatic.follower.currentSide, Automatic.maxspeedOnTurbo, distanceAhead);
		}
		else
		{
			return 0;
		}
		
		float result = Mathf.Min(recommended_0, recommended_1);

		return (int)result;
	}

	void UpdateTurbo()
	{
		// Turbo is allowed only while the car is below the recommended speed; the label colour
		// mirrors this.
		bool canUseTurbo = Automatic.speed < RecommendedSpeedInPiece;

		if(recomendedSpeed!=null)
		{
			if(canUseTurbo) recomendedSpeed.color = Color.green;
			else 			recomendedSpeed.color = Color.red;

			recomendedSpeed.text = RecommendedSpeedInPiece.ToString();
		}

		// Any of entering a curve, sliding, braking or excess speed before a curve cancels turbo
		// for this step.
		if( canUseTurbo &&
			!EnteringInCurve && 
			!Sliding && 
			!Braking && 
			!DangerousVelocityInNextCurve()
			)
		{
			Automatic.PressTurbo();
			UsingTurbo = true;
		}
		else
		{
			Automatic.CancelTurbo();
			UsingTurbo = false;
		}
	}

	//Checkear si deberia cambiar de via
	bool MustToChangeOfTrack(SceneTrack track)
	{

		// True for a CURVA_DER piece while on TRACK_LEFT, or a CURVA_IZQ piece while on
		// TRACK_RIGHT. Every other type, or null, gives false.
		if(track==null) return false;

		TrackFollower.TRACK_SIDE side = Automatic.follower.currentSide;

		switch(track.Type)
		{
		case SceneCreator.PIECES.CURVA_DER: if(side==TrackFollower.TRACK_SIDE.TRACK_LEFT) return true;
											break;
		case SceneCreator.PIECES.CURVA_IZQ:	if(side==TrackFollower.TRACK_SIDE.TRACK_RIGHT) return true;
											break;
		}
		
				
		return false;

	}


	/// <summary>
	/// Uses the object's local x relative to the car: positive x matches TRACK_RIGHT and negative x
	/// matches TRACK_LEFT. An object at exactly x = 0 gives false.
	/// </summary>
	bool isObjectInSameRail(Transform other)
	{
		Vector3 pos = Automatic.transform.InverseTransformPoint(other.transform.position);
		
		if( pos.x>0 && Automatic.follower.currentSide==TrackFollower.TRACK_SIDE.TRACK_RIGHT) return true;
		if( pos.x<0 && Automatic.follower.currentSide==TrackFollower.TRACK_SIDE.TRACK_LEFT) return true;
		
		return false;
	}
	/// <summary>
	/// True only when the transform is a registered car whose follower is on the same side as ours.
	/// </summary>
	bool isInSameRail(Transform anotherCar)
	{
		
		if(Automatic.perception.CarsDictionary.ContainsKey(anotherCar))
		{
			AutomaticDriver theOtherDriver = Automatic.perception.CarsDictionary[anotherCar];
			
			if(theOtherDriver!=null)
				return theOtherDriver.follower.currentSide == Automatic.follower.currentSide;
				
		}
		
		return false;
	}

	bool IsGoodWay(SceneTrack track)
	{

		// A null piece counts as good, and among piece types only RECTA_CORTA, RECTA_LARGA and
		// SALIDA also do.
		if( track == null )	return true;

		switch(track.Type)
		{

		case SceneCreator.PIECES.RECTA_CORTA:
		case SceneCreator.PIECES.RECTA_LARGA:
		case SceneCreator.PIECES.SALIDA:
			return true;
		}

		return false;
		
	}

	/// <summary>
	/// Decides at most one ChangeTrack per call, in priority order: an obstacle on our lane, then a
	/// blocking car ahead, then the curve-based mustChange. It does nothing on a piece with no next
	/// piece.
	/// </summary>
	void UpdateChangeRail()
	{
		if(Automatic.follower.currentSceneTrack.GetNextTrack() == null ) return;

		TrackFollower follower = Automatic.follower;

		bool mustChange = false;

		bool GoodForRecojerPlatano = IsGoodWay(follower.currentSceneTrack.GetPrevTrack());


		// Before two curves in a row, past 20% of the piece and below speed 50, mustChange is the
		// inverse of MustToChangeOfTrack for the next piece.
		if( GoodForRecojerPlatano && !isACurve && nextIsACurve && nextnextIsACurve)
		{
			if(follower.AdvanceInCurrentPiece > 0.2f && Automatic.speed<50)
			{
				mustChange = !MustToChangeOfTrack(follower.currentSceneTrack.GetNextTrack());
			}
		}	
		else if(isACurve && prevIsACurve)
		{
			if(follower.AdvanceInCurrentPiece > 0.35f)
			{
				mustChange = MustToChangeOfTrack(follower.currentSceneTrack);
			}
			
		}
		else if(isACurve && GoodForRecojerPlatano)
		{
			mustChange = MustToChangeOfTrack(Automatic.follower.currentSceneTrack);
		}

		bool hasToChangeRail = DetectedCar==null ? false : isInSameRail(DetectedCar);
		// Passing the car ahead on our lane is wanted only while that car has neither a left nor a
		// right neighbour.
		if(hasToChangeRail && FrontDriver) hasToChangeRail = FrontDriver.IA.LeftDriver==null && FrontDriver.IA.RightDriver==null;

		// Passing is held back while inside a curve unless the car is already leaving it, and also
		// while the neighbour slot for the other lane is occupied.
		bool curveCondition = !isACurve || (isACurve && OuttingOfCurve);
		AutomaticDriver driverInAnotherRail = GetDriverInAnotherRail();

		
		if(MustAvoidObstacle())
		{
			Automatic.follower.ChangeTrack();

		}
		else if(hasToChangeRail && curveCondition && driverInAnotherRail==null)
		{
			Automatic.follower.ChangeTrack();
		}
		else if(mustChange)
		{
			Automatic.follower.ChangeTrack();
		}
	}

	/// <summary>
	/// Returns the neighbour stored for the lane opposite the current one, or null if that slot is
	/// empty.
	/// </summary>
	AutomaticDriver GetDriverInAnotherRail()
	{
		TrackFollower.TRACK_SIDE anotherSide = Automatic.follower.GetAnotherSide();

		if(anotherSide == TrackFollower.TRACK_SIDE.TRACK_LEFT)
			return LeftDriver;
		else
			return RightDriver;

	}

	/// <summary>
	/// Forgets the car ahead once, in this object's local space, it is more than 0.8 to the right
	/// or more than 4 units ahead or behind.
	/// </summary>
	void UpdateDetectedCar()
	{
		if(DetectedCar!=null)
		{
			Vector3 pos = transform.InverseTransformPoint(DetectedCar.transform.position); pos.y=0;
			
			if(pos.x>0.8f || Mathf.Abs(pos.z)>4)
			{
				FrontDriver = null;
				DetectedCar = null;
			}
		}
	}


	/// <summary>
	/// Acts only with all four wheels out (the two-wheel test merely gates it), while on track, on
	/// a piece other than RECTA_VACIO, and not retargeting. Above height 0.05 it pushes velocity
	/// against the way's up by 0.05 * factor * g each frame, about 0.49 with factor 1 and g = 9.81.
	/// It also turns the car toward the way's rotation at a deltaTime-scaled rate.
	/// </summary>
	void AntigravityUpdate(AutomaticDriver driver, float factor)
	{

		if(driver.WheelsOut>=2 && driver.isOnTrack && driver.follower.currentSceneTrack.Type!=SceneCreator.PIECES.RECTA_VACIO && !driver.retargeting)
		{
			if(driver.WheelsOut==4)
			{
				if(driver.height>0.05f)
				{
					Vector3 vel = driver.body.velocity;
					
					vel += -0.05f * factor * Physics.gravity.magnitude * driver.follower.wayReference.up;
					
					driver.body.velocity = vel;
				}
				
				driver.transform.rotation = Quaternion.Slerp(driver.transform.rotation, driver.follower.wayReference.rotation, 10 * factor * Time.deltaTime);
			}
		}
	}
	/// <summary>
	/// Picks and activates a mode every frame. With no forced mode and no known human, it picks
	/// NORMAL; a forced mode wins otherwise. Next it picks EASY when ahead of the first human and
	/// either off camera or beyond the group distance, then HARD when off camera and behind the
	/// last human, and falls back to NORMAL.
	/// </summary>
	void KeepTheGroup()
	{
		AutomaticDriver iaDriver = Automatic;
		Perception perception = iaDriver.perception;

		if(forceMode==IA_MODE.NONE)
		{
			if(perception==null || perception.firstHuman==null){
				currentMode = IA_MODE.NORMAL; CURRENT_IA_MODE = "NORMAL_LEVEL";
				NORMAL_LEVEL.ActivateMode(iaDriver); return;
			}
		}

	
		if(forceMode!=IA_MODE.NONE)
		{
			currentMode = forceMode;
			IADict[forceMode].ActivateMode(iaDriver);
			return;
		}

		Vector2 humanPosition = new Vector2(perception.firstHuman.transform.position.x, perception.firstHuman.transform.position.y);
		Vector2 aiPosition = new Vector2(iaDriver.transform.position.x,iaDriver.transform.position.y);
		bool out_of_human_sight = (humanPosition - aiPosition).sqrMagnitude > SqrDistanceToActivateGroup;
		bool seen_on_camera = iaDriver.IamVisibleOnCamera;

		
		if((!seen_on_camera || out_of_human_sight) && perception.MyPositionIsBetterThan(iaDriver, perception.firstHuman))
		{
			CURRENT_IA_MODE = "EASY_LEVEL";
			currentMode = IA_MODE.EASY;
			EASY_LEVEL.ActivateMode(iaDriver);return;
		}
		
		if(!seen_on_camera && perception.MyPositionIsWorseThan(iaDriver, perception.lastHuman))
		{
			CURRENT_IA_MODE = "HARD_LEVEL";
			currentMode = IA_MODE.HARD;
			HARD_LEVEL.ActivateMode(iaDriver);return;
		}

		currentMode = IA_MODE.NORMAL;
		CURRENT_IA_MODE = "NORMAL_LEVEL";
		NORMAL_LEVEL.ActivateMode(iaDriver);return;
	}


	void Update ()
	{
		
		if(Automatic.follower.currentSceneTrack==null)return;

		// Curves on the current or next piece reset the multiplier to 1, so the mode's limit only
		// scales straight runs: a recommended 80 with a multiplier of 0.9 becomes 72.
		float limitsMultiplier = currentMode==IA_MODE.NONE ? 1 : IADict[currentMode].Parameters.LimitSpeedMultiplier;

		bool izqder = false;
		if(Automatic.follower.currentSceneTrack.isCurve(out izqder) || (Automatic.follower.currentSceneTrack.GetNextTrack()!=null && Automatic.follower.currentSceneTrack.GetNextTrack().isCurve(out izqder)) )
		{
			limitsMultiplier = 1;
		}



		RecommendedSpeedInPiece = GetRecommendedSpeedPrediction() * limitsMultiplier;

		// KeepTheGroup must run before AntigravityUpdate so that currentMode has a dictionary
		// entry when it is indexed.
		KeepTheGroup();
		UpdateDetectedCar();
		AvoidDetectors();

		AntigravityUpdate(Automatic, IADict[currentMode].Parameters.gravityFaker);

		if(gadgetMgr!=null)
		{
			UseGadchets();
		}
	}

	void UseGadchets()
	{

		if( !gadgetMgr.CanUseGadget() ) return;

		// Casts the manager's stored value to the gadget enum. Values with no case do nothing.
		switch((GadgetMgr.GADCHETS)gadgetMgr.avaibleGadget)
		{
		case GadgetMgr.GADCHETS.Bomba: UpdateBomba(); break;
		case GadgetMgr.GADCHETS.Misil: UpdateMisil(); break;
		case GadgetMgr.GADCHETS.Pala: UpdatePala(); break;
		case GadgetMgr.GADCHETS.Puño: UpdatePuño(); break;
		case GadgetMgr.GADCHETS.Platano: UpdatePlatano(); break;
		}
	}

	void UpdatePuño()
	{

		// Uses Unity's object truth test, so the gadget fires when either side neighbour is a live
		// driver.
		if(LeftDriver || RightDriver)
			gadgetMgr.UseGadchet();

	}
	void UpdatePala()
	{
		

		if(FrontDriver!=null)
			gadgetMgr.UseGadchet();
	}

	void UpdateBomba()
	{

		// Fires only at a human car behind, faster than this one and in the same lane, whose
		// squared distance is between 1 and 6 (about 1 to 2.45 units).
		AutomaticDriver driver = Automatic.perception.GetPrevVehicleTo(Automatic);

		if(driver!=null)
		{
			if(driver.body.velocity.sqrMagnitude>Automatic.body.velocity.sqrMagnitude && driver.IsHuman && driver.follower.currentSide == Automatic.follower.currentSide)
			{
				Vector3 dist = driver.transform.position - Automatic.transform.position;

				if(dist.sqrMagnitude>1 && dist.sqrMagnitude<6)
					gadgetMgr.UseGadchet();
			}
		}
	}

	void UpdatePlatano()
	{

		// Same rule as UpdateBomba: a faster human behind in the same lane, at a squared distance
		// between 1 and 6.
		AutomaticDriver driver = Automatic.perception.GetPrevVehicleTo(Automatic);
		
		if(driver!=null)
		{
			if(driver.body.velocity.sqrMagnitude>Automatic.body.velocity.sqrMagnitude && driver.IsHuman && driver.follower.currentSide == Automatic.follower.currentSide)
			{
				Vector3 dist = driver.transform.position - Automatic.transform.position;
				
				if(dist.sqrMagnitude>1 && dist.sqrMagnitude<6)
					gadgetMgr.UseGadchet();
			}
		}
	}

	void UpdateMisil()
	{
		// Targets the car ahead. It must be human and faster, and any lane counts, at a squared
		// distance between 4 and 80 (2 to about 8.9 units).
		AutomaticDriver driver = Automatic.perception.GetNextVehicleTo(Automatic);

		if(driver!=null)
		{
			if(driver.body.velocity.sqrMagnitude>Automatic.body.velocity.sqrMagnitude && driver.IsHuman)
			{
				Vector3 dist = driver.transform.position - Automatic.transform.position;
				
				if(dist.sqrMagnitude>4 && dist.sqrMagnitude<80)
					gadgetMgr.UseGadchet();
			}
		}
		
	}

	/// <summary>
	/// The curve flags must be computed before OuttingOfCurve and EnteringInCurve, and those plus
	/// Braking and Sliding before UpdateChangeRail and UpdateTurbo read them; another order would
	/// use the previous step's values.
	/// </summary>
	void FixedUpdate()
	{
		if(IsReady())
		{
			prevIsACurve = PrevIsACurve(Automatic.follower.currentSceneTrack);
			bool toRight=false;
			isACurve = Automatic.follower.currentSceneTrack.isCurve(out toRight);
			nextnextIsACurve = NextNextIsACurve(Automatic.follower.currentSceneTrack);
			nextIsACurve = NextIsACurve(Automatic.follower.currentSceneTrack);
			OuttingOfCurve = IsOuttingOfCurve();
			EnteringInCurve = EnteringInACurve();
			Braking = ManageBrakes();
			Sliding = IsSliding();
			InMeta = IsInMeta();

			UpdateChangeRail();
			UpdateTurbo();
		}
	}

}
