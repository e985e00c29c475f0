using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Beam cannon: charging is driven by the animator, and damage is applied along a box covering the
/// beam up to the first blocker plus penetration.
/// </summary>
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
		// Exhaust particles exist only for clients; a server without a client removes them.
		if (!NetworkClient.active && (bool)lExhaustEmitter)
		{
			Object.Destroy(lExhaustEmitter.gameObject);
		}
		audioTransform = shipMan.WeaponAudios[sp.groupNum].audios[fireAudioType].transform;
	}

	public override void NetFire(ushort pIndexToFire, bool animate)
	{
		startCharge();
	}

	public override bool AttemptDirectFire(playercontrol pc)
	{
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
		// An active part refires automatically whenever the animator returns to idle and firepower
		// is allowed.
		if (sp.active && a.GetCurrentAnimatorStateInfo(0).IsTag("idle") && sp.firepowerLegal)
		{
			startCharge();
		}
		a.SetFloat(reloadSpeedHash, shipMan.efficiency);
		if (shipMan.isClient && shipMan.qualityLevel < 3 && trailPS.IsAlive())
		{
			// With nothing hit, the beam draws at full range plus penetration.
			float num = range + penetration;
			if (Physics.Raycast(projSpawnPosition.position, base.transform.forward, out hitInfo, range, beamBlockLayer, QueryTriggerInteraction.Ignore))
			{
				num = hitInfo.distance + penetration;
			}
			// Trail scale is relative to range, e.g. a hit at 20 with penetration 5 and range 50
			// gives z scale 0.5.
			trailPS.transform.localScale = new Vector3(1f, 1f, num / range);
			// The fire sound is placed at the point on the beam nearest the local camera, clamped
			// between muzzle and beam end.
			Vector3 position = playercontrol.localPC.camCon.transform.position;
			position = trailPS.transform.InverseTransformPoint(position);
			position.x = 0f;
			position.y = 0f;
			position.z = Mathf.Clamp(position.z, 0f, num);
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
		if (!shipMan.WeaponAudios[sp.groupNum].audios[fireAudioType].isPlaying)
		{
			shipMan.WeaponAudios[sp.groupNum].audios[fireAudioType].Play();
		}
		if ((bool)trailPS)
		{
			trailPS.Play();
		}
	}

	public void FinishRecoil()
	{
		if ((bool)lExhaustEmitter)
		{
			lExhaustEmitter.Play();
		}
		cloaded = true;
	}

	public void TryToDealDamage()
	{
		// Only the client owning this weapon group applies damage, so one shot is not counted once
		// per client.
		if (!(shipMan.GetWeaponGroupOwner(sp.groupNum) == playercontrol.localPC?.gameObject))
		{
			return;
		}
		float num = range;
		if (Physics.Raycast(projSpawnPosition.position, base.transform.forward, out hitInfo, range, beamBlockLayer))
		{
			num = hitInfo.distance;
		}
		// Penetration lets the beam reach a short way past the first blocking surface.
		num += penetration;
		Vector3 position = projSpawnPosition.position + base.transform.forward * (num / 2f);
		HashSet<shipPart> hashSet = new HashSet<shipPart>();
		HashSet<GameObject> hashSet2 = new HashSet<GameObject>();
		HashSet<GameObject> hashSet3 = new HashSet<GameObject>();
		// The box is centred halfway along the beam, so its half-length of num/2 spans muzzle to
		// beam end.
		Collider[] array = Physics.OverlapBox(position, new Vector3(blastRadius, blastRadius, num / 2f), base.transform.rotation, 1074399489);
		foreach (Collider collider in array)
		{
			GameObject gameObject = collider.gameObject;
			shipPart rootPart = damageManager.GetRootPart(gameObject);
			// Colliders are reduced to root parts and player roots; the sets keep each part, ship
			// and player from being hit twice by one tick.
			if ((bool)rootPart)
			{
				hashSet3.Add(rootPart.sm.gameObject);
				hashSet.Add(rootPart);
			}
			else if (gameObject.transform.root.GetComponent<playerHP>() != null)
			{
				hashSet2.Add(gameObject.transform.root.gameObject);
			}
		}
		int num2 = (int)((float)damagePerTick * shipMan.damageMultiplier);
		int num3 = 10;
		foreach (GameObject item in hashSet3)
		{
			// Parts are grouped per ship so each ship receives a single damage command.
			HashSet<shipPart> hashSet4 = new HashSet<shipPart>();
			hashSet4.UnionWith(hashSet);
			hashSet4.RemoveWhere((shipPart part) => part.sm.gameObject != item);
			shipPart[] array2 = new shipPart[hashSet4.Count];
			hashSet4.CopyTo(array2);
			int[] array3 = new int[array2.Length];
			int num4 = 0;
			shipPart[] array4 = array2;
			foreach (shipPart shipPart in array4)
			{
				array3[num4] = shipPart.partNum;
				num4++;
			}
			// Piloted ships send damage through the local player's commands; AI ships use the
			// auxiliary commands and show no hit marker; unpiloted ships go through the shared
			// commands.
			if ((bool)shipMan.pilot)
			{
				if (shipMan.isAI)
				{
					playercontrol.localPC.cmds.auxiliaryCommands.DamagePartsWithProjectile(item, array3, num2, armorPenetration, p);
				}
				else
				{
					playercontrol.localPC.cmds.DamagePartsWithProjectile(item, array3, num2, armorPenetration, p);
					CrosshairManager.crosshair.HitMarker();
				}
			}
			else
			{
				commands.cmds.DamageManyParts(item, array3, num2, armorPenetration, shipMan.team);
			}
		}
		foreach (GameObject item2 in hashSet2)
		{
			if ((bool)shipMan.pilot)
			{
				// HP is reduced locally at once as well as being sent on.
				item2.GetComponent<playerHP>().hp -= num3;
				if (shipMan.isAI)
				{
					playercontrol.localPC.cmds.auxiliaryCommands.CallCmdSendPlayerDamage(num3, item2);
				}
				else
				{
					playercontrol.localPC.cmds.CallCmdSendPlayerDamage(num3, item2);
					CrosshairManager.crosshair.HitMarker();
				}
			}
			else
			{
				item2.GetComponent<playerHP>().hp -= num3;
				commands.cmds.CallRpcServerDamagePlayer(num3, item2);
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
		chargingPS.Stop(withChildren: true, ParticleSystemStopBehavior.StopEmitting);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if ((bool)trailPS)
		{
			Object.Destroy(trailPS.gameObject);
		}
	}
}
