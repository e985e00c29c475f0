// Stand-in for UnityEngine.ParticleSystem and UnityEngine.ParticleSystemJobs (not Unity's code): nothing is drawn
// or simulated over time. A system keeps its module settings, its play state (from Play for its duration, or until
// Stop when it loops) and the particles emitted into it as records; a particle job's Schedule runs Execute at once
// over those records and writes the results back.
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Collections;
using Unity.Jobs;

namespace UnityEngine
{
	public enum ParticleSystemSimulationSpace { Local, World, Custom }
	public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

	public sealed class ParticleSystem : Component
	{
		// Module settings (copied by Instantiate); startRotation is in radians, as in the main module.
		internal ParticleSystemSimulationSpace simulationSpace;
		internal Transform customSimulationSpace;
		internal float startRotationX, startRotationY, startRotationZ;
		internal float startLifetime = 5f, duration = 5f;
		internal bool loop = true;
		internal int maxParticles = 1000;
		/// <summary>
		/// Emission settings are only stored: playing never emits particles here, whereas Unity
		/// keeps emitting at the rate over time while emission is enabled and the system plays.
		/// </summary>
		internal bool emissionEnabled = true, rotationOverLifetimeEnabled;
		internal float rateOverTimeMultiplier = 10f;
		internal Vector3 shapePosition;
		internal float shapeRadius = 1f;
		public uint randomSeed;
		[NonSerialized] bool playing;
		[NonSerialized] float startedAt;
		[NonSerialized] internal List<Particle> particles = new List<Particle>();

		public MainModule main => new MainModule(this);
		public EmissionModule emission => new EmissionModule(this);
		public ShapeModule shape => new ShapeModule(this);
		public RotationOverLifetimeModule rotationOverLifetime => new RotationOverLifetimeModule(this);

		public bool isPlaying => playing && (loop || Time.time - startedAt < duration);
		public int particleCount => particles.Count;
		IEnumerable<ParticleSystem> Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

		public void Play(bool withChildren = true)
		{
			foreach (var ps in Systems(withChildren))
			{
				if (!ps.isPlaying) ps.startedAt = Time.time;
				ps.playing = true;
			}
		}
		/// <summary>
		/// Particles kept after Stop never age in this stub, so IsAlive stays true until they are
		/// cleared by StopEmittingAndClear or replaced by SetParticles. In Unity they die once
		/// their lifetime runs out.
		/// </summary>
		public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
		{
			foreach (var ps in Systems(withChildren))
			{
				ps.playing = false;
				if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) ps.particles.Clear();
			}
		}
		/// <summary>Alive while playing or while any emitted particle is kept.</summary>
		public bool IsAlive(bool withChildren = true) => Systems(withChildren).Any(ps => ps.isPlaying || ps.particles.Count > 0);

		/// <summary>New particles start at the shape's position (in world space when simulated there), at rest, with the start lifetime and rotation.</summary>
		public void Emit(int count) => Emit(new EmitParams(), count);
		/// <summary>
		/// Every particle in one call gets the same position and no velocity. Unity's Emit spreads
		/// them over the shape module's volume and gives them the start speed.
		/// </summary>
		public void Emit(EmitParams emitParams, int count)
		{
			Vector3 at = emitParams.positionSet ? emitParams.position : simulationSpace == ParticleSystemSimulationSpace.World ? transform.TransformPoint(shapePosition) : shapePosition;
			Vector3 rotation = new Vector3(startRotationX, startRotationY, startRotationZ) * Mathf.Rad2Deg;
			for (int i = 0; i < count && particles.Count < maxParticles; i++)
				particles.Add(new Particle { position = at, rotation3D = rotation, startLifetime = startLifetime, remainingLifetime = startLifetime });
		}
		public int GetParticles(Particle[] particles) => GetParticles(particles, particles.Length);
		public int GetParticles(Particle[] particles, int size)
		{
			int n = Math.Min(Math.Min(size, particles.Length), this.particles.Count);
			this.particles.CopyTo(0, particles, 0, n);
			return n;
		}
		public void SetParticles(Particle[] particles, int size) => this.particles = particles.Take(Math.Min(size, maxParticles)).ToList();

		public struct Particle
		{
			public Vector3 position, velocity, rotation3D;
			public float startLifetime, remainingLifetime;
		}

		public struct EmitParams
		{
			internal bool positionSet;
			Vector3 positionValue;
			public Vector3 position { get => positionValue; set { positionValue = value; positionSet = true; } }
		}

