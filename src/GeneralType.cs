/// <summary>
/// Item slots of a hero by their 1-based slot number, as PlayerProfileController.EquipItem takes
/// it.
/// </summary>
public enum GeneralType
{
    Weapon = 1
}
