using Networking;
using Networking.Attributes;
using UnityEngine;
using UnityEngine.Networking;

namespace Networking.Examples
{
    // https://docs.unity3d.com/2017.3/Documentation/Manual/JSONSerialization.html
    [System.Serializable]
    [Path("todos/22")] // PATH ON THE CONFIG'S DOMAIN, TEST FOR GET
    public class GetTodoRequest : RequestBase<GetTodoRequest.PostObject, GetTodoRequest.ResponseObject>, IRequest
    {
        /// <summary>
        /// Left empty: this GET has no payload, and the type only fills the first type argument of
        /// RequestBase.
        /// </summary>
        [System.Serializable]
        public class PostObject
        {   
        }

        /// <summary>
        /// Field names and types must match the JSON keys of the response for the values to be
        /// filled.
        /// </summary>
        [System.Serializable]
        public class ResponseObject
        {
            public string userId;
            public int id;
            public string title;
            public bool completed;
        }
    }
    /// <summary>
    /// Sample MonoBehaviour that fires three GET requests on Start; results go to the Inspector
    /// fields or the log.
    /// </summary>
    public class ApiExample : MonoBehaviour
    {
        #region Server Examples (JSONPLACEHOLDER)
        
        [SerializeField] private GetTodoRequest.ResponseObject todo; // SERIALIZE FOR DEBUGGING
        
        private void Start()
        {
            HttpClient.OnCompleted += statusCode =>
            {
            };
            
            // URLS TESTS //

            // STRING URL TEST FOR GET
            var urlGet = Api.Config.Domain + "todos/100";

            // STRING FORMAT URL TEST FOR GET
            var urlFormatParams = Api.Config.Domain + "{0}/{1}";

            //REQUESTS TESTS //

            // REQUEST CONTENT DATA STRING
            RequestContentUrl(urlGet);
            RequestContentUrlWithFormatParams(urlFormatParams, "todos", 5);

            // REQUEST OBJECT DATA
            RequestObjectData();
        }

        /// <summary>
        /// Example Api with GetTodoRequest - request type GET
        /// </summary>
        private void RequestObjectData()
        {
            // No URL is given here; the target comes from the Url attribute on GetTodoRequest.
            HttpClient.CreateRequest<GetTodoRequest>("GET", null)
                .Send(res =>
                {
                    todo = res;
                }, err =>
                {
                    Debug.LogError(err);
                });
        }

        /// <summary>
        /// Example Api with a string url - request type GET
        /// </summary>
        private void RequestContentUrl(string url)
        {
            HttpClient.CreateRequest(url, "GET")
                .Send(res =>
                {
                    data = res.ToString();
                }, err =>
                {
                    Debug.LogError(err);
                });
        }

        /// <summary>
        /// Example Api with a format params string url - request type GET
        /// </summary>
        private void RequestContentUrlWithFormatParams(string url, params object[] formatParams)
        {
            var request = HttpClient.CreateRequest(url, "GET");
            request.AddFormatParams(formatParams);

            request.Send(res =>
            {
                Debug.Log(res.ToString());
            }, err =>
            {
                Debug.LogError(err);
            });
        }

        /// <summary>
        /// Shown as a text box of 5 to 15 lines so a long response body stays readable.
        /// </summary>
        [SerializeField, TextArea(5, 15)] private string data = "";
        
        #endregion

    }
}
