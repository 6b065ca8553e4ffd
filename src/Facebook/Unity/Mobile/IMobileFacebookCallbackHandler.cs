/*
 * Adds three mobile callbacks to IFacebookCallbackHandler, each taking a raw message string: app
 * invite, deferred app link fetch and token refresh.
 */
namespace Facebook.Unity.Mobile
{
    internal interface IMobileFacebookCallbackHandler : IFacebookCallbackHandler
    {
        void OnAppInviteComplete(string message);
        void OnFetchDeferredAppLinkComplete(string message);
        void OnRefreshCurrentAccessTokenComplete(string message);
    }
}
