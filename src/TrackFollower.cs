using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Follows the circuit's waypoints for one car. Each SceneTrack of SceneCreator.Scene holds two
/// rails of waypoints, "C1_n" (TRACK_LEFT) and "C2_n" (TRACK_RIGHT), where n is the waypoint's
/// advance within the piece. The follower keeps the waypoint the car heads for on the current
/// rail, passes it once the car is beyond it, counts pieces, laps and the finish, and gives the
/// point to steer at, the race advance and the last safe reload pose.
/// </summary>
public class TrackFollower : MonoBehaviour
{
    public enum TRACK_SIDE
    {
        TRACK_LEFT, TRACK_RIGHT
    }

    public delegate void Callback(TrackFollower follower);
    public event Callback OnNewLap;
    public event Callback OnArriveToMeta;
    public event Callback OnChangeTrackEvent;//The car has moved on to another piece
    public event Callback ChangeTrackEvt;//The car has changed rail

    public TRACK_SIDE currentSide = TRACK_SIDE.TRACK_LEFT;
    public SceneTrack currentSceneTrack;
    public SceneTrack lastSceneTrack;
    public Transform CurrentWaypoint;//Waypoint the car heads for
    public Transform wayReference;//Its up and rotation are the track's at the car
    public Vector3 TargetPosition;//Point to steer at, a little ahead along the rail
    public Vector3 TargetUp = Vector3.up;
    public Vector3 CurrentDirection = Vector3.forward;//Direction of the rail at the car
    public Vector3 ReloadPosition;//Last waypoint passed
    public Quaternion ReloadOrientation = Quaternion.identity;
    public float AdvanceInCurrentPiece;//0 at the start of the piece, 1 at its end
    public float TotalAdvance;//Race progress, in waypoint advance units summed over pieces and laps
    public float ErrorFactor;//Heading error towards TargetPosition, 0 (none) to 1 (90 degrees or more)
    public int Lap;//Laps completed
    public bool end;//The car has finished the race

    // Distance along the rail from the car to TargetPosition.
    private const float LookAhead = 5f;

    private SceneCreator creator;
    private int targetIndex;//Index of CurrentWaypoint in the current piece's rail
    private readonly Dictionary<SceneTrack, List<Transform>>[] rails =
    {
        new Dictionary<SceneTrack, List<Transform>>(), new Dictionary<SceneTrack, List<Transform>>()
    };
    private readonly Dictionary<Transform, float> advances = new Dictionary<Transform, float>();

    /// <summary>
    /// Index of the waypoint the car heads for, counted over the whole circuit on the current rail
    /// (0 is the first waypoint of the first piece). Setting it moves the follower there.
    /// </summary>
    public int currentWaypoint
    {
        get
        {
            if (currentSceneTrack == null)
                return 0;
            return WaypointsBefore(currentSceneTrack) + targetIndex;
        }
        set
        {
            if (Creator == null)
                return;
            int start = 0;
            foreach (SceneTrack piece in Creator.Scene)
            {
                int count = Rail(piece, currentSide).Count;
                if (value < start + count)
                {
                    EnterPiece(piece, value - start);
                    UpdateTarget();
                    return;
                }
                start += count;
            }
        }
    }

    public TRACK_SIDE GetAnotherSide()
    {
        return currentSide == TRACK_SIDE.TRACK_LEFT ? TRACK_SIDE.TRACK_RIGHT : TRACK_SIDE.TRACK_LEFT;
    }

    /// <summary>
    /// Moves to the other rail, keeping the same place along the piece.
    /// </summary>
    public void ChangeTrack()
    {
        currentSide = GetAnotherSide();
        if (ChangeTrackEvt != null)
            ChangeTrackEvt(this);
    }

    public bool isLooped()
    {
        return Creator != null && Creator.IsLooped;
    }

    /// <summary>
    /// Public because the driver runs it by hand while it repositions the car.
    /// </summary>
    public void Update()
    {
        if (Creator == null)
            return;
        if (currentSceneTrack == null || Rail(currentSceneTrack, currentSide).Count == 0)
        {
            Locate();
            if (currentSceneTrack == null)
                return;
        }
        PassWaypoints();
        UpdateTarget();
    }

    private SceneCreator Creator
    {
        get
        {
            if (creator == null)
                creator = FindObjectOfType<SceneCreator>();
            return creator;
        }
    }

    /// <summary>
    /// Starts from the waypoint nearest to the car, on whichever rail it lies, or from the one
    /// after it if the car is already beyond it. Placing the car counts no lap.
    /// </summary>
    private void Locate()
    {
        float best = float.MaxValue;
        SceneTrack bestPiece = null;
        int bestIndex = 0;
        TRACK_SIDE bestSide = currentSide;
        foreach (SceneTrack piece in Creator.Scene)
        {
            if (piece == null)
                continue;
            for (int side = 0; side < 2; side++)
            {
                List<Transform> rail = Rail(piece, (TRACK_SIDE)side);
                for (int i = 0; i < rail.Count; i++)
                {
                    float d = (rail[i].position - transform.position).sqrMagnitude;
                    if (d < best)
                    {
                        best = d;
                        bestPiece = piece;
                        bestIndex = i;
                        bestSide = (TRACK_SIDE)side;
                    }
                }
            }
        }
        if (bestPiece == null)
            return;
        currentSide = bestSide;
        EnterPiece(bestPiece, bestIndex);
        if (IsPassed())
            StepForward(false);
    }

