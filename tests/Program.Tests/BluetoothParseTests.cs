using BluetoothDevicesAPI;
using Xunit;

namespace Program.Tests
{
    /// <summary>The readings as a trainer sends them, read the way the Bluetooth code reads them.</summary>
    public class BluetoothParseTests
    {
        static byte[] Hex(string hex) => System.Convert.FromHexString(hex.Replace(" ", ""));

        [Fact]
        public void IndoorBikeDataGivesSpeedCadencePowerAndHeartRate()
        {
            // Flags 0x0044: speed (always, bit 0 clear), cadence, power.
            var bike = ParseHelper.ParseIndoorBikeData(Hex("44 00 22 0B AA 00 B4 00"));
            Assert.Equal(28.5f, bike.speed.Value, 3);
            Assert.Equal(85f, bike.cadence);
            Assert.Equal(180f, bike.power);
            Assert.Null(bike.heartRate);

            // Flags 0x0245 with "more data": no speed; cadence, total distance (skipped), power, heart rate.
            bike = ParseHelper.ParseIndoorBikeData(Hex("55 02 B4 00 10 27 00 C8 00 8C"));
            Assert.Null(bike.speed);
            Assert.Equal(90f, bike.cadence);
            Assert.Equal(200f, bike.power);
            Assert.Equal(140f, bike.heartRate);

            // A value cut short keeps the fields before the cut.
            bike = ParseHelper.ParseIndoorBikeData(Hex("44 00 22 0B AA"));
            Assert.Equal(28.5f, bike.speed.Value, 3);
            Assert.Null(bike.cadence);
            Assert.Equal("44 00 22 0B AA", ParseHelper.ToHexStr(Hex("44 00 22 0B AA")));
        }

        [Fact]
        public void CscMeasurementsGiveRevolutionsPerMinute()
        {
            // Crank only: 100 revolutions at 1024 ticks, then 101 at 1024 + 683 ticks (0.667 s): 90 rpm.
            ParseHelper.ParseCscMeasurement(Hex("02 64 00 00 04"), out var wheel, out var first);
            ParseHelper.ParseCscMeasurement(Hex("02 65 00 AB 06"), out _, out var second);
            Assert.Null(wheel);
            Assert.Equal(90f, ParseHelper.RevolutionsPerMinute(first.Value, second.Value, true), 0);

            // The event time wraps at 16 bits; no new event gives 0.
            var late = new ParseHelper.Revolutions { count = 7, eventTime = 0xFF00 };
            var early = new ParseHelper.Revolutions { count = 8, eventTime = 0x0100 };
            Assert.Equal(120f, ParseHelper.RevolutionsPerMinute(late, early, true), 0);
            Assert.Equal(0f, ParseHelper.RevolutionsPerMinute(early, early, true));

            Assert.Equal(250f, ParseHelper.ParseCyclingPower(Hex("00 00 FA 00")));
            Assert.Equal(72f, ParseHelper.ParseHeartRate(Hex("00 48")));
            Assert.Equal(300f, ParseHelper.ParseHeartRate(Hex("01 2C 01")));
        }
    }
}
