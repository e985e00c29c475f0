using UnityEngine;

// The captain marker on a lobby PlayerBlock.
public class CaptainButton : MonoBehaviour
{
}
