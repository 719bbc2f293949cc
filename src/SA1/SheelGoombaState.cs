namespace SA1 {
	public enum SheelGoombaState { OutOfShell, InShell }
}
