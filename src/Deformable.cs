using UnityEngine;

/// <summary>
/// A part of a car (chassis, hood, glass, bumper, exhaust) that dents where it is hit. Each impact
/// pushes the mesh vertices near the contact point in and adds to Damage (0 intact, 1 destroyed).
/// A part that reaches full damage is destroyed, and a detachable one is launched off the car.
/// Needs a collider on its object to receive the impacts; a disabled part takes no damage.
/// </summary>
public class Deformable : MonoBehaviour
{
    public delegate void Callback(Deformable deformable);
    public event Callback OnImpact;
    public event Callback OnLaunch;
    public event Callback OnDestroyed;

    /// <summary>
    /// The part's mesh; its object's name is the part's key in the saved damage.
    /// </summary>
    public MeshFilter filter;
    /// <summary>
    /// The part's own body once launched (added then if not set).
    /// </summary>
    public Rigidbody body;

    public float Damage;
    /// <summary>
    /// Whether the part comes off the car when destroyed (not so for the chassis).
    /// </summary>
    public bool Detachable = true;
    /// <summary>
    /// Impacts slower than this do nothing.
    /// </summary>
    public float MinImpactSpeed = 2f;
    /// <summary>
    /// The impact speed that destroys the part in one hit; slower impacts add damage in proportion.
    /// </summary>
    public float SpeedToDestroy = 40f;
    /// <summary>
    /// Vertices closer than this to the contact point are dented, the nearest the most.
    /// </summary>
    public float Radius = 0.5f;
    /// <summary>
    /// How far in a vertex at the contact point goes on a destroying impact.
    /// </summary>
    public float MaxDent = 0.25f;

    bool linked = true;

    void Awake()
    {
        if (filter == null)
        {
            filter = GetComponentInChildren<MeshFilter>();
        }
    }

    /// <summary>
    /// Still on the car: not launched and not removed (a part saved as destroyed is hidden).
    /// </summary>
    public bool IsLinked()
    {
        return linked && gameObject.activeSelf;
    }

    /// <summary>
    /// Throws the part off the car: it leaves the car's hierarchy and falls under its own physics.
    /// </summary>
    public void Launch()
    {
        if (!linked)
            return;
        linked = false;

        transform.parent = null;
        if (body == null)
        {
            body = gameObject.AddComponent<Rigidbody>();
        }
        body.isKinematic = false;
        body.useGravity = true;

        if (OnLaunch != null)
            OnLaunch(this);
    }

    // Unity sends collisions to disabled scripts as well, so being disabled is checked here.
    void OnCollisionEnter(Collision collision)
    {
        if (!enabled || !IsLinked())
            return;

        float speed = collision.relativeVelocity.magnitude;
        if (speed < MinImpactSpeed)
            return;

        float strength = Mathf.Clamp01(speed / SpeedToDestroy);
        Dent(collision.contacts[0].point, collision.relativeVelocity / speed, strength);

        bool wasWhole = Damage < 1f;
        Damage = Mathf.Clamp01(Damage + strength);

        if (OnImpact != null)
            OnImpact(this);

        if (wasWhole && Damage >= 1f)
        {
            if (OnDestroyed != null)
                OnDestroyed(this);
            if (Detachable)
                Launch();
        }
    }

    // The other object's velocity relative to this part points where the impact pushes.
    void Dent(Vector3 point, Vector3 direction, float strength)
    {
        if (filter == null)
            return;

        Transform t = filter.transform;
        Vector3 localPoint = t.InverseTransformPoint(point);
        Vector3 localPush = t.InverseTransformDirection(direction) * (MaxDent * strength);

        Mesh mesh = filter.mesh;
        Vector3[] vertices = mesh.vertices;
        for (int i = 0; i < vertices.Length; i++)
        {
            float distance = (vertices[i] - localPoint).magnitude;
            if (distance < Radius)
            {
                vertices[i] += localPush * (1f - distance / Radius);
            }
        }
        mesh.vertices = vertices;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
    }
}
