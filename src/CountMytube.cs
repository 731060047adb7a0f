using UnityEngine;

public class CountMytube : MonoBehaviour
{
    /// <summary>
    /// Set to 1 once the ring is broken, so PlayerController counts it only once.
    /// </summary>
    public int Counted = 0;
}
