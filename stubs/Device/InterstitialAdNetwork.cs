// Stand-in for the interstitial ad network: showing an ad prints a line
using System;

public static class InterstitialAdNetwork
{
    public static void ShowInterstitial(string placement)
    {
        Console.WriteLine("[ads] interstitial ad shown: " + placement);
    }
}
