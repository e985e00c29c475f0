using UnityEngine;

/// <summary>
/// A part placed in the garage; its nested enums classify parts for drawing, sorting and the
/// part-type filters of weapons.
/// </summary>
public class BuildPart : MonoBehaviour
{
    public enum PartCategories
    {
        Engine,
        Weapon,
        Turret,
        Propulsion,
        Rudder,
        Lift
    }

    public enum DrawType
    {
        normal
    }

    public enum partTypes
    {
        engine,
        special,
        entry,
        helm,
        weapon
    }
}
