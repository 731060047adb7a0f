/*
 * Declares rewarded video ad callback delegates, plain and error forms, each with an internal
 * id-carrying counterpart.
 */
namespace AudienceNetwork
{
    public delegate void FBRewardedVideoAdBridgeCallback();
    delegate void FBRewardedVideoAdBridgeExternalCallback(int uniqueId);
    public delegate void FBRewardedVideoAdBridgeErrorCallback(string error);
    delegate void FBRewardedVideoAdBridgeErrorExternalCallback(int uniqueId, string error);

}
