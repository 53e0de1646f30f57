/*
 * Defines the JSON envelope of API calls. Requests carry app, platform, user and a construction
 * timestamp. Responses carry a status, a signature header and a data timestamp, which Validate
 * checks and CreateValidationString turns into the signed text. GGApiUtils fills a missing
 * platform from GGApp and turns failed-call bodies into GGErrorAPIResponse objects. MD5Tool
 * supplies the hex digest used in that signature.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.Http;
using Newtonsoft.Json;

namespace BrataRen.Framework.Core
{
    // Wire names in snake_case, as the request subclasses ("email_verification_code") and the GDPR API use.
    public class GGBaseAPIRequest
    {
        [JsonProperty(PropertyName = "app_id")]
        public String AppID;

        [JsonProperty(PropertyName = "app_version")]
        public String AppVersion;

        [JsonProperty(PropertyName = "header")]
        public String Header;

        [JsonProperty(PropertyName = "platform")]
        public String Platform;

        [JsonProperty(PropertyName = "sdk_version")]
        public String SDKVersion;

        [JsonProperty(PropertyName = "user_id")]
        public String UserID;

        // Unix seconds at construction.
        [JsonProperty(PropertyName = "request_timestamp")]
        public long RequestTimestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        /// <summary>
        /// Header and SDKVersion are not checked. Subclasses extend this method with
        /// base.Validate() &amp;&amp; their own field checks.
        /// </summary>
        public virtual bool Validate()
        {
            return !string.IsNullOrEmpty(AppID) && !string.IsNullOrEmpty(AppVersion) && !string.IsNullOrEmpty(Platform) && !string.IsNullOrEmpty(UserID);
        }
    }

    public class GGBaseAPIResponse
    {
        [JsonProperty(PropertyName = "status")]
        public String Status;

        [JsonProperty(PropertyName = "header")]
        public String Header;

        [JsonProperty(PropertyName = "data_timestamp")]
        public long DataTimestamp;

        public virtual bool Validate()
        {
            // A body without data_timestamp deserializes to 0 and fails here, as does any negative
            // value.
            return !string.IsNullOrEmpty(Status) && DataTimestamp > 0;
        }

        //
        //  The signed string: Status + "-" + DataTimestamp + "-" + sharedSecret, e.g. "ok-1700000000-secret".
        //  A valid Header is Base64(UTF-8 bytes of MD5Tool.CalculateMD5Hash(that string)).
        //
        public virtual String CreateValidationString(String i_sharedSecret)
        {
            return Status + "-" + DataTimestamp + "-" + i_sharedSecret;
        }
    }

    public class GGErrorAPIResponse
    {
        [JsonProperty(PropertyName = "status")]
        public String Status;

        /// <summary>
        /// On the wire this field is named message, not error.
        /// </summary>
        [JsonProperty(PropertyName = "message")]
        public String Error;

        /// <summary>
        /// This field never comes from the JSON; ParseErrorResponse copies the transport's result
        /// into it.
        /// </summary>
        [JsonIgnore]
        public HttpError HttpError;
    }

    public static class GGApiUtils
    {
        public static void FixRequestPlatform(GGBaseAPIRequest i_request)
        {
            // A platform the caller already set is kept.
            if (string.IsNullOrEmpty(i_request.Platform))
            {
                i_request.Platform = GGApp.PlatformStr;
            }
        }

        //
        //  Reads an error body {"status": .., "message": ..}; null when the text is not one.
        //
        public static GGErrorAPIResponse ParseErrorResponse(String i_text, HttpError i_httpError, String i_errorPayload)
        {
            GGErrorAPIResponse response = null;
            try
            {
                // Any deserialization failure, such as plain text or an HTML error page, is
                // swallowed and handled like a null result.
                response = JsonConvert.DeserializeObject<GGErrorAPIResponse>(i_text);
            }
            catch (Exception) { }

            // A JSON object with neither field, e.g. {}, or the JSON literal null is not treated
            // as an error body.
            if (response == null || (string.IsNullOrEmpty(response.Status) && string.IsNullOrEmpty(response.Error)))
            {
                return null;
            }

            response.HttpError = i_httpError;
            // Falls back to the transport's message: {"status":"fail"} with i_errorPayload
            // "timeout" ends with Error "timeout".
            if (string.IsNullOrEmpty(response.Error))
            {
                response.Error = i_errorPayload;
            }
            return response;
        }

        public static GGErrorAPIResponse CreateGenericResponseParseError(String i_text)
        {
            // Embeds the whole raw text, so a long body gives an equally long message.
            return new GGErrorAPIResponse { Status = "error", Error = "Cannot parse response: " + i_text };
        }
    }

    public static class MD5Tool
    {
        // Lowercase hex of the MD5 of the UTF-8 bytes.
        public static String CalculateMD5Hash(String i_input)
        {
            // The digest is always 32 hex characters, and the Base64 of those 32 ASCII bytes is 44
            // characters. A null input throws from GetBytes.
            return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(i_input)));
        }
    }
}
