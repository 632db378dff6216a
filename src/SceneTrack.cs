using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A track segment: finds its road renderer, waypoints, link nodes and collider in Awake, and hands
/// AI speed curves per rail.
/// </summary>
public class SceneTrack : MonoBehaviour {

    public NetworkPiece netPiece;

    public Material OriginalMaterial;

    public MeshRenderer renderer;

    public SceneCreator.PIECES Type;

    // this is the parent SceneCreator
    public SceneCreator creator;

    // Next is to Creator, prev is to Door
    public Transform NextNode;
    public Transform PrevNode;

    public Collider collider;
    public bool enabledCollision = false;

    public int numWaypoints;

    public bool toDestroy = false;

    public List<Transform> OnProblemReloadTO = new List<Transform>();

    public AnimationCurve IASpeedOnLeftRail = new AnimationCurve();
    public AnimationCurve IASpeedOnRightRail = new AnimationCurve();

    public List<Rigidbody> ToActivateBodies = new List<Rigidbody>();
    private List<Renderer> GraphicNodes = new List<Renderer>();

    public List<Transform> MyWaypoints = new List<Transform>();
    public List<SideSensor> Obstacles = new List<SideSensor>();
    public List<MovementDetector> MovementDetectors = new List<MovementDetector>();

    /// <summary>
    /// Checks if the piece is a curve
    /// </summary>
    /// <param name="toRight">Sets whether the curve is to the right or to the left</param>
    /// <returns>True if the piece is a curve, false if otherwise</returns>
    public bool isCurve(out bool toRight) {
        // Only the two right-hand curve types set toRight; it is written even when the piece is
        // not a curve.
        toRight = Type == SceneCreator.PIECES.CURVA_DER || Type == SceneCreator.PIECES.CURVA_LARGA_DER;

        // Straights and any other type return false.
        return (Type == SceneCreator.PIECES.CURVA_DER || Type == SceneCreator.PIECES.CURVA_IZQ || Type == SceneCreator.PIECES.CURVA_LARGA_DER || Type == SceneCreator.PIECES.CURVA_LARGA_IZQ);
    }

    public void EnableBodies() {
        foreach(var b in ToActivateBodies) {
            b.isKinematic = false;
        }
    }

    /// <summary>
    /// Gets the speed recommend curve to follow this curve in the side specified
    /// </summary>
    /// <param name="side">Rail side to follow this curve</param>
    /// <returns>An AnimationCurve with the information to follow the curve</returns>
    public AnimationCurve GetAnimationCurve(TrackFollower.TRACK_SIDE side) 
    {
        // Stays null for any side other than left or right, and CalculateSpeed would then fail on
        // it.
        AnimationCurve curve = null;

        switch (side)
        {
            case TrackFollower.TRACK_SIDE.TRACK_LEFT:
                curve = IASpeedOnLeftRail;
                break;

            case TrackFollower.TRACK_SIDE.TRACK_RIGHT:
                curve = IASpeedOnRightRail;
                break;
        }

        return curve;
    }

    /// <summary>
    /// Given an animation curve with information to follow this curve and a position, returns the speed to take on that position
    /// </summary>
    /// <param name="IASpeed">Animation curve with data</param>
    /// <param name="advanceInPiece">the position in the curve</param>
    /// <param name="maxSpeed">max speed of the IA/natural agent</param>
    /// <returns>float with the recommend speed to take</returns>
    public float CalculateSpeed(AnimationCurve IASpeed, float advanceInPiece, float maxSpeed)
    {
        float evaluatedSpeed = IASpeed.Evaluate(advanceInPiece);
        // The curve is read as a fraction of top speed, so values outside 0..1 are clamped: a
        // curve value of 1.4 with maxSpeed 30 gives 30, 0.5 gives 15.
        evaluatedSpeed = Mathf.Clamp01(evaluatedSpeed);

        float recommendSpeed = maxSpeed * evaluatedSpeed;
        return recommendSpeed;
    }

