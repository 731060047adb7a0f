/*
 * Declares native ad callback delegates, each with an internal id-carrying variant, and an
 * internal choice between native and native banner ads.
 */
namespace AudienceNetwork
{
    internal enum NativeAdType
    {
        NativeAd,
        NativeBannerAd
    }
    public delegate void FBNativeAdBridgeCallback ();
    delegate void FBNativeAdBridgeExternalCallback (int uniqueId);
    public delegate void FBNativeAdBridgeErrorCallback (string error);
    delegate void FBNativeAdBridgeErrorExternalCallback (int uniqueId, string error);
}
