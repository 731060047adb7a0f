/*
 * Declares ad view callback delegates, internal variants taking an integer unique id, plus banner
 * size and screen position choices.
 */
namespace AudienceNetwork
{
  public delegate void FBAdViewBridgeCallback ();
  delegate void FBAdViewBridgeExternalCallback (int uniqueId);
  public delegate void FBAdViewBridgeErrorCallback (string error);
  delegate void FBAdViewBridgeErrorExternalCallback (int uniqueId, string error);
  public enum AdSize {
    BANNER_HEIGHT_50,
    BANNER_HEIGHT_90,
    RECTANGLE_HEIGHT_250
  }
  public enum AdPosition {
    CUSTOM,
    TOP,
    BOTTOM
  }
}
