/*
 * Finds the non-trigger colliders on the OBSTACLE layer among its children and gives each one a
 * ColliderCallbacks. It keeps one obstacle active, chosen at random. The first collision reported
 * by any obstacle unparents this object and makes the hit obstacle's body non-kinematic.
 */
using UnityEngine;
using System.Collections.Generic;

public class Walls : MonoBehaviour {

    public int Selected = 0;

    public List<ColliderCallbacks> Obstacles = new List<ColliderCallbacks>();

    public List<Rigidbody> ObstaclesBodies = new List<Rigidbody>();

    void Start()
    {
        Collider[] cols = GetComponentsInChildren<Collider>();

        foreach (var col in cols)
        {
            if (col.gameObject.layer == LayerMask.NameToLayer("OBSTACLE") && !col.isTrigger)
            {
                // Obstacles and ObstaclesBodies are filled together, so an index in one matches
                // the same obstacle in the other.
                ColliderCallbacks collCallback = col.gameObject.AddComponent<ColliderCallbacks>();
                collCallback.OnCollisionEnterEvt += Callback_OnCollisionEnterEvt;

                // An obstacle without a Rigidbody adds null here, which keeps the two lists
                // aligned.
                ObstaclesBodies.Add(collCallback.GetComponent<Rigidbody>());
                Obstacles.Add(collCallback);
            }
        }

        // The upper bound is exclusive, so with 3 obstacles the pick is 0, 1 or 2. With none it is
        // 0, and nothing is activated.
        Selected = Random.Range(0, Obstacles.Count);
        this.ActivateSelected(Selected);
    }

    public void ActivateSelected(int Selected)
    {
        this.Selected = Selected;

        for (int i = 0; i < Obstacles.Count; i++)
        {
            // Every other obstacle is deactivated, and an index out of range deactivates them all.
            Obstacles[i].gameObject.SetActive(i == Selected);
        }
    }

    void OnDestroy()
    {
        foreach (var col in Obstacles)
        {
            // Unsubscribing keeps the obstacles from calling back into a destroyed Walls.
            col.OnCollisionEnterEvt -= Callback_OnCollisionEnterEvt;
        }
    }

    private void Callback_OnCollisionEnterEvt(ColliderCallbacks mono, Collision other)
    {
        // Only the first collision while this object is parented does anything. Clearing the
        // parent shuts out every later hit.
        if (this.transform.parent != null)
        {
            this.transform.parent = null;

            // Looking up the index finds the matching body in the parallel list.
            int colIndex = Obstacles.IndexOf(mono);

            if (colIndex >= 0 && ObstaclesBodies[colIndex] != null)
            {
                // Only the body that was hit turns dynamic; an obstacle without one stays put.
                ObstaclesBodies[colIndex].isKinematic = false;
            }

        }
    }
}
