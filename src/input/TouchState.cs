namespace input {
	/// <summary>
	/// The state of one touch point, as TouchData carries it (an int, as the native plugin fills it).
	/// </summary>
	public enum TouchState {
		TOUCH_DOWN,
		TOUCH_MOVE,
		TOUCH_UP
	}
}
