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

    static CustomParticleEmitter Emitter(int seed, float rate = 4f)
    {
        var go = new GameObject("sparks");
        go.SetActive(false);
        var e = go.AddComponent<CustomParticleEmitter>();
        e.ps = go.AddComponent<ParticleSystem>();
        e.randomSeed = seed;
        Engine.Set(e, "emissionsPerSecond", rate);
        Engine.Set(e, "startLifeTimeMin", 1f);
        Engine.Set(e, "startLifeTimeMax", 2f);
        Engine.Set(e, "startSpeedMin", 5f);
        Engine.Set(e, "startSpeedMax", 10f);
        Engine.Set(e, "shapeScale", new Vector3(100, 0, 100));
        Engine.Call(e, "OnValidate");
        go.SetActive(true);
        return e;
    }

    static Vector3[] Particles(CustomParticleEmitter e)
    {
        var p = new ParticleSystem.Particle[e.ps.particleCount];
        e.ps.GetParticles(p);
        return p.Select(x => x.position).ToArray();
    }

    // The particles short of 99% of their life (the dead and the dummies are parked at 99%): place and fraction of life.
    static (Vector3 at, float age)[] Live(CustomParticleEmitter e)
    {
        var p = new ParticleSystem.Particle[e.ps.particleCount];
        e.ps.GetParticles(p);
        return p.Where(x => x.remainingLifetime > 0.011f * x.startLifetime).Select(x => (x.position, 1 - x.remainingLifetime / x.startLifetime)).OrderBy(x => x.position.x).ToArray();
    }

    // Emitters with the same seed fed the same match time show the same particles (a pool of rate x longest life + 1,
    // each placed by its emission's seed); a jump in match time past the longest life rebuilds the pool at the new time.
    [Fact]
    public void SeededEmittersKeepTheSameParticlesWithMatchTime()
    {
        var match = Make<GMData>();
        var emitters = new[] { Emitter(3), Emitter(3), Emitter(4) };
        void Run(int frames)
        {
            for (int f = 0; f < frames; f++)
            {
                match.UpdateMatchTime(match.matchTime + 0.02f);
                Engine.RunFrames(1);
                foreach (var e in emitters) Engine.Call(e, "OnParticleUpdateJobScheduled");
            }
        }
        Run(200);
        Assert.All(emitters, e => Assert.Equal(9, e.ps.particleCount));
        Assert.Equal(Particles(emitters[0]), Particles(emitters[1]));
        Assert.NotEqual(Particles(emitters[0]), Particles(emitters[2]));
        Assert.Equal(match.matchTime, emitters[0].time, 3);
        Assert.Contains(Particles(emitters[0]), p => p.x != 0 && Mathf.Abs(p.x) < 80);

        // A small slip is taken up; a jump of 30 s starts over from two seconds before the new time.
        match.UpdateMatchTime(match.matchTime + 30f);
        Run(1);
        Assert.Equal(match.matchTime, emitters[0].time, 3);
        Assert.Equal(Particles(emitters[0]), Particles(emitters[1]));

        // At 3 a second, one run on uneven frames and one joining late (rebuilt from match time) show the live particles,
        // places and ages, of one run on every frame.
        var along = new[] { Emitter(5, 3f), Emitter(5, 3f) };
        for (int f = 0; f < 300; f++)
        {
            match.UpdateMatchTime(match.matchTime + 0.02f);
            along[1].enabled = f % 3 != 1 && f % 7 != 2;
            Engine.RunFrames(1);
            foreach (var e in along.Where(e => e.enabled)) Engine.Call(e, "OnParticleUpdateJobScheduled");
        }
        var late = Emitter(5, 3f);
        Engine.RunFrames(1);
        Engine.Call(late, "OnParticleUpdateJobScheduled");
        var want = Live(along[0]);
        Assert.True(want.Length >= 3);
        foreach (var got in new[] { Live(along[1]), Live(late) })
        {
            Assert.Equal(want.Length, got.Length);
            Assert.All(want.Zip(got), w => Assert.True(Vector3.Distance(w.First.at, w.Second.at) < 0.01f && Mathf.Abs(w.First.age - w.Second.age) < 0.001f));
        }
        Assert.Empty(Engine.Exceptions);
    }

    // A hit's explosion plays where the shell struck and moves with the ship it hit until its particles end.
    [Fact]
    public void ExplosionFollowsTheStruckShipUntilItsParticlesEnd()
    {
        var puff = Object.Instantiate(Prefabs.Parts()[Prefabs.Cannon].GetComponent<cubeProps>().battlePF.GetComponent<fixedCannon>().pArray[0].hitPuff);
        var ps = puff.GetComponent<ParticleSystem>();
        puff.gameObject.SetActive(false);
        var ship = new GameObject("ship").transform;
        ship.position = new Vector3(100, 50, 0);
        ship.rotation = Quaternion.Euler(0, 90, 0);

        puff.Detonate(new Vector3(102, 51, 3), Quaternion.identity, ship);
        Assert.True(puff.gameObject.activeSelf && ps.isPlaying);
        ship.position += new Vector3(10, 0, 0);
        ship.rotation = Quaternion.Euler(0, 180, 0);
        Engine.RunFrames(1);
        Assert.True(Vector3.Distance(new Vector3(113, 51, -2), puff.transform.position) < 0.01f);

        Engine.RunUntil(() => !puff.gameObject.activeSelf, 100);
        Assert.False(ps.isPlaying);
        Assert.Equal(1f, Time.time, 3);
        puff.Detonate(new Vector3(5, 6, 7), Quaternion.identity, null);
        Engine.RunFrames(1);
        Assert.Equal(new Vector3(5, 6, 7), puff.transform.position);
    }

    // The water fog on the camera: the ocean camera's depth as its mask, the depth under the sea (at least its minimum),
    // the day's water colour, the waves' phase and the view's corner rays, drawn from the frame into the target.
    [Fact]
    public void WaterFogGetsTheCameraDepthAndTheDaysColour()
    {
        // Without match data (a camera outside a match) the effect turns itself off, so no frame is drawn through it.
        var bare = new GameObject("hangar eye", typeof(Camera)).AddComponent<DepthBuffToWorldPosDemo>();
        Engine.RunFrames(1);
        Assert.False(bare.enabled);
        var gm = Make<GMData>();
        gm.oceanCam = Make<Camera>("ocean");
        gm.oceanCam.targetTexture = new RenderTexture(64, 64, 16);
        var go = new GameObject("eye");
        go.SetActive(false);
        go.AddComponent<Camera>().farClipPlane = 1000;
        var fog = go.AddComponent<DepthBuffToWorldPosDemo>();
        fog.fogShader = Shader.Find("Water Fog");
        Color day = new Color(0, 1, 1), night = new Color(0, 0, 0.2f);
        Engine.Set(fog, "waterColor", day);
        Engine.Set(fog, "waterColorNight", night);
        go.SetActive(true);
        Engine.RunFrames(10);
        var m = (Material)Engine.Get(fog, "fogMaterial");
        Assert.Same(gm.oceanCam.targetTexture, m.GetTexture("_DepthMask"));

        RenderTexture frame = new RenderTexture(64, 64, 0), target = new RenderTexture(64, 64, 0);
        foreach (float y in new[] { -30f, 20f })
        {
            go.transform.position = new Vector3(0, y, 0);
            Engine.Call(fog, "OnRenderImage", frame, target);
            Assert.Equal(y < 0 ? 30f : 0.5f, m.GetFloat("_Depth"));
        }
        gm.SetTimeOfDay(0.5f);
        Engine.Call(fog, "OnRenderImage", frame, target);
        Assert.Equal(0.5f, m.GetColor("_Color").g, 3);
        Assert.Equal(0.6f, m.GetColor("_Color").b, 3);
        Assert.Equal((gm.waterTime, -1000f), (m.GetFloat("_Phase"), m.GetFloat("_FarPixels")));
        Assert.Same(frame, m.GetTexture("_MainTex"));
        Assert.Same(target, RenderTexture.active);
        // Corner rays top left, top right, bottom right, bottom left, reaching the far plane.
        Matrix4x4 corners = m.GetMatrix("_FrustumCornersWS");
        Assert.Equal(new[] { -1, 1, 1, -1 }, Enumerable.Range(0, 4).Select(r => System.Math.Sign(corners[r, 0])));
        Assert.Equal(new[] { 1, 1, -1, -1 }, Enumerable.Range(0, 4).Select(r => System.Math.Sign(corners[r, 1])));
        Assert.All(Enumerable.Range(0, 4), r => Assert.True(corners[r, 2] > 900));
    }

    // A body moved in the fixed step is shown at the pose of the step before, and each step starts from its true pose.
    [Fact]
    public void InterpolatedBodyShowsThePoseOfTheStepBefore()
    {
        var go = new GameObject("drone");
        go.SetActive(false);
        go.AddComponent<InterpolatedTransform>();
        go.AddComponent<Stepper>();
        go.AddComponent<InterpolatedTransformUpdater>();
        go.SetActive(true);

        Engine.RunFrames(5);
        Assert.Equal(4, go.transform.position.x, 3);
        Engine.RunFrames(1);
        Assert.Equal(5, go.transform.position.x, 3);
    }
}

public class Stepper : MonoBehaviour
{
    void FixedUpdate() => transform.position += Vector3.right;
}
