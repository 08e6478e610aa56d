// The single-player game scenes (Arcade, Time, Distance); filled by a later helper.
public static class GameScenes {
	public static void Arcade() { }
	public static void Time() { }
	public static void Distance() { }
}
