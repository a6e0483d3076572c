/// <summary>
/// Log kinds; PUT_LOG sends the value's name in its "type" field.
/// </summary>
public enum LOG_TYPE {
	TRACKING
}
