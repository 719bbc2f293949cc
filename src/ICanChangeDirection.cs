/// <summary>
/// Contract for objects that change their direction when asked.
/// </summary>
public interface ICanChangeDirection {
	void ChangeDirection();
}
