/*
 * A MonoBehaviour whose Start and Update methods have empty bodies, so attaching it adds no
 * behaviour.
 */
using UnityEngine;

public class NewStereoscopicVision : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
