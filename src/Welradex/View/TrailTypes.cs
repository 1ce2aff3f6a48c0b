/*
 * Three trail kinds with implicit values 0, 1 and 2 in declaration order.
 */
namespace Welradex.View
{
	public enum TrailTypes
	{
		Simple,
		GoalKick,
		Buffed
	}
}
