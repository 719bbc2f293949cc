/// <summary>
/// Contract for objects that can arm triggers by one parameterless call.
/// </summary>
public interface ICanArmTriggers {
    void ArmTriggers();
}
