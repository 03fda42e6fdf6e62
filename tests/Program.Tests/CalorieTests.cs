using Xunit;

namespace Program.Tests
{
    /// <summary>The calorie conversion of a ride (EnergyConvertHandler, as each rider's PlayerController feeds it).</summary>
    public class CalorieTests
    {
        static float Ride(EnergyConvertHandler handler, float seconds, float speed, float cadence, bool demo = false)
        {
            for (var t = 0f; t <= seconds; t += 60)
            {
                handler.Update(t, speed, cadence, demo);
            }
            return handler.KcalProperty.Value;
        }

        [Fact]
        public void AFreeRideCountsItsSpeedBandsMetsOverTheRideTime()
        {
            // 70 kg at 20 km/h (band 1030, 8 METs) for half an hour: 8 × 0.5 h × 70 × 1.05 = 294 kcal.
            Assert.Equal(294, Ride(new EnergyConvertHandler(70, EnergyConvertHandler.ActivityType.FreeRide), 1800, 20, 80));
            // Faster (band 1060, 15.8 METs) burns more for the same time.
            Assert.Equal(581, Ride(new EnergyConvertHandler(70, EnergyConvertHandler.ActivityType.FreeRide), 1800, 35, 80));
        }

        [Fact]
        public void ATrainingRideCountsFourMetsAndNothingWithoutPedallingExceptInTheDemo()
        {
            // Any other ride uses code 1010 (4 METs): 4 × 1 h × 60 × 1.05 = 252 kcal.
            Assert.Equal(252, Ride(new EnergyConvertHandler(60), 3600, 25, 85));
            // No cadence from a trainer: no calories.
            Assert.Equal(0, Ride(new EnergyConvertHandler(60), 3600, 25, 0));
            // The demo has no cadence and still counts.
            Assert.Equal(252, Ride(new EnergyConvertHandler(60), 3600, 25, 0, true));
        }
    }
}
