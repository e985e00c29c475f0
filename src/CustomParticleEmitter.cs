using System;
using UnityEngine;
using UnityEngine.Jobs;
using UnityEngine.Experimental.Rendering;
using UnityEngine.ParticleSystemJobs;
using Unity.Collections;

/// <summary>
/// Keeps a fixed pool of maxWaves particles and places each one from a seed made from its emission
/// count, so clients that share randomSeed and match time see the same particles.
/// </summary>
public class CustomParticleEmitter : MonoBehaviour {
	[SerializeField]
	public ParticleSystem ps;


	[NonSerialized]
	public float time;

	[SerializeField]
	float emissionsPerSecond = 1f;
	[SerializeField]
	float timeBetweenEmissions = 1f;
	float lastEmissionTime;
	public int randomSeed;

	public bool trackGameTime = true;

	[SerializeField]
	public bool alignToVelocity;

	[SerializeField]
	Vector3 shapeScale;

	[SerializeField]
	float startSpeedMin;

	[SerializeField]
	float startSpeedMax;

	[SerializeField]
	float startLifeTimeMin;

	[SerializeField]
	float startLifeTimeMax;

	[SerializeField]
	Vector3 startRotation;

	[SerializeField]
	int maxWaves;

	MinimalParticle[] particles;
	MinimalParticle dummyParticle;
	int emitIndex = 0;

	UpdateParticlesJob job;

	/// <summary>
	/// Per-slot state copied into the job each frame; remainingLifetime is passed to the particle
	/// system as its alive fraction.
	/// </summary>
	struct MinimalParticle {
		public Vector3 rotation3D;
		public Vector3 position;
		public Vector3 velocity;
		public float startLifetime;
		public float remainingLifetime;
	}

	/// <summary>
	/// Writes only the newly emitted slots from noobStart on, wrapping around the pool, then
	/// advances or refreshes every slot.
	/// </summary>
	struct UpdateParticlesJob : IJobParticleSystem {
		public NativeArray<MinimalParticle> myData;
		public int noobCount;
		public int noobStart;
		public bool hasSpeed;
		public float deltaTime;

		public void Execute(ParticleSystemJobData particles) {
			var positions = particles.positions;
			var aliveTimePercent = particles.aliveTimePercent;
			var inverseStartLifetimes = particles.inverseStartLifetimes;
			var rotations = particles.rotations;

			MinimalParticle m;
			int particleCount = particles.count;
			//this nested for loop is really not a native or c# friendly thing, so any speedup from making this a job is greatly diminished
			for(int i = 0; i < noobCount; i++) {
				// Wraps on the particle system's live count, which Start makes equal to maxWaves
				// by emitting the full pool.
				int index = (i + noobStart) % particleCount;
				m = myData[index];
				// startLifetime already holds 1 / lifetime, so this stores an inverse lifetime.
				inverseStartLifetimes[index] = m.startLifetime;
				positions[index] = m.position;
				rotations[index] = m.rotation3D;
			}
			if (hasSpeed) {
				for(int i = 0; i < particleCount; i++) {
					m = myData[i];
					// Clamped to 99 so the dummy particles set up in Start stay parked at that
					// value.
					aliveTimePercent[i] = Mathf.Clamp(m.remainingLifetime, 0, 99);
					positions[i] += m.velocity * deltaTime;
				}
			} else {
				for (int i = 0; i < particleCount; i++) {
					aliveTimePercent[i] = Mathf.Clamp(myData[i].remainingLifetime, 0, 99);
				}
			}
		}
	}

	/// <summary>
	/// Sizes the pool so every particle still alive fits: at 2 per second and 3 s maximum life that
	/// is 2*3+1 = 7 slots. Zero emissionsPerSecond gives an infinite interval.
	/// </summary>
	void OnValidate () {
		timeBetweenEmissions = 1f / emissionsPerSecond;
		maxWaves = (int)(emissionsPerSecond * startLifeTimeMax) + 1;
	}

	void Awake () {
		particles = new MinimalParticle[maxWaves];
		// Uninitialized, but CopyFrom fills every slot before each schedule.
		job.myData = new NativeArray<MinimalParticle>(maxWaves, Allocator.Persistent, NativeArrayOptions.UninitializedMemory);
		// Velocity is applied only when the minimum speed is above zero.
		job.hasSpeed = startSpeedMin > 0;
	}

	void OnDestroy() {
		job.myData.Dispose();
	}

	void Start () {
		startRotation *= Mathf.Deg2Rad;
		dummyParticle.rotation3D = startRotation;
		// The dummies fill the pool so the particle count is always maxWaves, and the 99 keeps
		// them out of the live range.
		dummyParticle.remainingLifetime = 99.0F;
		dummyParticle.startLifetime = 0.1f;

		ps.randomSeed = (uint)randomSeed;
		for (int i = 0; i < maxWaves; i++) {
			particles[i] = dummyParticle;
		}
		// Emits the whole pool once; after this only existing slots are overwritten, never added.
		ps.Emit(maxWaves);
	}

	void OnParticleUpdateJobScheduled() {
		//consider making this run only once when started or paused, depending on unscaled?
		float startTime = correctedTime * 100.0f;
		for(int i = 0; i < maxWaves; i++) {
			//Emit moddes some other thing, and this lets this work without role reversal
			//This also allows us to have the same amount of particles in the pool at all times, simplifying the logic
			particles[i].remainingLifetime += startTime * particles[i].startLifetime;
		}

		job.deltaTime = correctedTime;
		job.myData.CopyFrom(particles);
		job.Schedule(ps, default);
	}

