/*
 * Lists three content read modes: Multi, ByteArray and Stream.
 */
namespace CI.HttpClient
{
    public enum ContentReadAction
    {
        Multi,
        ByteArray,
        Stream
    }
}
