/*
 * Holds a text note that MapCasting shows while the map cursor hovers the object.
 */
using UnityEngine;

public class Note : MonoBehaviour
{
    public string note = string.Empty;
}
