/// <summary>
/// Settings of the build. The server settings point at this machine: the game server stand-in's
/// host and port, and a local web prefix.
/// </summary>
public static class Config
{
	public static string sockHost = "localhost";
	public static int sockPort = 10443;
	public static string webUrlPrefix = "https://localhost:10443";
	public static bool TEST_FEATURES = false;
}
