/// <summary>
/// Two monster sizes; Normal is zero, so it is the default.
/// </summary>
public enum MonsterSize
{
	Normal = 0,
	Large = 1
}
