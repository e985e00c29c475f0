/// <summary>
/// Ids of the ship effects that travel over the network as ints.
/// </summary>
public static class syncEffects
{
    public enum ShipBuffEffects
    {
        none,
        ghostShipBuff
    }

    public enum DestroyedShipSpecials
    {
        none,
        dutchman,
        mechalodon,
        meatTainted,
        meatUnstable,
        meatVanilla
    }
}
