/// <summary>Pages opened in the browser or the web view, under Config.webUrlPrefix.</summary>
public static class OpenURLManager
{
	public static string HELP = Config.webUrlPrefix + "/help";
	public static string CASH_EXPIRES = Config.webUrlPrefix + "/cash_expires";
}
