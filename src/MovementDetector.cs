using UnityEngine;

public partial class MovementDetector : MonoBehaviour {

public TrackFollower.TRACK_SIDE Side;
public TrackFollower.TRACK_SIDE MovementSide;

public Transform Parent;
public float DistanceFromCenter;
public float MAX_X;
private Vector3 lastPosition;

void Start()
{
    lastPosition = transform.position;
    // MAX_X is the farthest from the centre seen so far, on either side, so DistanceFromCenter stays
    // within -1..1.
    MAX_X = Mathf.Abs(Parent.InverseTransformPoint(transform.position).x);
}

void Update()
{

    if (Parent != null)
    {
        Vector3 localPosition = Vector3.zero;

        Side = CalculateSide(Parent, this.transform.position, true, ref localPosition);

        if (Mathf.Abs(localPosition.x) > MAX_X)
        {
            MAX_X = Mathf.Abs(localPosition.x);
        }

        // For example, MAX_X 4 and x 2 give 0.5; positions on the left give negative values, and
        // one that has never left the centre gives 0.
        DistanceFromCenter = MAX_X > 0 ? localPosition.x / MAX_X : 0;

        // Uses this frame's displacement as a direction, so only the motion counts, not where the
        // object is.
        MovementSide = CalculateSide(Parent, this.transform.position - lastPosition, false, ref localPosition);

    }

    lastPosition = transform.position;

}


public static TrackFollower.TRACK_SIDE CalculateSide(Transform parent, Vector3 pointOrDirection, bool isPosition, ref Vector3 LocalPosition)
{
    LocalPosition = (isPosition) ? parent.transform.InverseTransformPoint(pointOrDirection) : parent.transform.InverseTransformDirection(pointOrDirection);

    TrackFollower.TRACK_SIDE side;

    // An x of exactly 0 counts as left.
    if (LocalPosition.x > 0)
    {
        side = TrackFollower.TRACK_SIDE.TRACK_RIGHT;
    }
    else
    {
        side = TrackFollower.TRACK_SIDE.TRACK_LEFT;
    }

    return side;
}
}