		// The module structs hold their system and read and write its settings, as Unity's do.
		public struct MainModule
		{
			readonly ParticleSystem ps;
			internal MainModule(ParticleSystem ps) { this.ps = ps; }
			public ParticleSystemSimulationSpace simulationSpace { get => ps.simulationSpace; set => ps.simulationSpace = value; }
			public Transform customSimulationSpace { get => ps.customSimulationSpace; set => ps.customSimulationSpace = value; }
			public float startRotationX { get => ps.startRotationX; set => ps.startRotationX = value; }
			public float startRotationY { get => ps.startRotationY; set => ps.startRotationY = value; }
			public float startRotationZ { get => ps.startRotationZ; set => ps.startRotationZ = value; }
			public int maxParticles { get => ps.maxParticles; set => ps.maxParticles = value; }
			/// <summary>
			/// Duration can be set at any time here; Unity rejects a new duration while the system
			/// is playing.
			/// </summary>
			public float duration { get => ps.duration; set => ps.duration = value; }
			public bool loop { get => ps.loop; set => ps.loop = value; }
		}
		public struct EmissionModule
		{
			readonly ParticleSystem ps;
			internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
			public bool enabled { get => ps.emissionEnabled; set => ps.emissionEnabled = value; }
			public float rateOverTimeMultiplier { get => ps.rateOverTimeMultiplier; set => ps.rateOverTimeMultiplier = value; }
		}
		public struct ShapeModule
		{
			readonly ParticleSystem ps;
			internal ShapeModule(ParticleSystem ps) { this.ps = ps; }
			public Vector3 position { get => ps.shapePosition; set => ps.shapePosition = value; }
			public float radius { get => ps.shapeRadius; set => ps.shapeRadius = value; }
		}
		public struct RotationOverLifetimeModule
		{
			readonly ParticleSystem ps;
			internal RotationOverLifetimeModule(ParticleSystem ps) { this.ps = ps; }
			public bool enabled { get => ps.rotationOverLifetimeEnabled; set => ps.rotationOverLifetimeEnabled = value; }
		}
	}
}

namespace UnityEngine.ParticleSystemJobs
{
	public interface IJobParticleSystem { void Execute(ParticleSystemJobData jobData); }

	public struct ParticleSystemNativeArray3
	{
		public NativeArray<float> x, y, z;
		public Vector3 this[int index]
		{
			get => new Vector3(x[index], y[index], z[index]);
			set { x[index] = value.x; y[index] = value.y; z[index] = value.z; }
		}
		internal ParticleSystemNativeArray3(IList<Vector3> v)
		{
			x = new NativeArray<float>(v.Select(p => p.x).ToArray(), Allocator.Temp);
			y = new NativeArray<float>(v.Select(p => p.y).ToArray(), Allocator.Temp);
			z = new NativeArray<float>(v.Select(p => p.z).ToArray(), Allocator.Temp);
		}
	}

	/// <summary>The particles as arrays; rotations in radians, aliveTimePercent from 0 (born) to 100 (dead).</summary>
	public struct ParticleSystemJobData
	{
		public int count { get; internal set; }
		public ParticleSystemNativeArray3 positions { get; internal set; }
		public ParticleSystemNativeArray3 rotations { get; internal set; }
		public NativeArray<float> aliveTimePercent { get; internal set; }
		public NativeArray<float> inverseStartLifetimes { get; internal set; }
	}

	public static class IJobParticleSystemExtensions
	{
		/// <summary>Runs Execute now over the system's particles and writes the arrays back into them.</summary>
		public static JobHandle Schedule<T>(this T jobData, ParticleSystem ps, JobHandle dependsOn = default) where T : struct, IJobParticleSystem
		{
			var list = ps.particles;
			var data = new ParticleSystemJobData
			{
				count = list.Count,
				positions = new ParticleSystemNativeArray3(list.Select(p => p.position).ToList()),
				rotations = new ParticleSystemNativeArray3(list.Select(p => p.rotation3D * Mathf.Deg2Rad).ToList()),
				aliveTimePercent = new NativeArray<float>(list.Select(p => p.startLifetime > 0f ? 100f * (1f - p.remainingLifetime / p.startLifetime) : 0f).ToArray(), Allocator.Temp),
				inverseStartLifetimes = new NativeArray<float>(list.Select(p => p.startLifetime > 0f ? 1f / p.startLifetime : 0f).ToArray(), Allocator.Temp),
			};
			// Execute runs on the calling thread before Schedule returns, dependsOn is ignored,
			// and the returned handle is default. Unity instead schedules the job to run with the
			// system's particle update, after dependsOn.
			jobData.Execute(data);
			for (int i = 0; i < list.Count; i++)
			{
				var p = list[i];
				p.position = data.positions[i];
				p.rotation3D = data.rotations[i] * Mathf.Rad2Deg;
				if (data.inverseStartLifetimes[i] > 0f) p.startLifetime = 1f / data.inverseStartLifetimes[i];
				p.remainingLifetime = p.startLifetime * (1f - data.aliveTimePercent[i] / 100f);
				list[i] = p;
			}
			return default;
		}
	}
}
