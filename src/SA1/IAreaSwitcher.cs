/*
 * Contract for objects that switch the current area in one call.
 */
namespace SA1 {
	public interface IAreaSwitcher {
		void SwitchArea();
	}
}