	float correctedTime;
	float error;
	// Update is called once per frame
	void Update () {
		//consider switching to manual updating, allowing for calculation of dt externally
		float deltaTime = Time.deltaTime;
		correctedTime = RunEmission(deltaTime);
	}

	float lifetime;
	float lifetimeRemaining;
	Vector3 velocity;
	Vector3 position;
	/// <summary>
	/// Advances the clock by the elapsed time, pulls it onto match time, and emits every interval
	/// that has fully passed. It returns the time the job should advance by.
	/// </summary>
	float RunEmission(float timeThatHasPassed) {
		time += timeThatHasPassed;
		error = 0f;
		if (trackGameTime) {
			error = GMData.GMDataScript.matchTime - time;
			time += error;
			// A drift larger than the longest lifetime means every live particle is stale, so the
			// pool is rebuilt from match time.
			if (Mathf.Abs(error) > startLifeTimeMax) {
				//this is probably a fast forward
				SkipToTime(GMData.GMDataScript.matchTime);
				// The rebuild emitted as from a longest life ago, so the job advances the whole pool by
				// that: the stale particles expire and the new ones reach their ages.
				return startLifeTimeMax;
			}
		}

		job.noobCount = 0;
		job.noobStart = emitIndex;

		//Have this loop kinda act like Emit with an extra uniform, skip the normal emitting rules
		for (float delta = time - lastEmissionTime; delta > timeBetweenEmissions; delta -= timeBetweenEmissions) {
			//looping this for job seems unnecesary as it is probably rare having more than 2-3 emitter refills
			//if the particles are rendered a couple frames after (most common), we don't even have to store this past the jb
			// Emission n happens at (n + 1) intervals. Its age is taken at the start of the step, since the job then
			// advances every slot, the new ones too, by the step.
			Emit(Mathf.RoundToInt(lastEmissionTime / timeBetweenEmissions), delta - timeBetweenEmissions - timeThatHasPassed - error);
			lastEmissionTime += timeBetweenEmissions;
		}
		return timeThatHasPassed + error;
	}

	public void SkipToTime(float timeInFuture) {
		//subtract max life 
		// The last emission is put back on the interval grid, where every other client has its emissions.
		time = (timeInFuture - startLifeTimeMax);
		lastEmissionTime = (int)(time / timeBetweenEmissions) * timeBetweenEmissions;
		trackGameTime = false;
		RunEmission(startLifeTimeMax);
		trackGameTime = true;
	}

	private void Emit(int seed, float ageWhenEmit) {
		GenerateParticleAndParams(seed, ageWhenEmit);
	}

	private void GenerateParticleAndParams(int seed, float ageWhenEmit) {
		//save random.state and position
		UnityEngine.Random.State serverState = UnityEngine.Random.state;
		// The same emission count and randomSeed always give the same lifetime, speed, angle and
		// position.
		UnityEngine.Random.InitState(seed + randomSeed);
		lifetime = UnityEngine.Random.value * (startLifeTimeMax - startLifeTimeMin) + startLifeTimeMin;
		lifetimeRemaining = lifetime - ageWhenEmit;
		// A particle already past its life is skipped without taking a slot or moving emitIndex.
		if (lifetimeRemaining <= 0) {
			UnityEngine.Random.state = serverState;
			return;
		}

		particles[emitIndex].remainingLifetime = ageWhenEmit * 100f / lifetime;
		particles[emitIndex].startLifetime = 1.0f / lifetime;
		if (startSpeedMin > 0) {
			float speed = UnityEngine.Random.value * (startSpeedMax - startSpeedMin) + startSpeedMin;
			float speedTheta = UnityEngine.Random.value * Mathf.PI * 2;
			velocity.Set(speed * Mathf.Cos(speedTheta), 0, speed * Mathf.Sin(speedTheta));
			particles[emitIndex].velocity = velocity;

			position.Set(UnityEngine.Random.value * shapeScale.x - shapeScale.x / 2 + velocity.x * ageWhenEmit, 0, UnityEngine.Random.value * shapeScale.z - shapeScale.z / 2 + velocity.z*ageWhenEmit);

			if (alignToVelocity) {
				//really not sure why this doesn't equal zero... i swear the angle between velocity and start rotation is zero
				//so p sure speedTheta is the correct value but... it's not...
				velocity.Set(0, -speedTheta + 1.5708f, 0);
				particles[emitIndex].rotation3D = startRotation + velocity;
			}
		} else {
			//also these get the same 3 RNGs, so they all produce the same position
			position.Set(UnityEngine.Random.value * shapeScale.x - shapeScale.x / 2 + velocity.x * ageWhenEmit, 0, UnityEngine.Random.value * shapeScale.z - shapeScale.z / 2 + velocity.z * ageWhenEmit);
		}
		//this line will need modification if offset is ever reintroduced, for now... just need to add velocity * adjustedAge
		particles[emitIndex].position = position;

		//restore state
		UnityEngine.Random.state = serverState;
		emitIndex++;
		job.noobCount++;
		// Wraps into the ring; the oldest slot is reused first.
		emitIndex %= maxWaves;
	}
}
