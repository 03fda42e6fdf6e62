/*
 * Marks or unmarks an item as a favorite by sending its related type and id, and returns whether
 * the server accepted the change.
 */
using System;
using UniRx.Async;

namespace Networking
{
    public static partial class Api
    {
        public static class Favorite
        {
            /// <summary>
            /// type defaults to "course", so other item kinds pass their own type string with the
            /// same id field.
            /// </summary>
            public static async UniTask<bool> SetFavoriteCourse(int courseId, string type = "course")
            {
                var postObject = new PostFavoriteCourseRequest.PostObject
                {
                    RelatedType = type,
                    RelatedId = courseId
                };

                var req = CreateRequest<PostFavoriteCourseRequest>("POST");
                req.SetPostData(postObject);

                await req.Send();
                
                if (req.ErrorMessage == null)
                {
                    return true;
                }

                UnityEngine.Debug.LogError("Can't set favorite: " + req.ErrorMessage);
                return false;
            }

            public static async UniTask<bool> DeleteFavoriteCourse(int courseId, string type = "course")
            {
                var postObject = new DeleteFavoriteCourseRequest.DeleteObject()
                {
                    RelatedType = type,
                    RelatedId = courseId
                };

                // The body is sent with a DELETE; unlike SetFavoriteCourse, this method does not
                // log a failure.
                var req = CreateRequest<DeleteFavoriteCourseRequest>("DELETE");
                req.SetPostData(postObject);

                await req.Send();
                
                if (req.ErrorMessage == null)
                {
                    return true;
                }

                return false;
            }
        }
    }
}
