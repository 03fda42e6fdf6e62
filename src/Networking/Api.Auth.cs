/*
 * Handles account and credential calls: login, logout, registration, email and token checks,
 * password reset, account deletion and image uploads. Each method builds a typed request through
 * CreateRequest, sends it, and reads either ResponseData or the error fields. Login creates
 * RuntimeData.user and fills its info. Logout, FacebookUpload and TwitterUpload read or clear that
 * object, so they expect a prior successful login. Error bodies are parsed into the nested
 * ForbiddenStatusCode, which shadows the outer Api one inside this class.
 */
using System;
using UniRx.Async;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;
using UnityEngine;
using Networking.v1_0;
using System.Net;
using Newtonsoft.Json;

namespace Networking
{
	public static partial class Api
	{
		public static class Auth
		{
            /// <summary>
            /// Returns (true, null) once the tokens are stored. Otherwise it returns (false, text),
            /// where text is the server's message for a 400 or 403 and the transport error for any
            /// other status.
            /// </summary>
            public static async UniTask<Tuple<bool, string>> Login(PostLoginRequest.PostObject postData)
            {
                var req = CreateRequest<PostLoginRequest>("POST");
                req.SetPostData(postData);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    // A fresh UserData replaces any earlier session, so old info is dropped until
                    // GetUserInfo refills it on the next line.
                    RuntimeData.user = new UserData
                    {
                        AccessToken = req.ResponseData.AccessToken,
                        RefreshToken = req.ResponseData.RefreshToken
                    };
                    // This call must follow the token assignment because GetUserInfo writes into
                    // RuntimeData.user.info. Its bool result is not checked, so login still
                    // reports success if it fails.
                    await User.GetUserInfo();
                    return new Tuple<bool, string>(true, null);
                }
                else
                {
                    ForbiddenStatusCode errorBody = null;
                    // The body is parsed only when present, and a JsonException from malformed
                    // JSON is swallowed, leaving errorBody and the message null.
                    try { errorBody = req.Data != null ? JsonConvert.DeserializeObject<ForbiddenStatusCode>(req.Data) : null; } catch (JsonException) { }
                    var errorMessage = errorBody?.Message;
                    // Worked case: ErrorCode 403 with body {"message":"locked"} yields "locked",
                    // while ErrorCode 500 yields req.ErrorMessage. The next step applies the same
                    // swap for 400.
                    var errorResponse = (int)req.ErrorCode == (int)PostLoginRequest.StatusCode.ERROR_CODE_403 ? errorMessage : req.ErrorMessage;

                    errorResponse = (int)req.ErrorCode == (int)PostLoginRequest.StatusCode.ERROR_CODE_400 ? errorMessage : errorResponse;
                    return new Tuple<bool, string>(false, errorResponse);
                }
            }

            /// <summary>
            /// Because the method is async void, callers cannot await it, so success and failure
            /// reach them only through the two callbacks.
            /// </summary>
            public static async void Logout(Action onSuccess = null, Action<string> onError = null)
            {
                var req = CreateRequest<PostLogoutRequest>("POST");
                await req.Send();

                if (req.ErrorMessage == null)
                {
                    UnityEngine.Debug.Log("Logout Success");
                    // onSuccess runs while RuntimeData.user still holds the session. Then the user
                    // is cleared and build index 0 is loaded, replacing the current scene.
                    onSuccess?.Invoke();
                    RuntimeData.user = null;
                    SceneManager.LoadScene(0);
                }
                else
                {
                    // On failure the session and the current scene are left as they are.
                    onError?.Invoke(req.ErrorMessage);
                    UnityEngine.Debug.LogError("Logout Failed");
                }
            }

            public static async UniTask<bool> DeleteAccount()
            {
                var req = CreateRequest<DeleteAccountRequest>("DELETE");
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return true;
                }
                else
                {
                    UnityEngine.Debug.LogError("Account Delete Failed");
                    return false;
                }
            }

