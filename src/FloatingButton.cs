using UnityEngine;

// A world-space prompt floating over a part (the recon pod hides its own when the part dies).
public class FloatingButton : MonoBehaviour
{
}
