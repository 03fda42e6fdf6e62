/*
 * Fetches the top display image list and uploads image bytes, returning the hosted URL.
 */
using System;
using System.Net;
using UniRx.Async;
using UnityEngine;
using Networking.v1_0;

namespace Networking
{
    public static partial class Api
    {
        public static class Images
        {
            public static async UniTask<TopImageInfo[]> GetTopDisplay()
            {
                var req = CreateRequest<GetTopDisplayRequest>("GET");
                await req.Send();
                if (req.ErrorMessage == null)
                {
                    return req.ResponseData.imageInfos;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't Get Top Display: " + req.ErrorMessage);
                    return null;
                }
            }

            /// <summary>
            /// Sends the bytes as multipart form data under the field name file, with the given
            /// file name.
            /// </summary>
            public static async UniTask<string> UploadImage(byte[] ImageData, string fileName)
            {
                var req = CreateRequest<UploadImageRequest>("POST");
                WWWForm form = new WWWForm();
                form.AddBinaryData("file", ImageData, fileName);
                req.SetWWWFromData(form);
                await req.Send();
                // Only ErrorCode 201 Created counts as success. Any other code, 200 included, logs
                // the code and returns null.
                if (req.ErrorCode == (int)HttpStatusCode.Created)
                {
                    UnityEngine.Debug.Log(" Upload to : " + req.ResponseData.url);
                    return req.ResponseData.url;
                }
                else
                {
                    UnityEngine.Debug.LogError("Uploading error: " + req.ErrorCode.ToString());
                    return null;
                }
            }
        }
    }
}
