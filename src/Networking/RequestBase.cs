using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using UniRx.Async;
using UnityEngine;
using UnityEngine.Networking;

namespace Networking
{
    /// <summary>
    /// A request with a body of type TPost and an answer decoded into TResponse. The address is Url
    /// when set, otherwise the config's Domain followed by Path, then the query parameters. Send
    /// goes through UnityWebRequest; afterwards Data holds the raw body, ResponseData the decoded
    /// answer (2xx only) and ErrorMessage the error text (null on success).
    /// </summary>
    public abstract class RequestBase<TPost, TResponse> : IRequest
    {
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        private readonly List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
        private byte[] body;
        private string contentType;

        public string Method { get; set; } = UnityWebRequest.kHttpVerbGET;
        public string Url { get; set; }
        public string Path { get; set; }

        /// <summary>
        /// The config's Domain, copied when the request was initialized.
        /// </summary>
        private string domain = "";

        /// <summary>
        /// Requests that need the user's token override this with true.
        /// </summary>
        public virtual bool IsAuthorize => false;

        /// <summary>
        /// The raw body of the answer, on success and on failure; null when it had none.
        /// </summary>
        public string Data { get; private set; }

        /// <summary>
        /// The decoded answer after a successful Send, else default.
        /// </summary>
        public TResponse ResponseData { get; private set; }

        /// <summary>
        /// null on success (a 2xx answer that decodes); otherwise the transport's error text, e.g.
        /// "HTTP/1.1 403 Forbidden", or the connection error.
        /// </summary>
        public string ErrorMessage { get; private set; }

        /// <summary>
        /// The HTTP status of the answer, on success too (0 when no answer came).
        /// </summary>
        public long ErrorCode { get; private set; }

        /// <summary>
        /// ErrorCode as an HttpStatusCode.
        /// </summary>
        public HttpStatusCode StatusCode => (HttpStatusCode)ErrorCode;

        /// <summary>
        /// Decodes Data. By default the body's JSON becomes a TResponse as it is; requests whose
        /// body is an array, a number or an envelope override this.
        /// </summary>
        public virtual TResponse DeserializeDataToResponseObject => JsonConvert.DeserializeObject<TResponse>(Data);

        public void InitializeRequest(IRequestConfig config)
        {
            domain = config?.Domain ?? "";
        }

        public void AddHeader(string name, string value)
        {
            headers[name] = value ?? "";
        }

        /// <summary>
        /// Adds name=value to the query string, in the order added.
        /// </summary>
        public void AddParam(string name, object value)
        {
            parameters.Add(new KeyValuePair<string, string>(name, Convert.ToString(value, CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Fills the {0}, {1}, ... placeholders of the Url (or of the Path when no Url is set).
        /// </summary>
        public void AddFormatParams(params object[] formatParams)
        {
            if (!string.IsNullOrEmpty(Url))
                Url = string.Format(CultureInfo.InvariantCulture, Url, formatParams);
            else if (Path != null)
                Path = string.Format(CultureInfo.InvariantCulture, Path, formatParams);
        }

        /// <summary>
        /// The body becomes the JSON of data.
        /// </summary>
        public void SetPostData(TPost data)
        {
            body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(data));
            contentType = "application/json";
        }

        /// <summary>
        /// The body becomes the form (multipart when it holds a file).
        /// </summary>
        public void SetWWWFromData(WWWForm form)
        {
            body = form.data;
            contentType = form.headers["Content-Type"];
        }

        /// <summary>
        /// The full address the request goes to.
        /// </summary>
        private string BuildUrl()
        {
            var builder = new StringBuilder(!string.IsNullOrEmpty(Url) ? Url : domain + Path);
            var separator = builder.ToString().Contains("?") ? '&' : '?';
            foreach (var parameter in parameters)
            {
                builder.Append(separator).Append(Uri.EscapeDataString(parameter.Key)).Append('=').Append(Uri.EscapeDataString(parameter.Value ?? ""));
                separator = '&';
            }
            return builder.ToString();
        }

        public async UniTask Send()
        {
            Data = null;
            ResponseData = default;
            ErrorMessage = null;
            ErrorCode = 0;
            using (var www = new UnityWebRequest(BuildUrl(), Method))
            {
                www.downloadHandler = new DownloadHandlerBuffer();
                if (body != null)
                    www.uploadHandler = new UploadHandlerRaw(body) { contentType = contentType };
                foreach (var header in headers)
                    www.SetRequestHeader(header.Key, header.Value);

                try
                {
                    await www.SendWebRequest();
                }
                catch (Exception e)
                {
                    ErrorMessage = e.Message;
                }

                ErrorCode = www.responseCode;
                var text = www.downloadHandler.text;
                Data = string.IsNullOrEmpty(text) ? null : text;
                if (ErrorMessage == null && (www.isNetworkError || www.isHttpError || www.result != UnityWebRequest.Result.Success))
                    ErrorMessage = string.IsNullOrEmpty(www.error) ? "HTTP/1.1 " + ErrorCode : www.error;
            }

            if (ErrorMessage == null)
            {
                try
                {
                    ResponseData = Data != null ? DeserializeDataToResponseObject : EmptyResponse();
                }
                catch (Exception e)
                {
                    ErrorMessage = "Cannot read the response of " + BuildUrl() + ": " + e.Message;
                    Debug.LogError(ErrorMessage);
                }
            }
            HttpClient.RaiseCompleted(ErrorCode);
        }

        /// <summary>
        /// Sends and then calls onSuccess with ResponseData, or onError with ErrorMessage.
        /// </summary>
        public async void Send(Action<TResponse> onSuccess, Action<string> onError)
        {
            await Send();
            if (ErrorMessage == null)
                onSuccess?.Invoke(ResponseData);
            else
                onError?.Invoke(ErrorMessage);
        }

        /// <summary>
        /// An answer without a body decodes to an object with default fields where TResponse has a
        /// parameterless constructor, else to default.
        /// </summary>
        private static TResponse EmptyResponse()
        {
            var type = typeof(TResponse);
            if (type.IsValueType || type == typeof(string) || type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null)
                return default;
            return (TResponse)Activator.CreateInstance(type);
        }
    }
}
