using System;
using UnityEngine;

// A map's settings: its sea level and light, what the lobby allows on it, and how it is built into the match.
public class MapData : MonoBehaviour
{
    public enum Weather { clear, rain, snowy, heavySnow }

    [Serializable]
    public class LightingData
    {
        public float sunAngle = 50f;
        public Color lightColor = Color.white;
        public float ambientIntensity = 1f;
        public Color fogColor = Color.grey, skyColor = Color.white, equatorColor = Color.grey, groundColor = Color.grey;
        public float fogStart = 0f, fogEnd = 3000f;
    }

    [Serializable]
    public class LayercakeData
    {
        public float seaLevel;
    }

    public LightingData lightingData = new LightingData();
    public LayercakeData layercakeData = new LayercakeData();
    public bool captainInProgress = true, allowWaterCraft = true, allowLandships = true;

    // Maps without a build of their own only set the sea level.
    public virtual void BuildMap()
    {
        GMData.GMDataScript.waterBase.transform.position = Vector3.up * layercakeData.seaLevel;
    }
}
