public static class GameConstants {
	public static string googlePublicKey = "";	// the app's Google Play licence key (not in the sources)
}
