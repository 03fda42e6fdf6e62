using System;
using System.Collections.Concurrent;
using UnityEngine;

namespace BluetoothDevicesAPI
{
    /// <summary>
    /// The ALINCO fitness bikes (AFB6119 and its kin): a fitness machine that reports like FTMS and also takes
    /// commands through the Fitness Machine Control Point (2AD9): start, stop, resistance level and incline.
    /// </summary>
    public class AFB6119 : FTMS
    {
        /// <summary>A command from the game, as JSON: "Start", "Stop" or "SetData" with the level and incline.</summary>
        [Serializable]
        public class CommandInfo
        {
            public string command;
            public int ResistanceLevel;
            public int incline;
        }

        // Control point op codes.
        private const byte RequestControl = 0x00;
        private const byte SetTargetInclination = 0x03;
        private const byte SetTargetResistanceLevel = 0x04;
        private const byte StartOrResume = 0x07;
        private const byte StopOrPause = 0x08;

        private readonly ConcurrentQueue<byte[]> commands = new ConcurrentQueue<byte[]>();

        public AFB6119()
        {
            AddServiceCharacteristic("1826", "2AD9", FLAG_WRITE | FLAG_INDICATE, UpdateControlPoint, GetPendingCommand);
        }

        public override BLE_DEVICE GetDeviceType()
        {
            return BLE_DEVICE.AFB6119;
        }

        /// <summary>Queues the control point writes for one command; ExecCommand sends them one by one.</summary>
        public void SetData(string json)
        {
            CommandInfo info = JsonUtility.FromJson<CommandInfo>(json);
            if (info == null)
            {
                return;
            }
            switch (info.command)
            {
                case "Start":
                    commands.Enqueue(new[] { RequestControl });
                    commands.Enqueue(new[] { StartOrResume });
                    break;
                case "Stop":
                    commands.Enqueue(new byte[] { StopOrPause, 0x01 });
                    break;
                case "SetData":
                    // Resistance in steps of 0.1 (one byte), incline in 0.1 % (signed, two bytes).
                    commands.Enqueue(new[] { RequestControl });
                    commands.Enqueue(new[] { SetTargetResistanceLevel, (byte)Mathf.Clamp(info.ResistanceLevel * 10, 0, 255) });
                    short incline = (short)(info.incline * 10);
                    commands.Enqueue(new[] { SetTargetInclination, (byte)(incline & 0xFF), (byte)(incline >> 8 & 0xFF) });
                    break;
                default:
                    Debug.Log("AFB6119: unknown command " + info.command);
                    break;
            }
        }

        private bool GetPendingCommand(out uint command, out byte[] data)
        {
            if (commands.TryDequeue(out data))
            {
                command = FLAG_WRITE;
                return true;
            }
            command = 0;
            return false;
        }

        /// <summary>The control point's response: 80, the op code answered, and the result (01 is success).</summary>
        private int UpdateControlPoint(byte[] data)
        {
            if (data != null && data.Length >= 3 && data[0] == 0x80)
            {
                Debug.Log($"AFB6119: control point op {data[1]:X2} result {data[2]:X2}");
            }
            return 0;
        }
    }
}
