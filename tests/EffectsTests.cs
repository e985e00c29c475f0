using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class EffectsTests : EngineTest
{
    [Fact]
    public void VortexSpinsAtItsSpeedAroundLocalY()
    {
        var vortex = Make<PSVortex>();
        Engine.Set(vortex, "speed", 90f);
        vortex.transform.localRotation = Quaternion.Euler(90, 0, 0);

        Engine.RunFrames(50);

        Assert.True(Quaternion.Angle(Quaternion.Euler(90, 0, 0) * Quaternion.Euler(0, 90, 0), vortex.transform.localRotation) < 0.1f);
    }

    [Fact]
    public void PrefabListRollsEachEntryOnItsOwn()
    {
        var list = Make<RandomPrefabList>();
        var always = new[] { Engine.Prefab("rock"), Engine.Prefab("stone") };
        list.prefabs = new[]
        {
            new RandomPrefabList.DrawablePrefab { prefabs = always, spawnChance = 1 },
            new RandomPrefabList.DrawablePrefab { prefabs = new[] { Engine.Prefab("gold") }, spawnChance = 0.5f },
            new RandomPrefabList.DrawablePrefab { prefabs = new[] { Engine.Prefab("never") }, spawnChance = -1 },
        };
        var parent = new GameObject("island").transform;

        int gold = 0;
        for (int i = 0; i < 200; i++)
        {
            var drawn = list.DrawFromList(parent);
            Assert.Contains(drawn[0].name, new[] { "rock(Clone)", "stone(Clone)" });
            Assert.All(drawn, d => Assert.Same(parent, d.transform.parent));
            Assert.DoesNotContain(drawn, d => d.name == "never(Clone)");
            gold += drawn.Count(d => d.name == "gold(Clone)");
        }
        Assert.InRange(gold, 60, 140);
    }

    [Fact]
    public void BlurStartsAtZeroOnItsOwnMaterial()
    {
        var shared = new Material(Shader.Find("Blur"));
        shared.SetFloat("_blurSizeXY", 3);
        var go = new GameObject("blur plane");
        go.AddComponent<MeshRenderer>().sharedMaterial = shared;
        go.AddComponent<BlurControl>();

        Engine.RunFrames(1);

        Assert.Equal(0, go.GetComponent<Renderer>().material.GetFloat("_blurSizeXY"));
        Assert.Equal(3, shared.GetFloat("_blurSizeXY"));
    }

    [Fact]
    public void WheelSpinsUpWithTheArrowAndShowsClampedMotion()
    {
        var go = new GameObject("wheel");
        go.SetActive(false);
        var body = go.AddComponent<Rigidbody>();
        body.useGravity = false;
        var wheel = go.AddComponent<ExampleWheelController>();
        wheel.acceleration = 50;
        wheel.motionVectorRenderer = go.AddComponent<MeshRenderer>();
        wheel.motionVectorRenderer.sharedMaterial = new Material(Shader.Find("Wheel"));
        go.SetActive(true);

        Input.SetKey(KeyCode.UpArrow, true);
        Engine.RunFrames(10);
        Assert.True(body.angularVelocity.x < -5);
        Assert.Equal(100, body.maxAngularVelocity);
        Assert.Equal(Mathf.Clamp(-body.angularVelocity.x / 100f, -0.25f, 0.25f), wheel.motionVectorRenderer.material.GetFloat("_MotionAmount"), 2);

        Engine.RunFrames(100);
        Assert.Equal(0.25f, wheel.motionVectorRenderer.material.GetFloat("_MotionAmount"));

        Input.SetKey(KeyCode.UpArrow, false);
        Input.SetKey(KeyCode.DownArrow, true);
        float before = body.angularVelocity.x;
        Engine.RunFrames(5);
        Assert.True(body.angularVelocity.x > before);
    }

    [Fact]
    public void SceneGuardKeepsItselfOnlyInScenesTwoAndThree()
    {
        GameObject guard = null;
        for (int scene = 1; scene <= 4; scene++)
            Engine.RegisterScene(scene, "scene" + scene, () => guard = new GameObject("guard", typeof(fuckingKillYourself)));

        foreach (int scene in new[] { 1, 2, 3, 4 })
        {
            SceneManager.LoadScene(scene);
            Engine.RunFrames(1);
            Assert.Equal(scene == 2 || scene == 3, (bool)guard);
        }
        Assert.Contains("ran", Engine.Logs);
    }
}
