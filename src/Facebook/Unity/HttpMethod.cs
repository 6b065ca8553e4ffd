/*
 * Enumerates the three HTTP verbs a request may use: GET, POST and DELETE.
 */
namespace Facebook.Unity
{
    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }
}
