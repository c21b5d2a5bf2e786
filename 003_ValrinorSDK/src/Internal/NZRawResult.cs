/*
 * Parses a reply string into a result object from one of three JSON array layouts, or builds a
 * result directly from values or from a caught exception. Each parser records the raw text and its
 * protocol tag, then fills the fields inside a try block. Any cast, index or key failure is
 * caught, and the whole result is replaced by the exception form.
 */
using System;
using System.Collections.Generic;
using Valrinor.Base;

namespace Valrinor.SDK.Internal
{
    internal class NZRawResult
    {
        private NZRawResult(String protocolVersion)
        {
            this.protocolVersion = protocolVersion;
        }
        
        public String rawString { get; private set; }
        public int txNo { get; private set; }
        public int code { get; private set; }
        public String scheme { get; private set; }
        public String description { get; private set; }
        public String message { get; private set; }
        public Dictionary<String, object> content { get; private set; }
        public String protocolVersion { get; private set; }

        public bool isNotiMessage {
            get {
                return this.scheme.StartsWith("Noti://");
            }
        }

        /// <summary>
        /// Expects [scheme, content]. The code is forced to 200 and txNo stays 0, since this layout
        /// carries neither.
        /// </summary>
        public static NZRawResult CreateFromProtocolCompact(String json)
        {
            NZDebug.Verbose("NZRawResult::CreateFromProtocolCompact : " + json);
            NZRawResult result = new NZRawResult(ProtocolVersion.Compact);
            result.rawString = json;
            
            try
            {
                var decoded = NZJson.JsonToObject<List<object>>(json);
                result.scheme = (String) decoded[0];
                result.content = (Dictionary<String, object>) decoded[1];
                result.code = 200;
                result.description = "No description provided";
            }
            catch (Exception e)
            {
                result = CreateFromException(e);
            }
            
            return result;
        }

        /// <summary>
        /// Expects [code, description, content?, message?]. Scheme and txNo are not in this layout
        /// and stay unset.
        /// </summary>
        public static NZRawResult CreateFromProtocolV1(String json)
        {
            NZDebug.Verbose("NZRawResult::CreateFromProtocolV1 : " + json);
            NZRawResult result = new NZRawResult(ProtocolVersion.V1);
            result.rawString = json;

            try
            {
                var decoded = NZJson.JsonToObject<List<object>>(json);
                // Unboxing to int succeeds only if NZJson yields a boxed int; any other numeric
                // type throws InvalidCastException and ends in the exception result.
                result.code = (int) decoded[0];
                result.description = (String) decoded[1];

                // Content and message are optional trailing items, so [200, "OK"] gives an empty
                // content dictionary and the message "".
                if (decoded.Count >= 3)
                {
                    result.content = (Dictionary<String, object>) decoded[2];
                }
                else
                {
                    result.content = new Dictionary<string, object> ();
                }

                if (decoded.Count >= 4)
                    result.message = (String) decoded [3];
                else
                    result.message = "";
            }
            catch (Exception e)
            {
                result = CreateFromException(e);
            }

            return result;
        }

        public static NZRawResult CreateFromProtocolV2(String json)
        {
            NZDebug.Verbose("NZRawResult::CreateFromProtocolV2 : " + json);
            NZRawResult result = new NZRawResult(ProtocolVersion.V2);
            result.rawString = json;
            
            try
            {
                // Expects [scheme, {"txNo": n}, {"status", "desc", "message"?, "content"}], where
                // the header has the shape BuildForProtocolV2 writes.
                var decoded = NZJson.JsonToObject<List<object>>(json);
                
                var header = (Dictionary<String, object>) decoded[1];
                var footer = (Dictionary<String, object>) decoded[2];
                
                result.code = (int) footer["status"];
                result.description = (String) footer["desc"];

                // Message is optional and stays null when absent. Status, desc, content and txNo
                // are required, and a missing key throws KeyNotFoundException.
                if (footer.ContainsKey ("message"))
                    result.message = (String)footer ["message"];

                result.content = (Dictionary<String, object>) footer["content"];
                result.txNo = (int) header["txNo"];
                result.scheme = (String) decoded[0];
            }
            catch (Exception e)
            {
                // The replacement is tagged V1 and has no rawString or scheme, and its txNo is 0.
                result = CreateFromException(e);
            }
            
            return result;
        }

        public static NZRawResult CreateFromException(Exception e)
        {
            NZRawResult result = new NZRawResult(ProtocolVersion.V1);
            result.code = NZResult.NZResultCode.ClientException;
            result.description = e.Message;
            result.content = new Dictionary<String, object> ();
            // Logs the exception to the Unity console as well as returning it as a ClientException
            // result.
            UnityEngine.Debug.LogException(e);
            
            return result;
        }

        /// <summary>
        /// Values are stored as given, so content and message may be null, and the result is always
        /// tagged V1.
        /// </summary>
        public static NZRawResult CreateFromRawData(int code, String description, Dictionary<String, object> content, String message=null)
        {
            NZRawResult result = new NZRawResult(ProtocolVersion.V1);
            result.code = code;
            result.description = description;
            result.content = content;
            result.message = message;

            return result;
        }
    }

    /// <summary>
    /// Tags stored in NZRawResult.protocolVersion to record which parser built the result.
    /// </summary>
    internal sealed class ProtocolVersion 
    {
        public static readonly String V1 = "V1";
        public static readonly String V2 = "V2";
        public static readonly String Compact = "compact";
    }
}
