/*
 * Photographs each prefab in parts in turn. TakePictures spawns it at the origin, scales it, moves
 * the camera onto its renderer bounds, saves a PNG through Screenshot and destroys it.
 * partsToShoot is filled in Start, so a call before Start shoots nothing.
 */
using UnityEngine;
using System.IO;

public class pictureTaker : MonoBehaviour
{
    [SerializeField] private Camera cam;
    public Vector3 camOffset;
    public GameObject[] parts;
    int partsToShoot;
    public int imageSize;
    public string ScreenshotName;

    void Start()
    {
        partsToShoot = parts.Length;
    }
    public void Screenshot(string path) {
        Texture2D tex = new Texture2D(imageSize, imageSize, TextureFormat.ARGB32, false);
        cam.Render();
        RenderTexture.active = cam.activeTexture;
        // Reads a square the size of the camera's pixel height from its target into the imageSize
        // texture.
        tex.ReadPixels(new Rect(0, 0, cam.pixelHeight, cam.pixelHeight), 0, 0);
        tex.Apply();
        RenderTexture.active = null;

        var bytes = tex.EncodeToPNG();
        DestroyImmediate(tex);
        File.WriteAllBytes(Application.dataPath + "/images/parts/" + path + ".png", bytes);
    }

    public void TakePicture()
    {
        Screenshot(ScreenshotName);
    }

    public void TakePictures()
    {
        for (int i = 0; i < partsToShoot; i++) {
            GameObject part = Instantiate(parts[i], Vector3.zero, parts[i].transform.rotation);

            cubeProps props = part.GetComponent<cubeProps>();
            if (props)
            {
                // Cube parts are scaled to five times their handScale, and their connection faces
                // are hidden for the shot.
                float scaleValue = props.handScale * 5;
                props.connectionFaces?.SetActive(false);
                part.transform.localScale = new Vector3(scaleValue, scaleValue, scaleValue);
            }
            else
            {
                if ((part.GetComponent<toolBase>().toolID == 1) | (part.GetComponent<toolBase>().toolID == 4))
                {
                    part.transform.localScale = 0.7f * Vector3.one;
                }
                else
                {
                    part.transform.localScale = Vector3.one;
                }
            }

            // A default Bounds is a zero-size box at the world origin, so without a root renderer
            // the framed box also spans the origin.
            Bounds bounds = new Bounds();

            if (part.GetComponent<Renderer>() != null)
            {
                bounds = part.GetComponent<Renderer>().bounds;
            }
            
            foreach (Renderer childRenderer in part.GetComponentsInChildren<Renderer>())
            {
                bounds.Encapsulate(childRenderer.bounds);
            }
            // Only the camera's position changes, so every part is seen from the same offset from
            // its box center.
            cam.transform.position = bounds.center + camOffset;

            string screenshotName;
            if (part.GetComponent<cubeProps>() != null)
            {
                screenshotName = part.GetComponent<cubeProps>().cubeName;
            }
            else
            {
                screenshotName = "Part-" + i;
            }
            Screenshot(screenshotName);

            DestroyImmediate(part);
        }

        print("done");
    }

}
