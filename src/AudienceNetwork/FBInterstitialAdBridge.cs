/*
 * Declares interstitial ad callback delegates; the internal variants add an integer unique id to
 * each signature.
 */
namespace AudienceNetwork
{
    public delegate void FBInterstitialAdBridgeCallback ();
    delegate void FBInterstitialAdBridgeExternalCallback (int uniqueId);
    public delegate void FBInterstitialAdBridgeErrorCallback (string error);
    delegate void FBInterstitialAdBridgeErrorExternalCallback (int uniqueId, string error);
}
