// Stand-in for NativeWebSocket: the WebSocket close codes (RFC 6455) and the helper that maps a numeric code to them.
using System;

namespace NativeWebSocket
{
    public enum WebSocketCloseCode
    {
        NotSet = 0,
        Normal = 1000,
        Away = 1001,
        Undefined = 1004,
        Abnormal = 1006,
        ServerError = 1011,
    }

    public static class WebSocketHelpers
    {
        /// <summary>A code that is not one of the enum's values maps to Undefined.</summary>
        public static WebSocketCloseCode ParseCloseCodeEnum(int closeCode) =>
            Enum.IsDefined(typeof(WebSocketCloseCode), closeCode) ? (WebSocketCloseCode)closeCode : WebSocketCloseCode.Undefined;
    }
}
