/*
 * Ram damage on a ship is driven from trigger contacts. Start finds the root shipManager, borrows
 * its rigidbody and registers the component in sProps.rams. OnTriggerEnter measures the closing
 * velocity at the ram against another rigidbody. It picks the damage profile giving the largest
 * scaled speed and turns that into damage using ship mass plus flat damage, clamped by the ship
 * manager. It then plays effects, sets the ship's ramming cooldown and, with authority, sends
 * damage via DealDamage. hitParts limits each struck part to one hit until ResetHitParts clears
 * it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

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
		sm = transform.root.GetComponent<shipManager>();
		rb = sm.rb;
		sm.sProps.rams.Add(this);
	}

	public void ResetHitParts()
	{
		hitParts.Clear();
	}

	private void DealDamage(shipPart target)
	{
		// Uses the speedInDamage just set by OnTriggerEnter, truncated to int and reduced by
		// target armour. With a local player it routes through that player's commands (auxiliary
		// ones for AI ships); otherwise it goes through commands.cmds.
		int damage = damageManager.ApplyDamageReduction((int)speedInDamage, armorPenetration, target.props.damageReductionPercent);
		if (playercontrol.localPC)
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
		if ((sm.transform == col.transform.root) & (sm.qualityLevel < 2))
		{
			return;
		}
		// Both point velocities are taken at the ram's own position and in its local frame, so the
		// difference is the closing speed along the ram's axes.
		Vector3 relativeVelocity = transform.InverseTransformDirection(rb.GetPointVelocity(transform.position));
		Rigidbody attachedRigidbody = col.attachedRigidbody;
		shipPart struckPart;
		if (attachedRigidbody)
		{
			relativeVelocity -= transform.InverseTransformDirection(attachedRigidbody.GetPointVelocity(transform.position));
			struckPart = col.GetComponent<shipPart>();
			if (col.GetComponent<subPart>())
			{
				// A hit on a sub-collider is charged to the shipPart on its root part.
				struckPart = col.GetComponent<subPart>().rootPart.GetComponent<shipPart>();
			}
		}
		else
		{
			return;
		}
		// HashSet.Add returns false for a part already hit, which blocks repeat damage per
		// contact.
		if (!struckPart || !hitParts.Add(struckPart))
		{
			return;
		}
		float speed = 0f;
		float bestSpeed = 0f;
		RamDamageProfile bestProfile = null;
		foreach (RamDamageProfile profile in damageProfiles)
		{
			// Example: relative velocity (0,0,10), ramDirection (0,0,1), no sideways motion,
			// threshold 4 and multiplier 2 give (10-4)*2 = 12. Motion along noDamageDirection
			// subtracts in either sign.
			speed = Vector3.Dot(relativeVelocity, profile.ramDirection);
			speed -= Mathf.Abs(Vector3.Dot(relativeVelocity, noDamageDirection));
			if (!(speed > profile.velocityThreshhold))
			{
				continue;
			}
			speed -= profile.velocityThreshhold;
			speed *= profile.momentumMultiplier;
			if (speed > bestSpeed)
			{
				bestSpeed = speed;
				bestProfile = profile;
			}
		}
		if (bestProfile != null)
		{
			// Example: bestSpeed 12, mass 100 and freeDamage 50 give 1250 before clamping. Results
			// of 1 or less play nothing.
			speedInDamage = bestSpeed * rb.mass;
			speedInDamage += bestProfile.freeDamage;
			speedInDamage = sm.ClampRamDamage(speedInDamage);
			if (!(speedInDamage > 1f))
			{
				return;
			}
			if (!aud.isPlaying)
			{
				aud.Play();
			}
			if (bestProfile.ps && !bestProfile.ps.isPlaying)
			{
				bestProfile.ps.Play();
			}
			sm.rammingCD = 10f;
			if (sm.HasAuthority())
			{
				DealDamage(struckPart);
			}
		}
	}
}
