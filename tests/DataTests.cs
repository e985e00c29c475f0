/*
 * Runs the game's data helpers against the per-test folders that EngineTest creates. Player lists
 * are saved as JSON and merged back from every matching file, a folder check logs paths with their
 * MD5, a map is looked up through registered resources, and a particle sheet is baked to PNG. Each
 * test calls its helper once and then checks the files on disk, the returned objects, or the order
 * of Engine.Logs. PngAlpha parses just enough of the PNG to read the alpha channel of the baked
 * image.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class DataTests : EngineTest
{
    [Fact]
    public void PlayerListIsSavedAsJsonAndReadBack()
    {
        var list = new PlayerList();
        // This id is above 2^53, so it only round-trips if the JSON keeps it as a 64-bit integer;
        // a double would change its last digits.
        list.users.Add(new PlayerList.UserRecord { recordedUnderAlias = "ann", steamID = 76561198000000002 });
        list.users.Add(new PlayerList.UserRecord { recordedUnderAlias = "bob", steamID = 7 });
        ListSerializer.SaveList(list, "muted", "mutes");

        // GetLists takes an extension rather than a file name. The broken.muted file in the next
        // test is read through the same call.
        var read = ListSerializer.GetLists("muted");

        Assert.Equal(new[] { "ann", "bob" }, read.users.Select(u => u.recordedUnderAlias));
        Assert.Equal(76561198000000002UL, read.users[0].steamID);
    }

    [Fact]
    public void ListsMergeAcrossFilesAndSkipAMalformedOne()
    {
        var a = new PlayerList();
        a.users.Add(new PlayerList.UserRecord { recordedUnderAlias = "ann", steamID = 1 });
        ListSerializer.SaveList(a, "muted", "one");
        ListSerializer.SaveList(a, "muted", "two");
        string broken = Path.Combine(Application.persistentDataPath, "broken.muted");
        // Malformed file in the same folder with the same extension. Loading it must log a message
        // and carry on.
        File.WriteAllText(broken, "{ not json");

        var read = ListSerializer.GetLists("muted");

        // Both files hold "ann", and the merge keeps each copy, so two records come back rather
        // than one.
        Assert.Equal(2, read.users.Count);
        Assert.Contains("Failed to load list at " + broken, Engine.Logs);
        // An extension with no files still gives a list object whose users list is empty.
        Assert.Empty(ListSerializer.GetLists("none").users);
    }

    [Fact]
    public void VerifyFilesLogsEachFileWithItsMd5()
    {
        string dir = Path.Combine(folder, "verify");
        Directory.CreateDirectory(Path.Combine(dir, "sub"));
        File.WriteAllText(Path.Combine(dir, "a.txt"), "abc");
        File.WriteAllText(Path.Combine(dir, "b.txt"), "");
        // The file inside a subfolder should produce no log line at all.
        File.WriteAllText(Path.Combine(dir, "sub", "c.txt"), "skipped");

        CodeSerializer.VerifyFiles(dir);

        Assert.Equal(dir, Engine.Logs[0]);
        int a = Engine.Logs.IndexOf(Path.Combine(dir, "a.txt"));
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Engine.Logs[a + 1]);
        int b = Engine.Logs.IndexOf(Path.Combine(dir, "b.txt"));
        Assert.Equal("d41d8cd98f00b204e9800998ecf8427e", Engine.Logs[b + 1]);
        // Five lines: the folder, then each top-level file's path followed by its hash as
        // lowercase hex (1 + 2 × 2). Nothing is logged for sub or c.txt.
        Assert.Equal(5, Engine.Logs.Count);
    }

    [Fact]
    public void MapCollectionLoadsTheMapByItsResourcePath()
    {
        var map = Engine.Prefab("Sky Harbour");
        Engine.RegisterResource("maps/harbour", map);
        var maps = new MapCollection { mapNames = new[] { "maps/missing", "maps/harbour" } };

        // GetMap(i) loads the resource named by mapNames[i]. Index 1 is the registered path, and
        // index 0 names nothing, so it gives null.
        Assert.Same(map, maps.GetMap(1));
        Assert.Null(maps.GetMap(0));
    }

    [Fact]
    public void ParticleGeneratorBakesAFadingSheetToPng()
    {
        Directory.CreateDirectory(Path.Combine(Application.dataPath, "images", "Particles"));
        var gen = Make<ParticleGenerator>();
        gen.StartTex = new Texture2D(8, 8);
        gen.r = gen.gameObject.AddComponent<MeshRenderer>();
        gen.r.sharedMaterial = new Material(Shader.Find("Standard"));
        gen.vignetteCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.7f, 1));
        gen.decayCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        gen.noiseScale = 3;
        gen.SheetName = "smoke";

        gen.FillWithNoise();
        gen.Generate();

        byte[] png = File.ReadAllBytes(Path.Combine(Application.dataPath, "images", "Particles", "smoke.png"));
        // The starting texture ends up as the material's main texture.
        Assert.Same(gen.StartTex, gen.r.sharedMaterial.GetTexture("_MainTex"));
        // The sheet is 4x4 tiles of 8 pixels; frame i sits at tile row i/4, column i%4 and fades more than the one before.
        byte[,] alpha = PngAlpha(png, 32);
        // Sums the 64 alpha values of each 8×8 tile. For example, frame 5 is tile row 1, column 1,
        // which covers pixel rows 8–15 and columns 8–15.
        var sums = Enumerable.Range(0, 16).Select(i => Enumerable.Range(0, 64).Sum(p => alpha[i / 4 * 8 + p / 8, i % 4 * 8 + p % 8])).ToArray();
        Assert.True(sums[0] > sums[15]);
        // Each frame's alpha sum is no larger than the one before it.
        Assert.True(sums.Zip(sums.Skip(1), (a, b) => a >= b).All(x => x));
    }

    /// <summary>Alpha of an 8-bit RGBA PNG written without row filters, rows top first.</summary>
    static byte[,] PngAlpha(byte[] png, int size)
    {
        var idat = new MemoryStream();
        // Skips the 8-byte signature. Each chunk is a 4-byte big-endian length, a 4-byte type, the
        // data and a 4-byte CRC, so the next chunk starts 12 + len bytes later.
        for (int at = 8; at < png.Length;)
        {
            int len = png[at] << 24 | png[at + 1] << 16 | png[at + 2] << 8 | png[at + 3];
            if (System.Text.Encoding.ASCII.GetString(png, at + 4, 4) == "IDAT") idat.Write(png, at + 8, len);
            at += 12 + len;
        }
        idat.Position = 0;
        var raw = new MemoryStream();
        // The IDAT data from all chunks together forms one zlib stream.
        new System.IO.Compression.ZLibStream(idat, System.IO.Compression.CompressionMode.Decompress).CopyTo(raw);
        byte[] bytes = raw.ToArray();
        var alpha = new byte[size, size];
        for (int r = 0; r < size; r++)
            for (int c = 0; c < size; c++) alpha[r, c] = bytes[r * (size * 4 + 1) + 1 + c * 4 + 3];
        return alpha;
    }
}
