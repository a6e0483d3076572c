/// <summary>
/// Path piece kinds; a value indexes MainController.pfb_ListWay, and COUNT, last, means no piece yet.
/// </summary>
public enum WAY_LINE {
	VERTICAL,
	HORIZONTAL,
	VERTICAL_LEFT,
	VERTICAL_RIGHT,
	HORIZONTAL_TOP,
	HORIZONTAL_BOT,
	LEFT_TO_TOP,
	RIGHT_TO_TOP,
	BOT_TO_LEFT,
	BOT_TO_RIGHT,
	COUNT
}
