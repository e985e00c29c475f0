/*
 * Each repulsor part registers with one data object shared by all repulsors on its ship; that
 * object owns a single particle system and two audio sources and, while any registered repulsor is
 * on, adds a force pointing away from this ship to each nearby ship's force totals. A part's
 * FixedUpdate turns its weapon-group state into ActivateOne and DeactivateOne calls on the shared
 * object, which counts the active parts. Init runs through the initialize event and must run
 * before FixedUpdate, because it sets sm and the shared data.
 */
using System.Collections.Generic;
using UnityEngine;

public class MagneticShipRepulsor : MonoBehaviour
{
    [SerializeField]
    private float rangeFade = 20f;

    [SerializeField]
    private float extraRange = 5f;

    [SerializeField]
    private float massWorthOfForce = 5000f;

    [SerializeField]
    private int pressureDraw = 50;

    private shipManager sm;
    private Transform shipTransform;
    private bool active;

    int weaponGroup = -1;

    [SerializeField]
    private shipPart sp;

    [SerializeField]
    private GameObject particlePrefab;

    [SerializeField]
    private GameObject droneAudioPrefab;

    [SerializeField]
    private GameObject activateAudPrefab;

    [SerializeField]
    private float extendedPressureDrawTime = 2f;

    private float pressureDrawTimer;

    private MSPShipWidePartData shipWideData;

    void Awake()
    {
        sp.initialize += Init;
        sp.disablePart += DisablePart;

        // The scale is applied here, before Init copies the value into the shared data, so the
        // shared data gets the scaled value.
        massWorthOfForce *= 0.36f; //Change tuning altitude
    }

    void Init()
    {
        sm = sp.sm;
        shipTransform = sm.transform;
        weaponGroup = sp.groupNum;
        sm.SubscribeDraw(GetDraw);

        // Every repulsor that initializes overwrites these three shared values, so the last one to
        // run Init sets rangeFade, massWorthOfForce and extraRange for the whole ship.
        shipWideData = sm.GetShipWidePartData<MSPShipWidePartData>();
        shipWideData.Add(this);

        shipWideData.rangeFade = rangeFade;
        shipWideData.massWorthOfForce = massWorthOfForce;
        shipWideData.extraRange = extraRange;
    }

    void DisablePart()
    {
        shipWideData.Remove(this);

        // Only a part counted as active gives back its active count. The negative timer ends its
        // pressure draw at once instead of letting it run down.
        if (active)
        {
            shipWideData.DeactivateOne();
            pressureDrawTimer = -1f;
        }
    }

    void GetDraw(ref int d)
    {
        // The timer is held at extendedPressureDrawTime while the group is on and counts down
        // after, so with the default 2 the draw of 50 lasts about 2 seconds after switch-off.
        if (pressureDrawTimer > 0)
            d += pressureDraw;
    }

    void FixedUpdate()
    {
        bool shouldActivate = sm.GetWeaponGroup(weaponGroup);

        // Activate and Deactivate run only when the state changes, which keeps activeCount equal
        // to the number of repulsors currently on.
        if (shouldActivate != active)
        {
            active = shouldActivate;
            if (shouldActivate)
                Activate();
            else
                Deactivate();
        }

        if (shouldActivate)
            pressureDrawTimer = extendedPressureDrawTime;
        else
            pressureDrawTimer -= Time.fixedDeltaTime;
    }

    void Activate()
    {
        shipWideData.ActivateOne();
    }

    void Deactivate()
    {
        shipWideData.DeactivateOne();
    }

    private void Reset()
    {
        sp = GetComponent<shipPart>();
    }

    private void OnDestroy()
    {
        shipWideData = null;
    }

    /// <summary>
    /// There is one instance per ship, fetched through GetShipWidePartData. count tracks registered
    /// repulsors and activeCount tracks switched-on ones, and the applied force grows linearly with
    /// activeCount.
    /// </summary>
    private class MSPShipWidePartData : ShipWidePartData
    {
        private int count;

        private int activeCount;

        private ParticleSystem ps;

        private AudioSource droneAud;
            private float volume = 1;
            private float startVolume = 1;

        private AudioSource activateAud;

        public float rangeFade;
        public float extraRange;
        public float massWorthOfForce;

        public void Add(MagneticShipRepulsor msr)
        {
            //Initiate all the nessesary stuff
            count++;

            // Only the first repulsor to register creates these objects, from its own prefabs;
            // prefabs on later repulsors are not used while the objects exist.
            if (!ps)
                ps = Instantiate(msr.particlePrefab, msr.sm.transform).GetComponent<ParticleSystem>();

            if (!activateAud)
                activateAud = Instantiate(msr.activateAudPrefab, msr.sm.transform).GetComponent<AudioSource>();

            if (!droneAud)
            {
                droneAud = Instantiate(msr.droneAudioPrefab, msr.sm.transform).GetComponent<AudioSource>();
                startVolume = droneAud.volume;
            }
        }

