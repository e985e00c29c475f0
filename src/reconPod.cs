/*
 * Recon pods are ship parts where a player can respawn and pick a homeship. SetUser marks the pod
 * busy and restarts a progress estimate that Update raises while busy and zeroes otherwise.
 * FinishRespawn frees the pod and, on clients, plays the door open-and-close routine. Pressure is
 * drawn only while busy. initProps registers the pod with its root ship and disableSpecial removes
 * it. Activate sets the activator's homeship and reports whether teams match.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class reconPod : Activatable
{
	private GameObject user;

	public GameObject podDoor;

	public GameObject particleEmit;

	private GameObject node;

	public Vector3 respawnPosition;

	public shipPart partData;

	public FloatingButton fb;

	public float estimatedProgress;

	public bool busy => user;

	public void SetUser(GameObject user)
	{
		this.user = user;
		estimatedProgress = 0f;
	}

	public void FinishRespawn()
	{
		user = null;
		estimatedProgress = 0f;
		if (sm.isClient)
		{
			StartCoroutine(openClose());
		}
	}

	private void Update()
	{
		if (busy)
		{
			// Example: efficiency 1 adds 0.2 per second, full in 5 s; efficiency 0.5 takes 10 s.
			// The value is clamped at 1.
			estimatedProgress = Mathf.Clamp01(estimatedProgress + sm.efficiency * Time.deltaTime / 5f);
		}
		else
		{
			estimatedProgress = 0f;
		}
	}

	public override void Awake()
	{
		base.Awake();
		partData = GetComponent<shipPart>();
		partData.initialize += initProps;
		partData.disablePart += disableSpecial;
		fb.gameObject.SetActive(false);
		if (!NetworkClient.active && particleEmit)
		{
			Destroy(particleEmit);
		}
	}

	public override bool Activate(playercontrol activator)
	{
		activator.homeShip = sm;
		return activator.hpModule.team == sm.team;
	}

	public override string GetNote()
	{
		// Order of checks: enemy ship first, then current homeship, else the prompt.
		if (!GMData.GMDataScript.AreTeamsAllied(playercontrol.localPC.hpModule.team, sm.team))
		{
			return "Enemy Ship";
		}
		if (playercontrol.localPC.homeShip != null && transform.root == playercontrol.localPC.homeShip.transform)
		{
			return "Current Homeship";
		}
		return "Hold E: Set Homeship";
	}

	private void GetPressureDraw(ref int draw)
	{
		// Pressure is the part's draw while busy and nothing otherwise.
		draw += partData.props.pressureDraw * (busy ? 1 : 0);
	}

	public void initProps()
	{
		sm = transform.root.GetComponent<shipManager>();
		sm.SubscribeDraw(GetPressureDraw);
		sm.sProps.reconPods.Add(this);
	}

	public void disableSpecial()
	{
		fb.gameObject.SetActive(false);
		sm.UnsubscribeDraw(GetPressureDraw);
		sm.sProps.reconPods.Remove(this);
	}

	private IEnumerator openClose()
	{
		// The door opens 90 degrees over 0.5 s, holds 0.25 s and closes over 0.5 s. Particles run
		// throughout, with one step per end of frame.
		float timer = 0f;
		if (particleEmit)
		{
			particleEmit.GetComponent<ParticleSystem>().Play();
		}
		for (timer = 0f; timer < 0.5f; timer += Time.deltaTime)
		{
			podDoor.transform.localRotation = Quaternion.Euler(new Vector3(-90f, 0f, 90f * Mathf.Clamp01(timer / 0.5f)));
			yield return new WaitForEndOfFrame();
		}
		for (timer = 0f; timer < 0.25f; timer += Time.deltaTime)
		{
			yield return new WaitForEndOfFrame();
		}
		for (timer = 0.5f; timer > 0f; timer -= Time.deltaTime)
		{
			podDoor.transform.localRotation = Quaternion.Euler(new Vector3(-90f, 0f, 90f * Mathf.Clamp01(timer / 0.5f)));
			yield return new WaitForEndOfFrame();
		}
		if (particleEmit)
		{
			particleEmit.GetComponent<ParticleSystem>().Stop();
		}
	}
}