    /// <summary>
    /// FInally, returns the speed to follow this scene track with a advance and a side to follow
    /// </summary>
    /// <param name="side">side/rail to follow</param>
    /// <param name="CarMaxSpeed">The max speed of the IA/natural agent</param>
    /// <param name="advanceInPiece">The advance to controll the speed on the piece</param>
    public float GetRecommendedSpeed(TrackFollower.TRACK_SIDE side, float CarMaxSpeed, float advanceInPiece)
    {
        AnimationCurve curve = GetAnimationCurve(side);
        float recommendSpeed = CalculateSpeed(curve, advanceInPiece, CarMaxSpeed);
        return recommendSpeed;
    }

    /// <summary>
    /// Helper function to get the following scene track, if it's the last piece, it return the first one
    /// </summary>
    /// <returns>The following scene track as a SceneTrack</returns>
    public SceneTrack GetNextTrack()
    {
        // IndexOf returns -1 if this piece is not in the scene list, which yields the first piece.
        int nextTrack = creator.Scene.IndexOf(this);

        nextTrack++;

        // do we loop?
        if (nextTrack >= creator.Scene.Count)
        {
            // Past the last piece a looped circuit wraps to index 0; an open one has no next
            // piece.
            if (creator.IsLooped)
            {
                nextTrack = 0;
            }
            else
            {
                return null;
            }
        }

        // Also guards the looped case with an empty list.
        if (nextTrack < creator.Scene.Count)
        {
            return creator.Scene[nextTrack];
        }

        return null;
    }

    /// <summary>
    /// Gets the previous piece of this piece in the scene
    /// </summary>
    /// <returns>The previous scene track</returns>
    public SceneTrack GetPrevTrack()
    {
        int prevTrack = creator.Scene.IndexOf(this);

        prevTrack--;

        // do we loop?
        if (prevTrack < 0)
        {
            if (creator.IsLooped)
            {
                // Before the first piece a looped circuit wraps to the last one.
                prevTrack = creator.Scene.Count - 1;
            }
            else
            {
                return null;
            }
        }

        if (prevTrack < creator.Scene.Count)
        {
            return creator.Scene[prevTrack];
        }

        return null;
    }


    /// <summary>
    /// Helper function to calculate the number of waypoints that belong to a piece
    /// </summary>
    private void CalculateNumWaypoints()
    {
        numWaypoints = 0;

        Transform[] children = GetComponentsInChildren<Transform>();

        foreach (Transform child in children)
        {
            // Only the "C1_" rail is counted, so numWaypoints is the count per rail, not the size
            // of MyWaypoints.
            if (child.name.Contains("C1_"))
            {
                numWaypoints++;
            }
        }
    }

    /// <summary>
    /// Helper function to convert the name of a waypoint into a float
    /// </summary>
    /// <param name="waypoint">The waypoint to analyze</param>
    /// <returns>A float with the distance of the waypoint, this is an approximation</returns>
    public float GetAdvanceInSceneTrack(Transform waypoint)
    {
        string advance = waypoint.name;
        // Waypoint names are a rail prefix followed by a number; anything else left in the name
        // makes float.Parse throw.
        advance = advance.Replace("C1_", string.Empty);
        advance = advance.Replace("C2_", string.Empty);

        // Parsing uses the current culture, so the decimal separator depends on the machine.
        return float.Parse(advance);
    }

    // Some helpers to tweak the material of the track
    public Material GetMaterial() {
        return renderer.material;
    }

    public void ComeBackToOriginalMaterial() {
        // Reading renderer.material makes a per-instance copy, so it is destroyed before the
        // shared original goes back.
        if (renderer.material != OriginalMaterial) {
            Destroy(renderer.material);
            renderer.material = OriginalMaterial;
        }
    }

