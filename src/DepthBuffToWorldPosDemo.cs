/*
 * Applies an underwater fog image effect. Each frame it builds the camera's four corner rays, each
 * reaching the far plane, in world space. It passes these rays to the fog material together with
 * the camera position, the sea level, the depth below it and the water colours. A custom quad blit
 * then draws the effect, and each vertex's z holds the matrix row of its corner.
 */
using Steamworks;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

[RequireComponent(typeof(Camera))]
public class DepthBuffToWorldPosDemo : PostEffectsBase
{


    /// <summary>
    /// Lower bound for the _Depth value sent each frame.
    /// </summary>
    [SerializeField] private float minDepth = 0.5f;
    [SerializeField] private bool  excludeFarPixels = false;
    [SerializeField] private Color waterColor, waterColorNight, deepWaterColor;

    public Shader fogShader = null;
    private Material fogMaterial = null;

    Texture2D depthMaskTex;

    /// <summary>
    /// The material is only created when GMData exists. Without it the effect switches itself off, so
    /// OnRenderImage, which uses GMData and the material unchecked, is not called.
    /// </summary>
    protected override void Start()
    {
		base.Start ();
        if (GMData.GMDataScript) {
            fogMaterial = CheckShaderAndCreateMaterial(fogShader, fogMaterial);
            // The depth mask comes from the ocean camera's render target.
            fogMaterial.SetTexture("_DepthMask", GMData.GMDataScript.oceanCam.targetTexture);
        } else {
            enabled = false;
        }
        
    }

    public override bool CheckResources()
    {
        // CheckSupport(true) asks for depth texture support. When the platform lacks support, the
        // effect reports it and switches itself off.
        CheckSupport(true);

        if (!isSupported)
            ReportAutoDisable();
        return isSupported;
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // Sea level is queried at the camera's own position.
        float seaLevel = GMData.GMDataScript.GetSeaLevel(transform.position);

        //   Hack hack hack
        Camera camera = GetComponent<Camera>();

        Transform camtr = camera.transform;
        float camNear = camera.nearClipPlane;
        float camFar = camera.farClipPlane;
        float camFov = camera.fieldOfView;
        float camAspect = camera.aspect;

        Matrix4x4 frustumCorners = Matrix4x4.identity;

        float fovWHalf = camFov * 0.5f;

        // These are the half-extents of the near plane: the height is near times tan(fov/2), and
        // the width scales the height by the aspect. For example, fov 60, near 1 and aspect 2 give
        // about 0.577 up and 1.155 right.
        Vector3 toRight = camtr.right * camNear * Mathf.Tan(fovWHalf * Mathf.Deg2Rad) * camAspect;
        Vector3 toTop = camtr.up * camNear * Mathf.Tan(fovWHalf * Mathf.Deg2Rad);

        Vector3 topLeft = (camtr.forward * camNear - toRight + toTop);
        // Scaling the near-plane corner length by far/near stretches each ray to the far plane.
        // All four corners have equal length, so topLeft's value serves every ray.
        float camScale = topLeft.magnitude * camFar / camNear;

        topLeft.Normalize();
        topLeft *= camScale;

        Vector3 topRight = (camtr.forward * camNear + toRight + toTop);
        topRight.Normalize();
        topRight *= camScale;

        Vector3 bottomRight = (camtr.forward * camNear + toRight - toTop);
        bottomRight.Normalize();
        bottomRight *= camScale;

        Vector3 bottomLeft = (camtr.forward * camNear - toRight - toTop);
        bottomLeft.Normalize();
        bottomLeft *= camScale;

        frustumCorners.SetRow(0, topLeft);
        frustumCorners.SetRow(1, topRight);
        frustumCorners.SetRow(2, bottomRight);
        frustumCorners.SetRow(3, bottomLeft);

        var camPos = camtr.position;

        fogMaterial.SetMatrix("_FrustumCornersWS", frustumCorners);
        fogMaterial.SetVector("_CameraWS", camPos);
        //   pass parameters
        //   Excludes far pixels from radial fog computation if true
        fogMaterial.SetFloat("_FarPixels", (excludeFarPixels)? 0 : -1000);
        fogMaterial.SetFloat("_SeaLevel", seaLevel);
        // Depth below sea level, clamped to the range minDepth to 1000. For example, sea level 10
        // with the camera at 4 gives 6, and a camera above the water gives minDepth.
        fogMaterial.SetFloat("_Depth", Mathf.Clamp(seaLevel - transform.position.y, minDepth, 1000));
        // Lerp clamps nightLevel, so 0 gives the night colour and 1 gives the day colour.
        fogMaterial.SetColor("_Color", Color.Lerp(waterColorNight, waterColor, GMData.GMDataScript.nightLevel));
        fogMaterial.SetColor("_DeepColor", deepWaterColor);
        fogMaterial.SetFloat("_Phase", GMData.GMDataScript.waterTime);
        //   dirty trick to skip traditional shader code for postEffects, we still need to "copy" pixels
        //   from _MainTex source render target to destination := 0

        int passNr = 0;

        CustomGraphicsBlit(source, destination, fogMaterial, passNr);
    }

    static private void CustomGraphicsBlit(RenderTexture source, RenderTexture dest, Material fxMaterial, int passNr)
    {
        // Drawing by hand instead of with Graphics.Blit lets each vertex carry its own z value.
        RenderTexture.active = dest;

        fxMaterial.SetTexture("_MainTex", source);
        GL.PushMatrix();
        // LoadOrtho maps 0..1 to the full target, so the quad covers the whole screen.
        GL.LoadOrtho();

        fxMaterial.SetPass(passNr);
        GL.Begin(GL.QUADS);

        // Texture coordinates from 0 to 1 read the whole source. Each z equals the frustumCorners
        // row of its corner, for example top left at z 0 and row 0.
        GL.MultiTexCoord2(0, 0.0f, 0.0f);
        GL.Vertex3(0.0f, 0.0f, 3.0f); // BL

        GL.MultiTexCoord2(0, 1.0f, 0.0f);
        GL.Vertex3(1.0f, 0.0f, 2.0f); // BR

        GL.MultiTexCoord2(0, 1.0f, 1.0f);
        GL.Vertex3(1.0f, 1.0f, 1.0f); // TR

        GL.MultiTexCoord2(0, 0.0f, 1.0f);
        GL.Vertex3(0.0f, 1.0f, 0.0f); // TL

        GL.End();
        GL.PopMatrix();
    }

}
