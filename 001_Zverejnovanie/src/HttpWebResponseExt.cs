using System.Net;

namespace Zverejnovanie;

/// <summary>
/// Provides extension methods for working with <see cref="HttpWebRequest"/> and <see cref="HttpWebResponse"/>.
/// </summary>
/// <remarks>This static class contains helper methods that enhance the functionality of <see
/// cref="HttpWebRequest"/> and <see cref="HttpWebResponse"/> by providing additional utilities for handling HTTP
/// responses and errors.</remarks>
public static class HttpWebResponseExt
{
    /// <summary>
    /// Retrieves the HTTP response for the specified request, suppressing <see cref="System.Net.WebException"/> if
    /// the response status indicates an error.
    /// </summary>
    /// <remarks>This method suppresses exceptions thrown for HTTP error codes, making it useful when you want to
    /// handle responses manually without wrapping the request in a try-catch block. However, it will still rethrow
    /// other types of exceptions that are not related to HTTP error responses.</remarks>
    /// <param name="req">The <see cref="HttpWebRequest"/> object representing the HTTP request to be sent.</param>
    /// <returns>The HTTP response as an <see cref="HttpWebResponse"/> object, even if the request resulted in an HTTP error status code (e.g., 4xx or 5xx).</returns>
    public static HttpWebResponse GetResponseNoException(this HttpWebRequest req)
    {
        try
        {
            // GetResponse throws WebException for 4xx and 5xx statuses, but the server's response
            // is still attached to the exception.
            return (HttpWebResponse)req.GetResponse();
        }
        catch (WebException e)
        {
            // Failures that carry no HTTP response, such as timeouts or name resolution errors,
            // are rethrown with their original stack.
            if (e.Response is not HttpWebResponse response)
                throw;
            // The caller must check StatusCode itself and dispose the returned response.
            return response;
        }
    }
}
