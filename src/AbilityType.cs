/// <summary>
/// Identifies each ability by a fixed integer; because every member has an explicit value, the
/// order of declaration does not matter. Each value not ending in PassiveSkill is one more than a
/// multiple of four. Each passive member is exactly one above its active partner, e.g.
/// FwWildArcherSkill 21 and FwWildArcherPassiveSkill 22. The nine members from 1 to 37 other than
/// 21 have no passive partner. The values have gaps, so casting an arbitrary integer can give an
/// unnamed value.
/// </summary>
public enum AbilityType
{
	Gk1Skill				= 1,
	Gk2Skill				= 5,
	Fw1Skill				= 9,
	Fw2Skill				= 13,
	Fw3Skill				= 17,
	Df1Skill				= 25,
	Df2Skill				= 29,
	Df3Skill				= 33,
	Df4Skill				= 37,

	FwWildArcherSkill		= 21,
	FwWildArcherPassiveSkill = 22,

	DfWildBirdSkill			= 45,
	DfWildBirdPassiveSkill	= 46,

	FwWildDruidSkill		= 49,
	FwWildDruidPassiveSkill	= 50,

	DfWildFloweressSkill	= 53,
	DfWildFloweressPassiveSkill = 54,
	
	GkWildCobraSkill		= 57,
	GkWildCobraPassiveSkill	= 58,

	//inferno

	GkInfernoInfernoSkill	= 61,
	DfInfernoAcolyteSkill	= 65,
	DfInfernoSuccubusSkill	= 69,
	FwInfernoImpSkill		= 73,
	FwInfernoKnightSkill	= 77,

	GkInfernoInfernoPassiveSkill	= 62,
	DfInfernoAcolytePassiveSkill	= 66,
	DfInfernoSuccubusPassiveSkill	= 70,
	FwInfernoImpPassiveSkill		= 74,
	FwInfernoKnightPassiveSkill		= 78,

	//spooky
	GkSpooPudgeSkill		= 93,
	DfSpooReaperSkill		= 105,
	DfSpooSkeletonSkill		= 101,
	FwSpooBansheeSkill		= 97,
	FwSpooPumpkinSkill		= 41,

	GkSpooPudgePassiveSkill		= 94,
	DfSpooReaperPassiveSkill	= 106,
	DfSpooSkeletonPassiveSkill	= 102,
	FwSpooBansheePassiveSkill	= 98,
	FwSpooPumpkinPassiveSkill	= 42,

	//north

	FwNorthBarbarian		= 109,
	FwNorthOwl				= 113,
	DfNorthShaman			= 117,
	DfNorthYeti				= 121,
	GkNorthWalrus			= 125,
		
	FwNorthBarbarianPassiveSkill	= 110,
	FwNorthOwlPassiveSkill			= 114,
	DfNorthShamanPassiveSkill		= 118,
	DfNorthYetiPassiveSkill			= 122,
	GkNorthWalrusPassiveSkill		= 126,
}
