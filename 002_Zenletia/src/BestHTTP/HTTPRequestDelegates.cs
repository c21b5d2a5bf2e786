/*
 * Callback signatures tied to one HTTP request: a redirect hook that returns a bool, download
 * progress counted in int, upload progress counted in long, streamed byte chunks, and completion
 * with the response.
 */
using System;

namespace BestHTTP
{
    public delegate bool OnBeforeRedirectionDelegate(HTTPRequest originalRequest, HTTPResponse response, Uri redirectUri);

    public delegate void OnDownloadProgressDelegate(HTTPRequest originalRequest, int downloaded, int downloadLength);

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public delegate void OnStreamingDelegate(HTTPRequest originalRequest, byte[] buffer, int pos, int length);

    public delegate void OnUploadProgressDelegate(HTTPRequest originalRequest, long uploaded, long uploadLength);
}
