using System;
using Networking.Examples;
using UnityEngine;
using UnityEngine.Host;

namespace Scenes
{
    /// <summary>
    /// The host's part for the components that no scene holds: `example NAME [SCRIPT]` on the command line runs a
    /// scene of one object with the component (ApiExample, Test) or the voice demo's panel (WELVOVEXDemo), and
    /// the player prints what they log.
    /// </summary>
    public static class Examples
    {
        public static int Run(string name, string[] args)
        {
            switch (name)
            {
                case nameof(ApiExample): Engine.RegisterScene(name, 0, () => Build.Object<ApiExample>(name)); break;
                case nameof(Test): Engine.RegisterScene(name, 0, () => Build.Object<Test>(name)); break;
                case nameof(WELVOVEXDemo): Engine.RegisterScene(name, 0, VoiceDemo); break;
                default: Console.Error.WriteLine("No example " + name + ": ApiExample, Test or WELVOVEXDemo"); return 2;
            }
            return Engine.Run(args);
        }

        /// <summary>The voice demo's panel: sign-in fields, the room number, its three buttons and the status line.</summary>
        static void VoiceDemo()
        {
            Build.CameraAndEvents();
            var canvas = Build.Canvas();
            var demo = canvas.gameObject.AddComponent<WELVOVEXDemo>();
            Build.Set(demo,
                "_usernameInputField", Build.Input("username", canvas),
                "_passwordInputField", Build.Input("password", canvas, true),
                "_roomIdInputField", Build.Input("roomId", canvas),
                "_loginButton", Build.Button("btnLogin", canvas, "Login"),
                "_joinRoomButton", Build.Button("btnJoin", canvas, "Join"),
                "_createRoomButton", Build.Button("btnCreate", canvas, "Create"),
                "_statusText", Build.Text("status", canvas),
                "_voiceCallPrefab", VoiceCall.Prefab);
        }
    }
}
