/*
 * Lists the HTTP methods Delete, Get, Patch, Post and Put.
 */
namespace CI.HttpClient
{
    public enum HttpAction
    {
        Delete,
        Get,
        Patch,
        Post,
        Put
    }
}
