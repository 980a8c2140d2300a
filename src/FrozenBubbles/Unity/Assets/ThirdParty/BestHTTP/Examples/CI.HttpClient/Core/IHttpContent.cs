/*
 * Content that reports its length and type and can be read out as bytes or as a stream.
 */
using System.IO;

namespace CI.HttpClient
{
    public interface IHttpContent
    {
        ContentReadAction ContentReadAction { get; }

        long GetContentLength();

        string GetContentType();

        byte[] ReadAsByteArray();

        Stream ReadAsStream();
    }
}
