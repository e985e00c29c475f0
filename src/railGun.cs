/*
 * Rail gun behaviour built on fixedCannon, firing a beam instead of a projectile. Every firing
 * path calls startCharge, which clears cloaded and triggers the fire animation: NetFire,
 * AttemptDirectFire, and Update while the part is active. StartRecoil, FinishRecoil,
 * TryToDealDamage and the charge-effect methods carry each shot's sound, particles and damage but
 * are not called within the class. TryToDealDamage raycasts for the first blocker and extends the
 * beam by penetration. It sweeps a box along the beam and sends batched damage per ship and fixed
 * damage per player. Update also stretches the trail to the beam and keeps its audio near the
 * camera.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class railGun : fixedCannon
{
	[SerializeField]
	private float penetration = 5f;

	private string focuserTag = "focuser";

	private int beamBlockLayer = 1074399489;

	public ParticleSystem lExhaustEmitter;

	[SerializeField]
	private ParticleSystem trailPS;

	private ParticleSystem.ShapeModule trailPSSM;

	private ParticleSystem.EmissionModule trailPSEM;

	public int[] damagePerLens;

	public int armorPenetration;

	public float blastRadius;

	public float range;

	[SerializeField]
	private Transform trailTransform;

	[SerializeField]
	private Vector3 psSpawnPoint;

	private Vector3 startP;

	private Vector3 endP;

	private bool fireEffect;

	private Transform audioTransform;

	private RaycastHit hitInfo;

	[SerializeField]
	private int damagePerTick;

	[SerializeField]
	private ParticleSystem chargingPS;

	public override void Start()
	{
		base.Start();
		trailPSEM = trailPS.emission;
		trailPSSM = trailPS.shape;
		// Without an active network client the exhaust emitter is destroyed.
		if (!NetworkClient.active && lExhaustEmitter)
		{
			Object.Destroy(lExhaustEmitter.gameObject);
		}
		// Cached here so Update can move the group's shared fire audio along the beam.
		audioTransform = shipMan.WeaponAudios[sp.groupNum].audios[fireAudioType].transform;
	}

	/// <summary>
	/// Both arguments are ignored; a networked fire only starts the local charge.
	/// </summary>
	public override void NetFire(ushort pIndexToFire, bool animate)
	{
		startCharge();
	}

	public override bool AttemptDirectFire(playercontrol pc)
	{
		// Fires only from an idle-tagged state on layer 0 with legal firepower, then sends the
		// fire command. Otherwise it returns false.
		if (a.GetCurrentAnimatorStateInfo(0).IsTag("idle") && sp.firepowerLegal)
		{
			startCharge();
			pc.cmds.CallCmdFireCannon(shipMan.gameObject, sp.partNum);
			return true;
		}
		return false;
	}

	public override void Update()
	{
		if (sp.active && a.GetCurrentAnimatorStateInfo(0).IsTag("idle") && sp.firepowerLegal)
		{
			startCharge();
		}
		a.SetFloat(reloadSpeedHash, shipMan.efficiency);
		if (shipMan.isClient && shipMan.qualityLevel < 3 && trailPS.IsAlive())
		{
			// Example: range 100, hit at 40 and penetration 5 give beam 45 and a z scale of 0.45.
			// This raycast ignores trigger colliders.
			float beamLength = range + penetration;
			if (Physics.Raycast(projSpawnPosition.position, transform.forward, out hitInfo, range, beamBlockLayer, QueryTriggerInteraction.Ignore))
			{
				beamLength = hitInfo.distance + penetration;
			}
			trailPS.transform.localScale = new Vector3(1f, 1f, beamLength / range);
			// The camera position is projected onto the beam axis and clamped to its length, so
			// the sound sits at the beam point nearest the listener.
			Vector3 position = playercontrol.localPC.camCon.transform.position;
			position = trailPS.transform.InverseTransformPoint(position);
			position.x = 0f;
			position.y = 0f;
			position.z = Mathf.Clamp(position.z, 0f, beamLength);
			position = trailPS.transform.TransformPoint(position);
			audioTransform.position = position;
		}
	}

	public void startCharge()
	{
		cloaded = false;
		a.SetTrigger(fireHash);
	}

	private void FireTrail(float distance)
	{
		trailPSSM.radius = distance / 2f;
		trailPSSM.position = new Vector3(0f, 0f, trailPSSM.radius);
		trailPS.Play();
	}

	public override void StartRecoil()
	{
		// The audio source is shared by the weapon group, so it is restarted only when silent.
		if (!shipMan.WeaponAudios[sp.groupNum].audios[fireAudioType].isPlaying)
		{
			shipMan.WeaponAudios[sp.groupNum].audios[fireAudioType].Play();
		}
		if (trailPS)
		{
			trailPS.Play();
		}
	}

	public void FinishRecoil()
	{
		if (lExhaustEmitter)
		{
			lExhaustEmitter.Play();
		}
		// Marks the gun as loaded again after startCharge cleared it.
		cloaded = true;
	}

	public void TryToDealDamage()
	{
		// Only the client whose local player object owns this weapon group works out damage.
		if (!(shipMan.GetWeaponGroupOwner(sp.groupNum) == playercontrol.localPC?.gameObject))
		{
			return;
		}
		float beamLength = range;
		// No trigger option is passed here, so Physics' default trigger setting applies, unlike
		// the raycast in Update.
		if (Physics.Raycast(projSpawnPosition.position, transform.forward, out hitInfo, range, beamBlockLayer))
		{
			beamLength = hitInfo.distance;
		}
		beamLength += penetration;
		Vector3 beamCentre = projSpawnPosition.position + transform.forward * (beamLength / 2f);
		HashSet<shipPart> hitParts = new HashSet<shipPart>();
		HashSet<GameObject> hitPlayers = new HashSet<GameObject>();
		HashSet<GameObject> hitShips = new HashSet<GameObject>();
		// The box is centred halfway along the beam, so its half-length of beamLength/2 spans
		// muzzle to beam end.
		Collider[] hits = Physics.OverlapBox(beamCentre, new Vector3(blastRadius, blastRadius, beamLength / 2f), transform.rotation, beamBlockLayer);
		foreach (Collider collider in hits)
		{
			GameObject hitObject = collider.gameObject;
			// Sets keep each root part, ship and player to one hit per shot, however many
			// colliders overlap. Colliders with no root part count as players only when their root
			// has playerHP.
			shipPart rootPart = damageManager.GetRootPart(hitObject);
			if (rootPart)
			{
				hitShips.Add(rootPart.sm.gameObject);
				hitParts.Add(rootPart);
			}
			else if (hitObject.transform.root.GetComponent<playerHP>() != null)
			{
				hitPlayers.Add(hitObject.transform.root.gameObject);
			}
		}
		// Example: damagePerTick 40 with multiplier 1.5 gives 60 per part. Players always take 10.
		int damage = (int)((float)damagePerTick * shipMan.damageMultiplier);
		int playerDamage = 10;
		foreach (GameObject ship in hitShips)
		{
			// Filters all hit parts down to this ship's so its part numbers go out in one batched
			// command.
			HashSet<shipPart> shipParts = new HashSet<shipPart>();
			shipParts.UnionWith(hitParts);
			shipParts.RemoveWhere(part => part.sm.gameObject != ship);
			shipPart[] shipPartArray = new shipPart[shipParts.Count];
			shipParts.CopyTo(shipPartArray);
			int[] partNums = new int[shipPartArray.Length];
			int i = 0;
			foreach (shipPart shipPart in shipPartArray)
			{
				partNums[i] = shipPart.partNum;
				i++;
			}
			// With a pilot, damage goes through the local player's commands, auxiliary ones for
			// AI, and only non-AI shots show a hit marker. Otherwise it goes through commands.cmds
			// with the ship's team.
			if (shipMan.pilot)
			{
				if (shipMan.isAI)
				{
					playercontrol.localPC.cmds.auxiliaryCommands.DamagePartsWithProjectile(ship, partNums, damage, armorPenetration, p);
				}
				else
				{
					playercontrol.localPC.cmds.DamagePartsWithProjectile(ship, partNums, damage, armorPenetration, p);
					CrosshairManager.crosshair.HitMarker();
				}
			}
			else
			{
				commands.cmds.DamageManyParts(ship, partNums, damage, armorPenetration, shipMan.team);
			}
		}
		foreach (GameObject player in hitPlayers)
		{
			if (shipMan.pilot)
			{
				// Local hp drops at once as well as being sent over the network.
				player.GetComponent<playerHP>().hp -= playerDamage;
				if (shipMan.isAI)
				{
					playercontrol.localPC.cmds.auxiliaryCommands.CallCmdSendPlayerDamage(playerDamage, player);
				}
				else
				{
					playercontrol.localPC.cmds.CallCmdSendPlayerDamage(playerDamage, player);
					CrosshairManager.crosshair.HitMarker();
				}
			}
			else
			{
				player.GetComponent<playerHP>().hp -= playerDamage;
				commands.cmds.CallRpcServerDamagePlayer(playerDamage, player);
			}
		}
	}

	private bool compareShip(GameObject part, GameObject ship)
	{
		if (part.transform.parent.gameObject != ship)
		{
			return false;
		}
		return true;
	}

	public void StartChargeEffects()
	{
		chargingPS.Play();
	}

	public void EndChargeEffects()
	{
		// StopEmitting lets particles already emitted finish.
		chargingPS.Stop(true, ParticleSystemStopBehavior.StopEmitting);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (trailPS)
		{
			Object.Destroy(trailPS.gameObject);
		}
	}
}
