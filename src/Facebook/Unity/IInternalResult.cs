/*
 * Internal IResult variant that also exposes a callback identifier string.
 */
namespace Facebook.Unity
{
    internal interface IInternalResult : IResult
    {
        string CallbackId { get; }
    }
}