    private void EnterPiece(SceneTrack piece, int index)
    {
        targetIndex = index;
        if (piece != currentSceneTrack)
        {
            lastSceneTrack = currentSceneTrack;
            currentSceneTrack = piece;
            if (OnChangeTrackEvent != null)
                OnChangeTrackEvent(this);
        }
    }

    /// <summary>
    /// A waypoint is passed once the car is beyond the plane through it across the rail.
    /// </summary>
    private void PassWaypoints()
    {
        int guard = WaypointsBefore(null);
        while (guard-- > 0)
        {
            targetIndex = Mathf.Min(targetIndex, Rail(currentSceneTrack, currentSide).Count - 1);
            if (!IsPassed() || !StepForward(true))
                break;
        }
    }

    private bool IsPassed()
    {
        Vector3 direction = DirectionAt(currentSceneTrack, targetIndex);
        return Vector3.Dot(transform.position - Rail(currentSceneTrack, currentSide)[targetIndex].position, direction) >= 0f;
    }

    /// <summary>
    /// Moves the target to the next waypoint. When laps count, leaving the last piece (META) for the
    /// first on a looped circuit completes a lap; on an open circuit, entering the META piece does.
    /// A car that has ended its last lap stays on META, where the driver's stall check spares it.
    /// </summary>
    private bool StepForward(bool countLaps)
    {
        if (targetIndex + 1 < Rail(currentSceneTrack, currentSide).Count)
        {
            targetIndex++;
            return true;
        }
        SceneTrack next = NextPiece(currentSceneTrack);
        if (next == null || end)
            return false;
        bool wrapped = Creator.Scene.IndexOf(next) <= Creator.Scene.IndexOf(currentSceneTrack);
        bool lap = countLaps && (Creator.IsLooped ? wrapped : next.Type == SceneCreator.PIECES.META);
        if (lap && Creator.IsLooped)
        {
            CompleteLap();
            if (end)
                return false;
        }
        EnterPiece(next, 0);
        if (lap && !Creator.IsLooped)
        {
            CompleteLap();
        }
        return true;
    }

    private void CompleteLap()
    {
        Lap++;
        if (OnNewLap != null)
            OnNewLap(this);
        if (!end && (!Creator.IsLooped || Lap >= GameSetup.Singleton.data.GameInfo.numLaps))
        {
            end = true;
            if (OnArriveToMeta != null)
                OnArriveToMeta(this);
        }
    }

    /// <summary>
    /// Refreshes the target point, the track's frame, the advance and the reload pose from the
    /// car's place on the segment that ends at CurrentWaypoint.
    /// </summary>
    private void UpdateTarget()
    {
        List<Transform> rail = Rail(currentSceneTrack, currentSide);
        targetIndex = Mathf.Min(targetIndex, rail.Count - 1);
        Transform target = rail[targetIndex];
        CurrentWaypoint = target;
        wayReference = target;
        TargetUp = target.up;
        CurrentDirection = DirectionAt(currentSceneTrack, targetIndex);

        Vector3 from;
        bool hasPrevious = TryGetPrevious(currentSceneTrack, targetIndex, out from);
        if (!hasPrevious)
            from = target.position;
        Vector3 segment = target.position - from;
        float t = segment.sqrMagnitude > 1e-4f ? Mathf.Clamp01(Vector3.Dot(transform.position - from, segment) / segment.sqrMagnitude) : 1f;

        float advanceFrom = targetIndex > 0 ? Advance(currentSceneTrack, rail[targetIndex - 1]) : 0f;
        float inPiece = Mathf.Lerp(advanceFrom, Advance(currentSceneTrack, target), t);
        float pieceLength = Advance(currentSceneTrack, rail[rail.Count - 1]);
        AdvanceInCurrentPiece = pieceLength > 0f ? Mathf.Clamp01(inPiece / pieceLength) : 0f;
        TotalAdvance = Lap * AdvanceBefore(null) + AdvanceBefore(currentSceneTrack) + inPiece;

        TargetPosition = PointAhead(from + segment * t);
        Vector3 toTarget = TargetPosition - transform.position;
        Vector3 forward = transform.forward;
        toTarget.y = 0f;
        forward.y = 0f;
        ErrorFactor = toTarget.sqrMagnitude > 1e-4f ? Mathf.Clamp01(Vector3.Angle(forward, toTarget) / 90f) : 0f;

        ReloadPosition = from;
        ReloadOrientation = Quaternion.LookRotation(CurrentDirection, TargetUp);
    }

