// Stand-in for BestHTTP (outside library): HTTPResponse, the answer to an HTTPRequest.
using System.Text;
using UnityEngine;

namespace BestHTTP
{
    public class HTTPResponse
    {
        public int StatusCode { get; internal set; }

        /// <summary>The body; null when the request streamed it through OnStreaming.</summary>
        public byte[] Data { get; internal set; }

        public bool IsStreamingFinished { get; internal set; }

        public bool IsSuccess { get { return StatusCode >= 200 && StatusCode < 300; } }

        public string DataAsText { get { return Data == null ? string.Empty : Encoding.UTF8.GetString(Data); } }

        public Texture2D DataAsTexture2D
        {
            get
            {
                if (Data == null)
                    return null;
                Texture2D texture = new Texture2D(0, 0);
                texture.LoadImage(Data);
                return texture;
            }
        }
    }
}
