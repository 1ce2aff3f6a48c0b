/// <summary>
/// Two enums: one marks a skill as active or passive, with Undefined as 0. The other numbers stat
/// kinds, leaving gaps at 5, 13 and 15.
/// </summary>
public enum PlayerSkillEffect
{
    Undefined = 0,
    Active = 1,
    Passive = 2
}
public enum PlayerStatEffect
{
    attack = 1,
    defence = 2,
    save = 3,
    kick = 4,
    aim = 6,
    dribble = 7,
    pass = 8,
    overtake = 9,
    take_pass = 10,
    goal_save = 11,
    luck = 12,
    equip = 14,
    Endurance = 16,
    EnduranceRegen = 17,
    Might = 18,
    Magic = 19
	
}
