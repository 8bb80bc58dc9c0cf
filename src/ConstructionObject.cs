/// <summary>
/// Gives object kinds fixed integer codes from Bamboo at one to Boss at 36. Ten is unassigned, and
/// casting ten or another unlisted integer yields an unnamed value without error.
/// </summary>
public enum ConstructionObject
{
	Bamboo  = 1,
	Lily    = 2,
	Totem   = 3,
	Palm    = 4,
	ArchDecor = 5,
	Puddle  = 6,
	BambooInBush = 7,
	Stone = 8,
	Water = 9,
	Hole = 11,
	Stairway = 12,
	ArchInBush = 13,
	Arch = 14,
	RocksEntrance = 15,
	Door = 16,
	DoorOpeningButton = 17,
	DoorClosingButton = 18,
	Storm = 19,
	Coin = 20,
	Spikes = 21,
	Hide = 22,
	Exit = 23,
	Palm_2 = 24,
	Palm_3 = 25,
	Alligator = 26,
	

	Statue = 27,
	JungleHead = 28,

	FishBlue = 29,
	FishRed = 30,
	FishYellow = 31,

	Rock_Corner = 32,
	Rock_End = 33,
	Rock_1 = 34,
	Rock_2 = 35,
	Boss = 36
}
