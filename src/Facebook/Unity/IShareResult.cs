/*
 * Extends IResult with the identifier of the post a share produced.
 */
namespace Facebook.Unity
{
    public interface IShareResult : IResult
    {
        string PostId { get; }
    }
}
