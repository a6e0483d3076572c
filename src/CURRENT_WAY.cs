/// <summary>
/// Directions; NULL comes first, so it is the enum's default value.
/// </summary>
public enum CURRENT_WAY {
	NULL,
	RIGHT,
	LEFT,
	UP,
	DOWN
}
