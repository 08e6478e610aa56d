// The Multiplayer scene; filled by a later helper.
public static class MultiplayerScene {
	public static void Build() { }
}
