using UnityEngine;

/// <summary>
/// Marks a collider that belongs to another object's shipPart, so hits on it count for that part.
/// </summary>
public class subPart : MonoBehaviour
{
    public GameObject rootPart;
}
