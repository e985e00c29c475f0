using UnityEngine;

/// <summary>
/// A ship's scrap store, drawn on by repairs (AutoRepair, CmdDecrementScrap) and refilled by the
/// ship's scrap resupply.
/// </summary>
public class scrapBox : MonoBehaviour
{
    public float scrapCount;

    void Awake()
    {
        shipPart sp = GetComponent<shipPart>();
        // Entry 2 carries tenths of scrap.
        sp.syncState += m => m.AddEntry(sp.partNum, 2, (uint)Mathf.RoundToInt(scrapCount * 10f));
    }
}
