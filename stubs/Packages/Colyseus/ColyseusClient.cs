// Stand-in for the Colyseus SDK: ColyseusClient, which joins rooms. It talks to the in-process room server
// (Colyseus/RoomServer) when the endpoint names this machine (ws://127.0.0.1 or ws://localhost); any other
// endpoint fails to connect.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Colyseus.Schema;
using Colyseus.Server;
using Newtonsoft.Json.Linq;

namespace Colyseus
{
    public class ColyseusClient
    {
        public string Endpoint { get; }

        public ColyseusClient(string endpoint) { Endpoint = endpoint; }

        public Task<ColyseusRoom<T>> JoinOrCreate<T>(string roomName, Dictionary<string, object> options = null) where T : new() =>
            Connect<T>(JoinMethod.JoinOrCreate, roomName, options);

        public Task<ColyseusRoom<T>> Join<T>(string roomName, Dictionary<string, object> options = null) where T : new() =>
            Connect<T>(JoinMethod.Join, roomName, options);

        public Task<ColyseusRoom<T>> Create<T>(string roomName, Dictionary<string, object> options = null) where T : new() =>
            Connect<T>(JoinMethod.Create, roomName, options);

        public Task<ColyseusRoom<T>> JoinById<T>(string roomId, Dictionary<string, object> options = null) where T : new() =>
            Connect<T>(JoinMethod.JoinById, roomId, options);

        async Task<ColyseusRoom<T>> Connect<T>(JoinMethod method, string target, Dictionary<string, object> options) where T : new()
        {
            // Unlike the Colyseus SDK, which opens a WebSocket to any server it can reach, this
            // stub fails every endpoint that is not on this machine with code 1006, before any
            // network call.
            if (!IsLocal(Endpoint))
                throw new MatchMakeException(1006, $"Unable to connect to '{Endpoint}'");
            var room = new ColyseusRoom<T>();
            var reply = await RoomServer.Join(method, target, options == null ? new JObject() : JObject.FromObject(options), room);
            try
            {
                if (reply.State != null && typeof(Schema.Schema).IsAssignableFrom(typeof(T)))
                    Decoder.Validate(typeof(T), reply.State);
            }
            catch (SchemaMismatchException)
            {
                RoomServer.Leave(reply.Client, true);
                throw;
            }
            room.Open(reply);
            return room;
        }

        static bool IsLocal(string endpoint) =>
            Uri.TryCreate(endpoint, UriKind.Absolute, out var uri)
            && (uri.Scheme == "ws" || uri.Scheme == "wss" || uri.Scheme == "http" || uri.Scheme == "https")
            && (uri.IsLoopback);
    }
}
