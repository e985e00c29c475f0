/// <summary>
/// Inventory tool ids (playerInventory.pickUpTool); a carried cargo parcel is tool 9.
/// </summary>
public enum Tool
{
    cargo = 9,
}
