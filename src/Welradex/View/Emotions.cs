/*
 * Calm has no explicit value, so it takes the next integer, 4.
 */
namespace Welradex.View
{
	public enum Emotions
	{
		Happy = 0,
		Angry = 1,
		Encouraged = 2,
		Depressed = 3,
		Calm
	}
}
