/*
 * Bit flags, so parameters combine, e.g. Might | Magic equals 12.
 */
using System;

namespace Welradex.Model
{
	[Flags]
	public enum HeroParameters
	{
		Endurance = 1,
		Regen = 2,
		Might = 4,
		Magic = 8,
		MaxEndurance = 16,
		GatesHp = 32
	}
}
