/// <summary>
/// Stockpile slots are the acquirable cargo items, which lead the CargoItem enum, so a slot index
/// and its item share a number.
/// </summary>
public static class CargoItemExtensions
{
    public static int CargoToIndex(this CargoParcel.CargoItem cargo)
    {
        return CargoToIndex((int)cargo);
    }

    public static int CargoToIndex(int cargo)
    {
        return cargo;
    }

    public static CargoParcel.CargoItem TransformIndexToCargo(int index)
    {
        return (CargoParcel.CargoItem)index;
    }
}
