/*
 * Gives the lowercase name of a PlayerType value, e.g. a member named Abc becomes "abc".
 */
using System;
using UnityEngine;

namespace jp.co.galvivio.Application.RoomManagement
{
    public static class PlayerTypeExentsion
    {
        public static string ToPlayerString(this PlayerType playerType)
        {
            return playerType.ToString().ToLower();
        }
    }
}
