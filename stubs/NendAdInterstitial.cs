// Stand-in for the Nend ad service's interstitial: no ad is loaded or shown; each call is printed.
using System;

public class NendAdInterstitial {
    public static readonly NendAdInterstitial Instance = new NendAdInterstitial();

    public void Load(string apiKey, string spotId){
        Console.WriteLine("NendAdInterstitial loads spot " + spotId);
    }

    public void Show(){
        Console.WriteLine("NendAdInterstitial shows an ad");
    }
}
