/// <summary>
/// Two-valued side selector, with Ally as 0 and Enemy as 1.
/// </summary>
public enum ImpaktSides
{
	Ally = 0,
	Enemy = 1
}
