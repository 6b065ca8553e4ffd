/*
 * Enumerates three action types: SEND, ASKFOR and TURN; SEND is the default value.
 */
namespace Facebook.Unity
{
    public enum OGActionType
    {
        SEND,
        ASKFOR,
        TURN
    }
}
