/// <summary>
/// Currency ids that are compared with item ids and used to index TeamData.items.
/// </summary>
public enum Currency
{
    PvP = 1,
    Gold = 2,
    Crystalls = 3,
    Energy = 7,
    War = 10
}

namespace Welradex.Model
{
    public delegate void CombatDelegate(Footballer enemy, ref bool win, ref float deltaHp);
}
