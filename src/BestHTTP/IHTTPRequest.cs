using BestHTTP.WebSocket.Frames;

namespace BestHTTP
{
    /// <summary>
    /// HTTP method types defined in the HTTP 1.0 and HTTP/1.1 standards.
    /// http://tools.ietf.org/html/rfc2616#page-52
    /// http://tools.ietf.org/html/rfc1945#page-31
    /// </summary>
    public enum HTTPMethods
    { 
        /// <summary>
        /// Values follow declaration order, so add new methods last to keep Get at 0.
        /// </summary>
        Get,
        Head,
        Post,
        Put,
        Delete,
        Patch
    };

    enum SupportedProtocols
    { 
        HTTP,
        WebSocket
    }

    /// <summary>
    /// A connection moves from Processing through WaitForRecycle to Free; Closed is final.
    /// </summary>
    enum HTTPConnectionStates
    {
        Initial,

        Processing,     // Got a Connection and processing the request
        Redirected,     // Got a redirect response.
        /// <summary>
        /// Here the protocol implementation owns the connection until it shuts down.
        /// </summary>
        Upgraded,       // Got a 101 - Switching protocols response, and now waiting for the protocol implementation to send and receive datas and shutdown the connection at the end.
        WaitForProtocolShutdown,

        WaitForRecycle, // Finishing the request, processing the response

        Free,           // In the connection pool, ready to process new requests

        Closed          // Closed, and can't be used again
    }
}