    private void Awake() {
        netPiece = GetComponent<NetworkPiece>();

        MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();

        foreach (MeshRenderer mr in renderers) {
            // The first MeshRenderer on layer "WAY" is the road surface; without one, the next
            // line throws.
            if(mr.gameObject.layer == LayerMask.NameToLayer("WAY")) {
                renderer = mr;
                break;
            }
        }

        // sharedMaterial is read so no instance copy is made here.
        OriginalMaterial = renderer.sharedMaterial;

        // Get some data
        Obstacles.AddRange(GetComponentsInChildren<SideSensor>());

        MyWaypoints.Clear();
        // We want only the children with waypoints on their name and dismisss the parent
        Transform[] allTransforms = GetComponentsInChildren<Transform>();
        foreach (Transform child in allTransforms) {
            // Both rails' waypoints go into one list, in hierarchy order.
            if (child.name.Contains("C1_")|| child.name.Contains("C2_")) {
                MyWaypoints.Add(child);
            }
        }

        // Every piece links to the single SceneCreator found in the scene.
        creator = FindObjectOfType<SceneCreator>();
        CalculateNumWaypoints();

        GraphicNodes.AddRange(GetComponentsInChildren<Renderer>());

        MovementDetectors.AddRange(GetComponentsInChildren<MovementDetector>());

        PrevNode = transform.Find("Prev");
        NextNode = transform.Find("Next");

        foreach (Collider col in GetComponentsInChildren<Collider>()) {
            // Without a "MAP" layer collider whose name holds "Collider", collider stays null and
            // the last line of Awake throws.
            if (col.gameObject.layer == LayerMask.NameToLayer("MAP") && col.name.Contains("Collider")) {
                collider = col;
                break;
            }
        }

        // Collision stays off until the piece is linked.
        collider.enabled = enabledCollision;
	}

    // Connects piece, this is simple :v
    public void LinkPiece(SceneTrack track, bool ignoreDelay = false) {
        // Saved so the piece and its Prev node can be put back under their old parents after
        // alignment.
        Transform TrackParent = track.transform.parent;
        Transform TrackPrevParent = track.PrevNode.transform.parent;

        // we separate
        track.PrevNode.transform.parent = null;
        
        // try to connect
        track.transform.parent = track.PrevNode;
	    // With the piece hanging from its Prev node, snapping Prev onto this piece's Next node
	    // moves the whole piece so the two joints meet.
	    track.PrevNode.transform.parent = NextNode.transform;
        track.PrevNode.transform.localPosition = Vector3.zero;
        track.PrevNode.transform.localRotation = Quaternion.Euler(0,0,0);

        // and return to normal
        track.transform.parent = TrackParent;
        // Reparenting keeps world pose, so the piece stays where it was aligned.
        track.PrevNode.transform.parent = TrackPrevParent;

        track.collider.enabled = true;

        // after setting the link, an invoke is used to show the piece
        if (ignoreDelay) {
            // Shows the linked piece at once; with the delay, it is shown after 0.2 s.
            track.ActivateVisibility();
        } else {
            track.Invoke("ActivateVisibility", 0.2f);
        }
	}
    public void ActivateVisibility() {
        SetVisible(true);
    }
    public void SetVisible(bool yes) {
        for(int i=0;i<GraphicNodes.Count;i++) {
            GraphicNodes[i].enabled = yes;
        }
    }

    private void OnCollisionStay(Collision collisionInfo)
    {
       // Only contact with the piece the creator marks as current flags it for removal.
       if (this != null && creator != null && creator.CurrentTrack != null && this == creator.CurrentTrack)
        {
            if (toDestroy == false)
            {
                toDestroy = true;
            }
        }
    }

    //http://docs.unity3d.com/ScriptReference/MonoBehaviour.OnCollisionStay.html
    private void LateUpdate()
    {
        if (toDestroy == true)
        {
            toDestroy = false;
            // Removal waits for LateUpdate so it is not done inside the physics callback, and runs
            // at most once per frame.
            creator.RemoveLastPiece();
        }
    }
}
