/*
 * Defines the Colyseus schema shapes for the game and world rooms, plus a JSON helper.
 * GameRoomState nests maps of Player, Entity and Spectator objects, and each Player nests a
 * position and a rotation schema. WorldRoomState reuses the same Player type for its own player
 * map. RoomUtils.OnReceivedDataAndParse turns a JSON string into any type with Newtonsoft,
 * returning that type's default on failure instead of throwing.
 */
using System;
using Colyseus;
using UnityEngine;
using Colyseus.Schema;
using LucidSightTools;
using Newtonsoft.Json;
using UnityEngine.SceneManagement;
using jp.co.galvivio.Application.RoomManagement.Lobby;

namespace jp.co.galvivio.Application.RoomManagement
{
    public class PlayerPosition : Schema
    {
        [Type(0, "number")]
        public float x = 0f;
        [Type(1, "number")]
        public float y = 0f;
        [Type(2, "number")]
        public float z = 0f;
    }

    public class PlayerRotation : Schema
    {
        [Type(0, "number")]
        public float x = 0f;
        [Type(1, "number")]
        public float y = 0f;
        [Type(2, "number")]
        public float z = 0f;
    }

    [Serializable]
    public class Player : Schema
    {
        [Type(0, "number")]
        public float userId;
        [Type(1, "string")]
        public string state;
        [Type(2, "string")]
        public string name;
        [Type(3, "string")]
        public string sessionId;
        [Type(4, "number")]
        public float speed;
        /// <summary>
        /// The int32 fields decode as 32-bit integers, unlike the "number" fields, which are held
        /// as floats here; userId is therefore a float.
        /// </summary>
        [Type(5, "int32")]
        public int indexRoad;
        [Type(6, "number")]
        public float videoTime;
        [Type(7, "number")]
        public float distance;
        [Type(8, "number")]
        public float offset;
        [Type(9, "number")]
        public float power;
        [Type(10, "int32")]
        public int rank;
        [Type(11, "number")]
        public float calories;
        [Type(12, "number")]
        public float time;
        [Type(13, "number")]
        public float cadence;
        [Type(14, "number")]
        public float heartRate;
        [Type(15, "number")]
        public float lacticAcid;
        [Type(16, "number")]
        public float powerMax;
        [Type(17, "number")]
        public float speedMax;
        [Type(18, "number")]
        public float pwr;
        [Type(19, "string")]
        public string type;
        /// <summary>
        /// Indices set the wire order, not declaration order: position and rotation are fields 21
        /// and 22, and owner below is field 20. These nested refs start as empty objects, so x, y
        /// and z read as zero before any patch arrives.
        /// </summary>
        [Type(21, "ref", typeof(PlayerPosition))]
        public PlayerPosition position = new PlayerPosition();
        [Type(22, "ref", typeof(PlayerRotation))]
        public PlayerRotation rotation = new PlayerRotation();
        [Type(20, "number")]
        public float owner;

        [Type(23, "number")]
        public float iconId;
        [Type(24, "string")]
        public string iconUrl;
        /// <summary>
        /// These two flags have no Type attribute, so the schema decoder leaves them alone; they
        /// hold client-side state and start false.
        /// </summary>
        public bool selected = false;
        public bool isLocalPlayer = false;
    }

    public class Spectator : Schema
    {
        [Type(0, "string")]
        public string name;
        [Type(1, "string")]
        public string sessionId;
    }

    public class GameRoomState : Schema
    {
        [Type(0, "int32")]
        public int id;
        [Type(1, "int32")]
        public int hostId;
        [Type(2, "string")]
        public string name;
        [Type(3, "string")]
        public string mode;
        [Type(4, "string")]
        public string startDate;
        [Type(5, "boolean")]
        public bool isRacing;
        [Type(6, "map", typeof(MapSchema<Player>))]
        public MapSchema<Player> players = new MapSchema<Player>();
        [Type(7, "map", typeof(MapSchema<Entity>))]
        public MapSchema<Entity> entities = new MapSchema<Entity>();
        [Type(8, "map", typeof(MapSchema<Player>))]
        public MapSchema<Player> ranking = new MapSchema<Player>();
        [Type(9, "string")]
        public string gameData;
        [Type(10, "number")]
        public float serverTime;
        [Type(11, "number")]
        public float waitingTime;
        [Type(12, "map", typeof(MapSchema<Spectator>))]
        public MapSchema<Spectator> spectators = new MapSchema<Spectator>();
    }

    public class WorldRoomState : Schema
    {
        [Type(0, "string")]
        public string id;
        [Type(1, "string")]
        public string name;
        [Type(2, "map", typeof(MapSchema<Player>))]
        public MapSchema<Player> players = new MapSchema<Player>();
    }


    public class RoomUtils
    {
        /// <summary>
        /// Logs the raw text first, then deserializes it. Any exception, such as one from malformed
        /// JSON, is logged and swallowed. For example, parsing "{" into a class type returns null
        /// and into int returns 0, so callers must check for the default.
        /// </summary>
        public static T OnReceivedDataAndParse<T>(string data)
        {
            LSLog.Log("Parse Data: " + data);
            try
            {
                return JsonConvert.DeserializeObject<T>(data);
            }
            catch (System.Exception ex)
            {
                Debug.LogError("Error: " + ex.Message);
                return default(T);
            }
        }
    }
}
