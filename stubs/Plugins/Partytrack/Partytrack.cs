// Stand-in for the Partytrack install/payment tracking plug-in: calls are accepted and nothing is sent.
public static class Partytrack
{
	public static void start(int appId, string appKey) { }
	public static void sendPayment(string itemName, int itemNum, string currency, double itemPrice) { }
}
