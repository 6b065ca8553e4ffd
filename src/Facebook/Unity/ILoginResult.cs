/*
 * Extends IResult with the AccessToken that a login call returns.
 */
namespace Facebook.Unity
{
    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }
}
