/// <summary>
/// Contract for objects that can be activated by one parameterless call.
/// </summary>
public interface IActivateable {
	void Activate();
}