        public void Remove(MagneticShipRepulsor msr)
        {
            count--;

            // When the last repulsor leaves, the particle object is destroyed after 5 seconds, so
            // particles already emitted can finish. The audio objects stay.
            if (count == 0)
                if (ps)
                    Destroy(ps.gameObject, 5);
        }

        public void ActivateOne()
        {
            // Effects start only on the change from zero to one active repulsor. The activate
            // sound also needs qualityLevel below 2 and is not restarted while still playing.
            if (activeCount == 0)
            {
                ps.Play();

                if (sm.qualityLevel < 2 & !activateAud.isPlaying)
                    activateAud.Play();
            }

            activeCount++;
        }

        public void DeactivateOne()
        {
            activeCount--;

            if (activeCount == 0)
            {
                ps.Stop();
            }
        }

        public void PositionParticleSystem()
        {
            // Particles sit at the ship's position plus its rotated geoCenter, with up to one unit
            // of random offset, and scale with berth: a berth of 50 gives a scale of 1.4.
            ps.transform.position = sm.transform.position + sm.transform.TransformDirection(sm.sProps.geoCenter) + Random.insideUnitSphere;
            ps.transform.localScale = sm.sProps.berth * 1.4f / 50 * Vector3.one;
        }

        public override void Create(shipManager sm)
        {
            base.Create(sm);

            sm.SubscribeFinalize(PositionParticleSystem);
        }

        public override void FixedUpdate()
        {
            if (activeCount > 0)
            {
                ApplyForces();
            }
        }

        public override void Update()
        {
            // Above qualityLevel 2 the drone is stopped and its volume is left as it was.
            if (sm.qualityLevel > 2)
            {
                if (droneAud.isPlaying)
                    droneAud.Stop();
                return;
            }

            if (activeCount > 0)
            {
                if (!droneAud.isPlaying)
                    droneAud.Play();

                // Volume moves one unit per second toward 1 when on and toward 0 when off, so a
                // full fade takes at most a second. The drone stops only once volume reaches
                // exactly 0.
                volume = Mathf.MoveTowards(volume, 1f, Time.deltaTime);
            }
            else
            { //Off
                volume = Mathf.MoveTowards(volume, 0f, Time.deltaTime);
                if (volume == 0 && droneAud.isPlaying)
                    droneAud.Stop();
            }

            // The drone plays at 90% of the ramped volume plus up to 10% Perlin noise, times the
            // prefab's starting volume; for example, volume 1 and noise 0.5 give 0.95 of
            // startVolume.
            droneAud.volume = (volume * 0.9f + Mathf.PerlinNoise(0, Time.fixedTime) * 0.1f) * startVolume;
        }

        void ApplyForces()
        {
            Vector3 force;
            Vector3 posA = sm.transform.rotation * sm.sProps.geoCenter + sm.transform.position;
            float d;

            // Inside the loop sm is the nearby ship and this.sm is the repulsor's own ship, which
            // is skipped.
            foreach (shipManager sm in sm.nearbyShips)
            {
                if (sm == this.sm)
                    continue;

                Vector3 posB = sm.transform.rotation * sm.sProps.geoCenter + sm.transform.position;

                force = posB - posA;
                d = force.magnitude;

                if (d > 300)
                    continue;

                //Angles away from MSP ship
                d -= this.sm.sProps.berth / 2 + sm.sProps.berth / 2 + extraRange;
                // d becomes the gap between the two half-berths, less extraRange, then a falloff
                // from 1 at or inside that gap to 0 at rangeFade beyond it; with rangeFade 20 and
                // a gap of 5, (20-5)/20 gives 0.75.
                d = Mathf.Clamp01((rangeFade - d) / rangeFade);

                force.Normalize();

                //Weigh the force by comparative mass, not linearly, but cubically. with a floor
                float weight = Mathf.Clamp01((this.sm.rb.mass + 1f) / (sm.rb.mass + 1f));
                // The mass ratio is capped at 1 and cubed, so a ship twice as heavy gets about
                // 0.5^3 = 0.125 of the force, while lighter ships get all of it.
                weight = weight * weight * weight;

                // Efficiency enters squared: at 0.5 efficiency the push is a quarter as strong.
                force *= d * massWorthOfForce * activeCount * this.sm.efficiency * this.sm.efficiency * weight;

                // The force is turned into the other ship's local frame before it is added; the
                // second total gets 20 times the value.
                Vector3 forceRelative = sm.transform.InverseTransformDirection(force);
                sm.totalRelativeRawForce += forceRelative;
                sm.totalRelativeForce += forceRelative * 20;
            }
        }
    }
}
