// The names cargo is saved under; each has the value of its CargoParcel.CargoItem.
public enum SerializeItem
{
    wood = CargoParcel.CargoItem.wood,
    dragoncrystal_1 = CargoParcel.CargoItem.dragoncrystal_1,
    dragoncrystal_2 = CargoParcel.CargoItem.dragoncrystal_2,
    pure_dragoncrystal = CargoParcel.CargoItem.pure_dragoncrystal,
    driedapples = CargoParcel.CargoItem.driedapples,
    reinforcments = CargoParcel.CargoItem.reinforcments
}
