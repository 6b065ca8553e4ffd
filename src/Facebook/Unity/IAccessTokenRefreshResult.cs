/*
 * Extends IResult with the AccessToken that a token refresh call returns.
 */
using UnityEngine;

namespace Facebook.Unity
{
    public interface IAccessTokenRefreshResult : IResult
    {
        AccessToken AccessToken { get; }
    }
}
