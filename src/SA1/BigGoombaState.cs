/*
 * States of a big goomba: normal, or pulled into its shell.
 */
namespace SA1 {
	public enum BigGoombaState { Normal, InShell }
}
