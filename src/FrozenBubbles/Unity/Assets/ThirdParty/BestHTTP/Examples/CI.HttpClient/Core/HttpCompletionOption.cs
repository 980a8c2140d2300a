/*
 * Chooses between taking all of the response content or streaming it.
 */
namespace CI.HttpClient
{
    public enum HttpCompletionOption
    {
        AllResponseContent,
        StreamResponseContent
    }
}
