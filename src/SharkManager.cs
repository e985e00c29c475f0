using UnityEngine;

// Part of the shark boss ship; easy mode (a server command) weakens its ship.
public class SharkManager : MonoBehaviour
{
    public float easyDamage = 0.5f, easyHitpoints = 0.5f;
    public bool easyMode;

    public void EasyMode()
    {
        easyMode = true;
        GetComponent<shipPart>().sm.ServerBuffShip(easyDamage, 0, easyHitpoints);
    }
}
