/*
 * Declares the Colyseus schema classes that chat room state is decoded into: the room state holds
 * an id, an ordered list of messages and a map of players keyed by string. Each message embeds its
 * sender as a nested player. The indices in the Type attributes set the wire layout, not
 * declaration order, so they must match the server's schema.
 */
using Colyseus;
using Colyseus.Schema;
using System;
using UnityEngine;
using NativeWebSocket;

namespace jp.co.galvivio.Application.RoomManagement
{
    public class Attribute:Colyseus.Schema.Schema
    {
        [Type(0, "string")]
        public string dataType;
        [Type(1, "string")]
        public string dataValue;
    }
    
    public class ChatMessage : Colyseus.Schema.Schema
    {
        /// <summary>
        /// Initialised so sender is never null before the first state patch fills it.
        /// </summary>
        [Type(0, "ref", typeof(ChatPlayer))]
        public ChatPlayer sender = new ChatPlayer();

        [Type(1, "string")]
        public string content;
        
        [Type(2, "number")]
        public float sendTime;
        
        [Type(3, "number")]
        public float expiredTime;

    }
       
    public class ChatPlayer:Colyseus.Schema.Schema
    {
        [Type(0, "string")]
        public string sessionId;
        
        [Type(1, "number")]
        public float userId;
        
        [Type(2, "string")]
        public string name;
        
        [Type(3, "number")]
        public float iconId;
        
        [Type(4, "string")]
        public string iconUrl;
    }
    
    public class ChatRoomState : Schema
    {
        [Type(0, "number")]
        public float id;

        [Type(1, "array", typeof(ArraySchema<ChatMessage>))]
        public ArraySchema<ChatMessage> chatMessages = new ArraySchema<ChatMessage>();
        [Type(2, "map", typeof(MapSchema<ChatPlayer>))]
        public MapSchema<ChatPlayer> players = new MapSchema<ChatPlayer>();
    }
}
