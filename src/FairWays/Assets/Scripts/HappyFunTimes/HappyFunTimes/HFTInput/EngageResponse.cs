/*
 * Delegate for handling a response body, an integer status code and error text.
 */
namespace DeltaDNA
{
    public delegate void EngageResponse(string response, int statusCode, string error);
}
