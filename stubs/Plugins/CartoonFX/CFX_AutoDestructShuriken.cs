// Stand-in for CFX_AutoDestructShuriken of the Cartoon FX particle-effects pack: once none of the
// ParticleSystems on its GameObject (or below it) is alive any more, it destroys the GameObject, or only
// deactivates it when OnlyDeactivate is set.
using UnityEngine;

public class CFX_AutoDestructShuriken : MonoBehaviour
{
    public bool OnlyDeactivate;

    void Update()
    {
        foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
        {
            if (system.IsAlive())
                return;
        }

        if (OnlyDeactivate)
            gameObject.SetActive(false);
        else
            Destroy(gameObject);
    }
}
