// Stand-in for the Facebook SDK's ResultContainer and handler interfaces: named only by the SDK
// fragments kept in src/Facebook/Unity, so they have no members.
namespace Facebook.Unity
{
    public class ResultContainer
    {
    }

    public interface IFacebookCallbackHandler
    {
    }

    public interface IFacebookResultHandler
    {
    }
}
