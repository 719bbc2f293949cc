/*
 * The items or enemies a box can hold as its payload.
 */
namespace SA1 {
	public enum BoxPayload {
		Coin,
		RoundGoomba,
		Goombas,
		CoinMany,
		Star,
		RedMushroom,
		BombRoundGoomba,
		ShellGoomba,
		Bow,
		PurpleMushroom,
		Starman,
		FireFlower,
		SpikeGoomba
	}
}
