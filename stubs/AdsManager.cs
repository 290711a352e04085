// Stand-in for the ad service's script on the ads object (tag "adsObject"): it logs and keeps what
// it was asked; no ad is fetched or shown.
using System.Collections.Generic;
using UnityEngine;

public class AdsManager : MonoBehaviour {

	public List<string> requests = new List<string> ();

	void Ask (string request) {
		requests.Add (request);
		Debug.Log ("Ads: " + request);
	}

	public void CacheChartboostStartupAd () { Ask ("startup ad cached"); }
	public void CacheInterstitialNew () { Ask ("interstitial cached"); }
	public void ShowAdsLevelComplete () { Ask ("level complete ad shown"); }
	public void ShowAdsGameOver () { Ask ("game over ad shown"); }
}
