/// <summary>
/// Tutorial steps run from 0 to 8, and Step_End sits far beyond them at 10000.
/// </summary>
public enum TutorialStep
{
	Step_0 = 0,
	Step_1 = 1,
	Step_2 = 2,
	Step_3 = 3,
	Step_4 = 4,
	Step_5 = 5,
	Step_6 = 6,
	Step_7 = 7,
	Step_8 = 8,
	
	Step_End = 10000
}
