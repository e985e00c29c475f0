/*
 * Stores spare ship pressure and returns it when demand exceeds supply. After registering with the
 * ship manager, it answers two manager events: receive banks the surplus of supply over demand up
 * to its free room and counts it as demand, and give releases stored pressure up to the remaining
 * shortfall. Damage drains the store, a below-full level is synced, and pump visuals lerp with the
 * fill ratio.
 */
using UnityEngine;

public class Capacitor : MonoBehaviour
{
	public shipPart partData;
	private shipManager sm;
	public int pressureMax;
	public int pressureStored;

	[SerializeField]
	private Transform[] pumps;
	[SerializeField]
	private Vector3 pumpDown;
	[SerializeField]
	private Vector3 pumpUp = Vector3.zero;
	[SerializeField]
	private Vector3 pumpDownScale = Vector3.one;
	[SerializeField]
	private Vector3 pumpUpScale = Vector3.one;

	private int lastPressure = -1;
	private int workingPressure;

	private int i;

	[SerializeField]
	private GameObject smokeScreenPrefab;

	void Awake()
	{
		partData.initialize += InitProps;
		partData.disablePart += DisableSpecial;
		partData.syncState += SyncState;
		partData.SubscribeDamageEvent (DamageCapacitor);
		pressureStored = pressureMax;
	}

	void SyncState (shipPart.BuildableSyncMessage syncMessage)
	{
		if (pressureStored < pressureMax)
		{
			syncMessage.AddEntry(partData.partNum, 3, (uint)pressureStored);
		}
	}

	public void InitProps ()
	{
		sm = transform.root.GetComponent<shipManager>();
		sm.giveCapacitorPressure += RecievePressure;
		sm.getCapacitorPressure += GivePressure;
		sm.AddCapacitor (this);
	}

	public void DisableSpecial ()
	{
		sm.giveCapacitorPressure -= RecievePressure;
		sm.getCapacitorPressure -= GivePressure;
		sm.RemoveCapacitor (this);

		if (smokeScreenPrefab & sm.qualityLevel < 3 & sm.isClient)
		{
			Destroy(Instantiate(smokeScreenPrefab, transform.TransformPoint(partData.props.COMOff), Quaternion.identity), 35f);
			if (sm.qualityLevel < 2)
			{
				sm.PlayEngineDestroyedSound(transform.position);
			}
		}
	}

	private void DamageCapacitor (int damage)
	{
		if (damage > 0)
		{
			// Example: 3 damage removes 30000; the clamp stops the store at zero.
			pressureStored -= damage * 10000;
			pressureStored = Mathf.Clamp (pressureStored, 0, int.MaxValue);
		}
	}

	private void GivePressure ()
	{
		// Example: demand 500, supply 300 and 50 already given by other capacitors lets this one
		// give at most 150.
		workingPressure = Mathf.Clamp (pressureStored, 0, sm.pressureReq - sm.pressureMax - sm.capacitorPressure);

		sm.capacitorPressure += workingPressure;
		sm.availableCapcitorPressure += (uint)pressureStored;
		pressureStored -= workingPressure;
	}

	private void RecievePressure ()
	{
		// Example: supply 400, demand 300 and 60 free room banks 60 and raises demand to 360, so
		// later capacitors see less surplus.
		workingPressure = Mathf.Min (Mathf.Clamp (sm.pressureMax - sm.pressureReq, 0, int.MaxValue), pressureMax - pressureStored);

		pressureStored += workingPressure;
		sm.pressureReq += workingPressure;
		sm.availableCapcitorPressure += (uint)pressureStored;
	}

	void Update()
    {
        
		if (lastPressure != pressureStored & sm.qualityLevel < 3)
		{
			lastPressure = pressureStored;
			for (i = 0; i < pumps.Length; i ++)
			{
				pumps[i].localPosition = Vector3.Lerp (pumpDown, pumpUp, (float)pressureStored / pressureMax);
				pumps[i].localScale = Vector3.Lerp (pumpDownScale, pumpUpScale, (float)pressureStored / pressureMax);
			}
		}
    }
}
