namespace SA1 {
	/// <summary>
	/// Values are the walking direction: -1 is left, 1 is right.
	/// </summary>
	public enum KeyDirection { LEFT = -1, RIGHT = 1 }
}
