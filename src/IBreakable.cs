/// <summary>
/// Contract for objects that can be broken by one parameterless call.
/// </summary>
public interface IBreakable {
	void Break();
}
