using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Ram: on contact, turns relative speed along a profile's direction into damage, hitting each part
/// once until ResetHitParts.
/// </summary>
public class Ram : MonoBehaviour
{
	[Serializable]
	public class RamDamageProfile
	{
		public int freeDamage;

		public float velocityThreshhold;

		public float momentumMultiplier;

		public Vector3 ramDirection;

		public ParticleSystem ps;
	}

	public AudioSource aud;

	private shipManager sm;

	private Rigidbody rb;

	public float speedInDamage;

	public int armorPenetration = 100;

	[SerializeField]
	private projectile p;

	[SerializeField]
	private Vector3 noDamageDirection;

	[SerializeField]
	private RamDamageProfile[] damageProfiles;

	[SerializeField]
	private int maxDamage = 3000;

	private HashSet<shipPart> hitParts = new HashSet<shipPart>();

	private void Start()
	{
		sm = base.transform.root.GetComponent<shipManager>();
		rb = sm.rb;
		sm.sProps.rams.Add(this);
	}

	public void ResetHitParts()
	{
		hitParts.Clear();
	}

	private void DealDamage(shipPart target)
	{
		int damage = damageManager.ApplyDamageReduction((int)speedInDamage, armorPenetration, target.props.damageReductionPercent);
		if ((bool)playercontrol.localPC)
		{
			if (sm.isAI)
			{
				playercontrol.localPC.cmds.auxiliaryCommands.DamagePartWithProjectile(target, damage, p, increasesGriefScore: true);
			}
			else
			{
				playercontrol.localPC.cmds.DamagePartWithProjectile(target, damage, p, increasesGriefScore: true);
			}
		}
		else
		{
			commands.cmds.DamagePart(target, damage);
		}
	}

	private void OnTriggerEnter(Collider col)
	{
		// Own-ship contacts are skipped only below quality level 2.
		if ((sm.transform == col.transform.root) & (sm.qualityLevel < 2))
		{
			return;
		}
		Vector3 vector = base.transform.InverseTransformDirection(rb.GetPointVelocity(base.transform.position));
		Rigidbody attachedRigidbody = col.attachedRigidbody;
		shipPart shipPart;
		if ((bool)attachedRigidbody)
		{
			// Velocity is relative to the struck body at this ram's position, so a head-on hit
			// counts both ships' speeds.
			vector -= base.transform.InverseTransformDirection(attachedRigidbody.GetPointVelocity(base.transform.position));
			shipPart = col.GetComponent<shipPart>();
			if ((bool)col.GetComponent<subPart>())
			{
				shipPart = col.GetComponent<subPart>().rootPart.GetComponent<shipPart>();
			}
		}
		else
		{
			return;
		}
		// HashSet.Add returns false for a part already struck, preventing repeat damage from one
		// contact.
		if (!shipPart || !hitParts.Add(shipPart))
		{
			return;
		}
		float num = 0f;
		float num2 = 0f;
		RamDamageProfile ramDamageProfile = null;
		RamDamageProfile[] array = damageProfiles;
		foreach (RamDamageProfile ramDamageProfile2 in array)
		{
			num = Vector3.Dot(vector, ramDamageProfile2.ramDirection);
			// Sideways speed along noDamageDirection is subtracted, so glancing contact deals less
			// or nothing.
			num -= Mathf.Abs(Vector3.Dot(vector, noDamageDirection));
			if (!(num > ramDamageProfile2.velocityThreshhold))
			{
				continue;
			}
			// Only speed above the threshold counts; the profile with the largest scaled value
			// wins.
			num -= ramDamageProfile2.velocityThreshhold;
			num *= ramDamageProfile2.momentumMultiplier;
			if (num > num2)
			{
				num2 = num;
				ramDamageProfile = ramDamageProfile2;
			}
		}
		if (ramDamageProfile != null)
		{
			// E.g. excess 2 × multiplier 3 × mass 100 + freeDamage 50 = 650 before the ship's
			// clamp.
			speedInDamage = num2 * rb.mass;
			speedInDamage += ramDamageProfile.freeDamage;
			speedInDamage = sm.ClampRamDamage(speedInDamage);
			if (!(speedInDamage > 1f))
			{
				return;
			}
			if (!aud.isPlaying)
			{
				aud.Play();
			}
			if ((bool)ramDamageProfile.ps && !ramDamageProfile.ps.isPlaying)
			{
				ramDamageProfile.ps.Play();
			}
			sm.rammingCD = 10f;
			// Only the side with authority deals damage; effects play everywhere.
			if (sm.HasAuthority())
			{
				DealDamage(shipPart);
			}
		}
	}
}
