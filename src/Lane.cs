/// <summary>
/// Three lanes valued zero to two, ordered from Left to Right.
/// </summary>
public enum Lane
{
	Left = 0,
	Middle = 1,
	Right = 2
}
