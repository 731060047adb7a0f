/*
 * Interface for ad settings: test devices, URL prefix, child-directed flag, and getting a bidder
 * token.
 */
using System;

namespace AudienceNetwork
{
    interface IAdSettingsBridge
    {
        void addTestDevice(String deviceID);
        void setUrlPrefix (String urlPrefix);
        void setIsChildDirected (Boolean childDirected);
        String getBidderToken ();
    }
}
