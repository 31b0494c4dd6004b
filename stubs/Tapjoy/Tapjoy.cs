// Plain stand-in for the Tapjoy ad service, written for this project: ad services are not rebuilt here.
public static class Tapjoy
{
	public static int connectCount;

	public static void connect()
	{
		connectCount++;
		System.Console.WriteLine("[Tapjoy stand-in] connect");
	}
}
