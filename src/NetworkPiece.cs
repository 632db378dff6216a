using UnityEngine;

/// <summary>
/// Marks a circuit piece with its place in the circuit, the same number on every peer.
/// </summary>
public class NetworkPiece : MonoBehaviour
{
    public int NetworkIndex;
}
