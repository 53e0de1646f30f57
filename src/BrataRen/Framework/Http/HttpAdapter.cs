/*
 * Sends JSON POST requests with UnityWebRequest inside a coroutine started by the injected
 * controller. Post therefore returns at once, and the callback fires on a later frame. The result
 * is classified into HttpError and handed back with the body text, raw bytes, transport error
 * message and response headers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BrataRen.Framework.CoroutineController;
using UnityEngine.Networking;

namespace BrataRen.Framework.Http
{
    /// <summary>
    /// NETWORK means no usable response arrived. HTTP means a response came back with an error
    /// status code. NONE means success.
    /// </summary>
    public enum HttpError
    {
        NONE,
        NETWORK,
        HTTP
    }

    public interface IHttpAdapter
    {
        //
        //  Posts the bytes as JSON; the callback gets (responseText, error, responseBytes,
        //  errorPayload = the transport's error message, responseHeaders).
        //
        void Post(string i_url, byte[] i_bytes, Action<string, HttpError, byte[], string, Dictionary<string, string>> i_callback, bool i_logResponse);
    }

    public class HttpAdapterUnityImpl : IHttpAdapter
    {
        private readonly ICoroutineController coroutineController;
        /// <summary>
        /// The value is in seconds and is truncated when applied: 7.9 becomes 7, and 0.5 becomes 0,
        /// which UnityWebRequest treats as no timeout.
        /// </summary>
        private readonly float timeout;

        public HttpAdapterUnityImpl(ICoroutineController i_coroutineController, float i_timeout)
        {
            coroutineController = i_coroutineController;
            timeout = i_timeout;
        }

        public void Post(string i_url, byte[] i_bytes, Action<string, HttpError, byte[], string, Dictionary<string, string>> i_callback, bool i_logResponse)
        {
            coroutineController.StartCoroutine(post(i_url, i_bytes, i_callback, i_logResponse));
        }

        private IEnumerator post(string i_url, byte[] i_bytes, Action<string, HttpError, byte[], string, Dictionary<string, string>> i_callback, bool i_logResponse)
        {
            UnityWebRequest request = new UnityWebRequest(i_url, "POST");
            request.uploadHandler = new UploadHandlerRaw(i_bytes);
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("Content-Type", "application/json");
            request.timeout = (int)timeout;

            yield return request.SendWebRequest();

            // When both flags are set, the network error takes precedence over the HTTP error.
            HttpError error = request.isNetworkError ? HttpError.NETWORK : request.isHttpError ? HttpError.HTTP : HttpError.NONE;
            if (i_logResponse)
            {
                UnityEngine.Debug.Log("[Http] " + i_url + " " + request.responseCode + " " + request.downloadHandler.text);
            }
            // Success and failure both reach the callback, so callers must check the HttpError
            // argument rather than expect a separate failure path.
            i_callback(request.downloadHandler.text, error, request.downloadHandler.data, request.error, request.GetResponseHeaders());
        }
    }
}
