/*
 * Builds particle textures. FillWithNoise writes layered Perlin noise into StartTex and shows it
 * on a renderer. Generate fades copies of StartTex into sixteen frames, lays them out on a 4x4
 * sheet and saves it as a PNG. WhiteToTrans turns gray levels into white with alpha. The buffer c
 * and the field size are shared, so CopyToSheet uses the size last set by FilterTexture or
 * FillWithNoise.
 */
using UnityEngine;
using System.IO;

public class ParticleGenerator : MonoBehaviour
{
    public Texture2D TargetSheet;
    public Texture2D StartTex;
    public MeshRenderer r;
    public AnimationCurve vignetteCurve;
    public AnimationCurve decayCurve;

    public string SheetName;

    Color[] c;

    int size;

    public float noiseScale;
    public float off;
    [Range(0, 1)]
    public float cutToBlack;

    public void FillWithNoise()
    {
        size = StartTex.width;
        StartTex.filterMode = FilterMode.Trilinear;
        StartTex.wrapMode = TextureWrapMode.Repeat;
        c = new Color[size * size];
        int pos = 0;
        for (int i = 0; i < size; i++)
        {
            for (int k = 0; k < size; k++)
            {
                pos = i * size + k;
                c[pos] = Color.white * Mathf.PerlinNoise((float)i / (float)size * noiseScale, (float)k / (float)size * noiseScale);
                c[pos].a = 1;
            }
        }
        for (int i = 0; i < size; i++)
        {
            for (int k = 0; k < size; k++)
            {
                pos = i * size + k;
                // Multiplying by a second noise sample shifted by off gives a darker, more broken
                // pattern than either layer alone. Alpha is reset to 1 because the multiply scaled
                // it too.
                c[pos] *= Mathf.PerlinNoise((float)i / (float)size * noiseScale + off, (float)k / (float)size * noiseScale + off);
                c[pos].a = 1;
            }
        }
        StartTex.SetPixels(c);
        StartTex.wrapMode = TextureWrapMode.Repeat;
        StartTex.Apply();
        r.sharedMaterial.SetTexture("_MainTex", StartTex);
    }

    public void FilterTexture(Texture2D tex)
    {
        c = tex.GetPixels();
        size = tex.width;
        float distFromCenter, value;

        for (int i = 0; i < c.Length; i++)
        {
            // This is the pixel's distance from the center divided by about the diagonal. For size
            // 64, the corner pixel gives 45.3/90.2, about 0.5, and the center gives 0.
            distFromCenter = new Vector2(i % size - size / 2, i / size - size/2).magnitude / (size * 1.41f);

            // A curve value of 0 keeps 2.5 times the source alpha and a value of 1 removes it.
            // cutToBlack then lowers every pixel by the same amount.
            value = Mathf.Lerp(c[i].a * 2.5f, 0, vignetteCurve.Evaluate(distFromCenter));
            value -= cutToBlack;
            c[i].a = value;
            c[i].r = 1;
            c[i].g = 1;
            c[i].b = 1;
        }


        tex.SetPixels(c);
        tex.Apply();
    }

    public void WhiteToTrans(Texture2D tex)
    {
        c = tex.GetPixels();


        for (int i = 0; i < c.Length; i++)
        {
            c[i].a = 1 - c[i].r;
            c[i].r = 1;
            c[i].g = 1;
            c[i].b = 1;
        }

        tex.SetPixels(c);
        tex.Apply();

        var bytes = tex.EncodeToPNG();
        File.WriteAllBytes(Application.dataPath + "/images/Particles/" + SheetName + ".png", bytes);
    }

    public void CopyToSheet(int x, int y, Texture2D tex, Texture2D targ)
    {
        c = tex.GetPixels();

        for (int i = 0; i < c.Length; i++)
        {
            // Source row i/size becomes the target x coordinate, so each tile is transposed as it
            // is placed.
            targ.SetPixel(i/size + x * size, i%size + y * size, c[i]);
        }
        targ.Apply();
    }

    public void Generate()
    {
        Texture2D tmpTex = new Texture2D(StartTex.width, StartTex.height);
        Texture2D output = new Texture2D(StartTex.width*4, StartTex.height*4); 

        for (int i = 0; i < 16; i++)
        {
            // Frames 0 to 15 sample the curve from 0 to 15/16, so the last frame never reads its
            // endpoint.
            cutToBlack = decayCurve.Evaluate(i / 16f);
            tmpTex.SetPixels(StartTex.GetPixels());
            tmpTex.Apply();
            FilterTexture(tmpTex);
            CopyToSheet(i/4, i % 4, tmpTex, output);
        }

        c = output.GetPixels();
        Color[] d = new Color[c.Length];
        for(int i = 0; i < c.Length; i++)
        {
            // Rotates the sheet, indexing it as a square of width. Column col of row row moves to
            // row width-1-col, column row. With width 4, index 1 (col 1, row 0) lands at index 8
            // (row 2, col 0).
            d[(output.width - 1 - i%output.width) * output.width + i/output.width] = c[i];
        }
        output.SetPixels(d);
        output.Apply();

        var bytes = output.EncodeToPNG();
        File.WriteAllBytes(Application.dataPath + "/images/Particles/" + SheetName + ".png", bytes);
        DestroyImmediate(tmpTex);
        DestroyImmediate(output);
    }
}
