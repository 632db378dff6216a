using UnityEngine;

/// <summary>
/// The damage of one car: its parts and the state of its chassis. A chassis destroyed by impacts or
/// by a weapon (missile, limpet bomb) wrecks the car: the driver is thrown out as a ragdoll, which
/// makes the driver reposition the car, and ResetChasis then restores the chassis.
/// </summary>
public class ChasisDamageMgr : MonoBehaviour
{
    public delegate void Callback(ChasisDamageMgr chasis);
    public event Callback OnDestroyChasis;

    public AutomaticDriver driver;

    public Deformable chasis;
    public Deformable capot;
    public Deformable cristal;
    public Deformable tuboEscape;
    public Deformable parachoques;

    bool destroyed;
    Vector3[] chasisVertices;

    void Awake()
    {
        if (driver == null)
        {
            driver = GetComponentInParent<AutomaticDriver>();
        }
        chasis.OnDestroyed += Chasis_OnDestroyed;
    }

    void Start()
    {
        // The shape the chassis gets back on a reset.
        if (chasis.filter != null)
        {
            chasisVertices = chasis.filter.mesh.vertices;
        }
    }

    void OnDestroy()
    {
        if (chasis != null)
        {
            chasis.OnDestroyed -= Chasis_OnDestroyed;
        }
    }

    private void Chasis_OnDestroyed(Deformable deformable)
    {
        DestroyChasis();
    }

    /// <summary>
    /// Wrecks the car, once until the next ResetChasis.
    /// </summary>
    public void DestroyChasis()
    {
        if (destroyed)
            return;
        destroyed = true;

        chasis.Damage = 1f;
        if (driver.ragdoll)
        {
            driver.ragdoll.ActivateRagdoll(true);
        }

        if (OnDestroyChasis != null)
            OnDestroyChasis(this);
    }

    /// <summary>
    /// Gives the chassis back its first shape and no damage. Parts that came off stay off.
    /// </summary>
    public void ResetChasis()
    {
        destroyed = false;
        chasis.Damage = 0f;
        if (chasisVertices != null)
        {
            Mesh mesh = chasis.filter.mesh;
            mesh.vertices = chasisVertices;
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
        }
    }

    /// <summary>
    /// For a car driven from another peer: its parts take no impacts here, the owner's peer sends
    /// what happens to them.
    /// </summary>
    public void DisableOnNetwork()
    {
        chasis.enabled = false;
        capot.enabled = false;
        cristal.enabled = false;
        tuboEscape.enabled = false;
        parachoques.enabled = false;
    }
}
