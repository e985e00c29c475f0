using UnityEngine;

// The interface sounds, reached through the static UIAM.
public class UIAudiomanager : MonoBehaviour
{
    public static UIAudiomanager UIAM;

    public AudioSource takeParcel;
    public AudioSource mouseover;

    void Awake()
    {
        UIAM = this;
    }
}
