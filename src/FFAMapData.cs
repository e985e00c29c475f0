/*
 * Prepares the scene for this map: it places the water at sea level, spawns the cell manager at
 * the origin, then applies the lighting data to the main light, the water shader and reflection,
 * the ambient colors and the fog.
 */
using UnityEngine;

public class FFAMapData : MapData
{
    public Vector2Int[] spawnCells;

    public GameObject cellManager;
    public override void BuildMap() {

        GMData.GMDataScript.waterBase.transform.position = Vector3.up * layercakeData.seaLevel;
        Instantiate(cellManager, Vector3.zero, Quaternion.identity);

        // Only the x euler angle is replaced, so the light keeps its current y and z orientation.
        Vector3 eulerA = GMData.GMDataScript.mainLight.transform.eulerAngles;
        eulerA.x = lightingData.sunAngle;
        GMData.GMDataScript.mainLight.transform.eulerAngles = eulerA;
        GMData.GMDataScript.mainLight.color = lightingData.lightColor;
        GMData.GMDataScript.mainLight.intensity = lightingData.ambientIntensity;

        // eulerA is reused for the light's forward direction, with y forced to -1.3 before it goes
        // to the water shader.
        eulerA = GMData.GMDataScript.mainLight.transform.forward;
        eulerA.y = -1.3f;
        GMData.GMDataScript.waterBase.sharedMaterial.SetVector("_WorldLightDir", eulerA);
        GMData.GMDataScript.waterBase.GetComponent<UnityStandardAssets.Water.PlanarReflection>().clearColor = lightingData.fogColor;

        RenderSettings.ambientSkyColor = lightingData.skyColor;
        RenderSettings.ambientEquatorColor = lightingData.equatorColor;
        RenderSettings.ambientGroundColor = lightingData.groundColor;
        RenderSettings.fogStartDistance = lightingData.fogStart;
        RenderSettings.fogEndDistance = lightingData.fogEnd;
        RenderSettings.fogColor = lightingData.fogColor;
    }
}
