using UnityEngine;

// Marks an island's navigation net for its cell.
public class NavNetManager : MonoBehaviour
{
}