            public static async UniTask<Tuple<bool, string>> Register(PostRegisterRequest.PostObject postData)
            {
                var req = CreateRequest<PostRegisterRequest>("POST");
                req.SetPostData(postData);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return new Tuple<bool, string>(true, null);
                }
                else
                {
                    // Unlike Login, this reads req.StatusCode, handles only 403, and parses
                    // without a try/catch, so a 403 body that is not JSON throws JsonException to
                    // the caller.
                    var errorMessage = req.Data != null && (int)req.StatusCode == (int)PostLoginRequest.StatusCode.ERROR_CODE_403 ? JsonConvert.DeserializeObject<ForbiddenStatusCode>(req.Data).Message : null;
                    var errorResponse = (int)req.StatusCode == (int)PostLoginRequest.StatusCode.ERROR_CODE_403 ? errorMessage : req.ErrorMessage;

                    return new Tuple<bool, string>(false, errorResponse);
                }
            }

            /// <summary>
            /// Returns the response Id on success and the transport error text on failure; both
            /// come back as strings.
            /// </summary>
            public static async UniTask<string> EmailCheck(PostEmailVerifyRequest.PostObject postData)
            {
                var req = CreateRequest<PostEmailVerifyRequest>("POST");
                req.SetPostData(postData);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return req.ResponseData.Id;
                }
                else
                {
                    Debug.LogError("Can't send email check request!: " + req.ErrorMessage);
                    return req.ErrorMessage;
                }


            }

            public static async UniTask<bool> TokenCheck(string token, string email)
            {
                // Sent as GET, so token and email travel as query parameters; the result is the
                // server's Success flag.
                var req = CreateRequest<PostTokenVerifyRequest>("GET");
                req.AddParam("token", token);
                req.AddParam("email", email);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return req.ResponseData.Success;
                }
                else
                {
                    Debug.LogError("Can't send token check request!: " + req.ErrorMessage);
                    return false;
                }
            }

            public static async UniTask<bool> ChangePassword(PostChangePasswordRequest.PostObject postData)
            {
                var req = CreateRequest<PostChangePasswordRequest>("POST");
                req.SetPostData(postData);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return true;
                }
                else
                {
                    Debug.LogError("Can't send request reset password!: " + req.ErrorMessage);
                    return false;
                }

            }

            public static async UniTask<bool> SendEmailResetPW(PostResetPassword.PostObject postData)
            {
                var req = CreateRequest<PostResetPassword>("POST");
                req.SetPostData(postData);
                await req.Send();

                return true;
            }

            public static async UniTask<bool> VerifyResetPassword(string token, string email)
            {
                var req = CreateRequest<GetResetPassword>("GET");
                req.AddParam("token", token);
                req.AddParam("email", email);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return req.ResponseData.Success;
                }
                else
                {
                    Debug.LogError("Can't send verify reset password!: " + req.ErrorMessage);
                    return false;
                }
            }

            public static async UniTask<bool> ResetPassword(PutResetPassword.PostObject postData, string token)
            {
                var req = CreateRequest<PutResetPassword>("PUT");
                // The token goes in the query string, while the password data goes in the body of
                // the PUT.
                req.AddParam("token", token);
                req.SetPostData(postData);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return req.ResponseData.Success;
                }
                else
                {
                    Debug.LogError("Can't send change password request!: " + req.ErrorMessage);
                    return false;
                }
            }

            public static async UniTask<bool> FacebookUpload(byte[] ImageData, string fileName)
            {
                var req = CreateRequest<PostFacebookImage>("POST");
                WWWForm form = new WWWForm();
                // The image bytes are posted as multipart form data under the field name file,
                // with the given file name.
                form.AddBinaryData("file", ImageData, fileName);
                req.SetWWWFromData(form);
                await req.Send();
                // Success is judged by ErrorCode equal to 201 Created rather than by ErrorMessage,
                // so any other status, including 200, takes the error branch.
                if (req.ErrorCode == (int)HttpStatusCode.Created)
                {
                    Debug.Log(" Upload to : " + req.ResponseData.url);

                    // Writes the hosted URL into the logged-in user's info, so RuntimeData.user
                    // and its info must already be set.
                    RuntimeData.user.info.iconUrl = req.ResponseData.url;
                    return true;
                }
                else
                {
                    Debug.LogError("Uploading error: " + req.ErrorCode.ToString());
                    return false;
                }


            }

            /// <summary>
            /// Performs the same upload as FacebookUpload but returns the URL, or null on failure.
            /// It leaves RuntimeData untouched, so it needs no logged-in user.
            /// </summary>
            public static async UniTask<string> FacebookUploadRegis(byte[] ImageData, string fileName)
            {
                var req = CreateRequest<PostFacebookImage>("POST");
                WWWForm form = new WWWForm();
                form.AddBinaryData("file", ImageData, fileName);
                req.SetWWWFromData(form);
                await req.Send();
                if (req.ErrorCode == (int)HttpStatusCode.Created)
                {
                    Debug.Log(" Upload to : " + req.ResponseData.url);
                    return req.ResponseData.url;
                }
                else
                {
                    Debug.LogError("Uploading error: " + req.ErrorCode.ToString());
                    return null;
                }


            }

            public static async UniTask<bool> TwitterUpload(byte[] ImageData, string fileName)
            {
                var req = CreateRequest<PostTwitterImage>("POST");
                WWWForm form = new WWWForm();
                form.AddBinaryData("file", ImageData, fileName);
                // Reads the stored social tokens from RuntimeData.user, which must be set; the
                // same fixed caption is sent with every upload.
                form.AddField("accessToken",RuntimeData.user.TwitterAccessToken);
                form.AddField("refreshToken", RuntimeData.user.TwitterRefreshToken);
                form.AddField("caption", "My race result!");
                req.SetWWWFromData(form);
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return true;
                }
                else
                {
                    Debug.LogError("Uploading error: " + req.ErrorMessage);
                    return false;
                }
            }

            /// <summary>
            /// Maps the JSON fields statusCode and message of error bodies; inside Auth this type
            /// takes precedence over Api.ForbiddenStatusCode.
            /// </summary>
            public class ForbiddenStatusCode
            {
                [JsonProperty(propertyName: "statusCode")]
                public string StatusCode
                {
                    get;
                    set;
                }

                [JsonProperty(propertyName: "message")]
                public string Message
                {
                    get;
                    set;
                }
            }
        }
	}
}
