using UnityEngine;

/**
    This is a data layout for all shipmodel observing parts
    To manipulate this data, part scripts must call upon the shipManager class which will
    manipulate this class, and the shipManager class will call on to the graphics manager.
*/
[System.Serializable]
public class partProps
{
    public int maxHp;
    /// <summary>
    /// Comment formula is as written; the sum is not done here.
    /// </summary>
    public float mass; //Total mass = (shipMass + sumOfPartsMasses - modifier)
    public int damageReductionPercent;
    public bool blastResist;
    public Vector3 thrustOff;
    public Vector3 COMOff;
    public int[] neighbors;
    public int pressure = 0;
    public int pressureDraw = 0;
    public int fp;
}
