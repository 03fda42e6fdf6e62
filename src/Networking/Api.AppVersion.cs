/*
 * Fetches app version info from the server, with the build's environment and the running platform
 * sent as query parameters. Both methods build the same request type. The second adds an
 * assetVersion filter and, unlike the first, leaves RuntimeData untouched. On failure each logs
 * the error and returns null.
 */
using System;
using UniRx.Async;
using Networking.v1_0;

namespace Networking
{
	public static partial class Api
	{
		public static class AppVersion
		{
            public static async UniTask<WELVOVEX.AppVersionInfo> GetAppVersionInfoLatest()
            {
                var req = CreateRequest<GetAppVersionInfoRequest>();
                req.AddParam("environment", AddressableUtils.Preset.AddressableManager.BuildInfo.Environment);
                req.AddParam("platform", UnityEngine.Application.platform.ToPlatformString());

                await req.Send();

                if (req.ErrorMessage == null)
                {
                    // The latest version info is cached here so other code can read it without
                    // another request; the version-specific call below never writes this field.
                    RuntimeData.appVersion = req.ResponseData.appVersion;
                    return req.ResponseData.appVersion;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't get appversion: " + req.ErrorMessage);
                    return null;
                }
            }

            public static async UniTask<WELVOVEX.AppVersionInfo> GetAppVersionInfo(string assetVersion)
            {
                var req = CreateRequest<GetAppVersionInfoRequest>();
                req.AddParam("environment", AddressableUtils.Preset.AddressableManager.BuildInfo.Environment);
                req.AddParam("platform", UnityEngine.Application.platform.ToPlatformString());
                // This is the only difference from GetAppVersionInfoLatest: the same endpoint
                // narrowed to one asset version.
                req.AddParam("assetVersion", assetVersion);

                await req.Send();

                if (req.ErrorMessage == null)
                {
                    return req.ResponseData.appVersion;
                }
                else
                {
                    UnityEngine.Debug.LogError("Can't get appversion: " + req.ErrorMessage);
                    return null;
                }
            }
		}
	}
}