    /// <summary>
    /// The point LookAhead farther along the rail than start, which lies on the segment into
    /// CurrentWaypoint.
    /// </summary>
    private Vector3 PointAhead(Vector3 start)
    {
        float remaining = LookAhead;
        Vector3 point = start;
        SceneTrack piece = currentSceneTrack;
        int index = targetIndex;
        for (int steps = 0; steps < 64; steps++)
        {
            Vector3 next = Rail(piece, currentSide)[index].position;
            float distance = (next - point).magnitude;
            if (distance >= remaining)
                return point + (next - point) * (remaining / distance);
            remaining -= distance;
            point = next;
            if (index + 1 < Rail(piece, currentSide).Count)
            {
                index++;
            }
            else
            {
                piece = NextPiece(piece);
                if (piece == null)
                    return point;
                index = 0;
            }
        }
        return point;
    }

    /// <summary>
    /// Direction of the rail at a waypoint: from the waypoint before it, or towards the one after
    /// it where the two coincide (at the joint of two pieces).
    /// </summary>
    private Vector3 DirectionAt(SceneTrack piece, int index)
    {
        List<Transform> rail = Rail(piece, currentSide);
        Vector3 here = rail[index].position;
        Vector3 other;
        if (TryGetPrevious(piece, index, out other) && (here - other).sqrMagnitude > 1e-4f)
            return (here - other).normalized;
        if (index + 1 < rail.Count)
        {
            other = rail[index + 1].position;
        }
        else
        {
            SceneTrack next = NextPiece(piece);
            other = next != null ? Rail(next, currentSide)[0].position : here;
        }
        if ((other - here).sqrMagnitude > 1e-4f)
            return (other - here).normalized;
        return rail[index].forward;
    }

    private bool TryGetPrevious(SceneTrack piece, int index, out Vector3 position)
    {
        if (index > 0)
        {
            position = Rail(piece, currentSide)[index - 1].position;
            return true;
        }
        SceneTrack previous = PreviousPiece(piece);
        if (previous != null)
        {
            List<Transform> rail = Rail(previous, currentSide);
            position = rail[rail.Count - 1].position;
            return true;
        }
        position = Vector3.zero;
        return false;
    }

    private SceneTrack NextPiece(SceneTrack piece)
    {
        SceneTrack next = piece.GetNextTrack();
        for (int i = 0; next != null && Rail(next, currentSide).Count == 0 && i < Creator.Scene.Count; i++)
            next = next.GetNextTrack();
        return next != null && Rail(next, currentSide).Count > 0 ? next : null;
    }

    private SceneTrack PreviousPiece(SceneTrack piece)
    {
        SceneTrack previous = piece.GetPrevTrack();
        for (int i = 0; previous != null && Rail(previous, currentSide).Count == 0 && i < Creator.Scene.Count; i++)
            previous = previous.GetPrevTrack();
        return previous != null && Rail(previous, currentSide).Count > 0 ? previous : null;
    }

    /// <summary>
    /// Number of waypoints on the current rail in the pieces before piece (in all pieces if null).
    /// </summary>
    private int WaypointsBefore(SceneTrack piece)
    {
        int waypoints = 0;
        foreach (SceneTrack p in Creator.Scene)
        {
            if (p == piece)
                break;
            if (p != null)
                waypoints += Rail(p, currentSide).Count;
        }
        return waypoints;
    }

    /// <summary>
    /// Advance length (the last waypoint's advance) summed over the pieces before piece (over all
    /// pieces if null).
    /// </summary>
    private float AdvanceBefore(SceneTrack piece)
    {
        float length = 0f;
        foreach (SceneTrack p in Creator.Scene)
        {
            if (p == piece)
                break;
            if (p == null)
                continue;
            List<Transform> rail = Rail(p, currentSide);
            if (rail.Count > 0)
                length += Advance(p, rail[rail.Count - 1]);
        }
        return length;
    }

    /// <summary>
    /// The waypoints of one rail of a piece, in order of advance.
    /// </summary>
    private List<Transform> Rail(SceneTrack piece, TRACK_SIDE side)
    {
        List<Transform> rail;
        if (!rails[(int)side].TryGetValue(piece, out rail))
        {
            string prefix = side == TRACK_SIDE.TRACK_LEFT ? "C1_" : "C2_";
            rail = new List<Transform>();
            foreach (Transform waypoint in piece.MyWaypoints)
            {
                if (waypoint.name.Contains(prefix))
                    rail.Add(waypoint);
            }
            rail.Sort((a, b) => Advance(piece, a).CompareTo(Advance(piece, b)));
            rails[(int)side].Add(piece, rail);
        }
        return rail;
    }

    private float Advance(SceneTrack piece, Transform waypoint)
    {
        float advance;
        if (!advances.TryGetValue(waypoint, out advance))
        {
            advance = piece.GetAdvanceInSceneTrack(waypoint);
            advances.Add(waypoint, advance);
        }
        return advance;
    }
}
