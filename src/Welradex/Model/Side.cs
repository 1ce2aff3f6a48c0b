/*
 * Names two sides, with Left as 0 and Right as 1.
 */
namespace Welradex.Model
{
	public enum Side
	{
		Left = 0,
		Right = 1
	}
}
