/*
 * Data holder pairing a tank number with low and high frequency, interval and length values, keyed
 * by ID.
 */
namespace FormSystem.Model
{
    public class BucketFrequencyModel
    {
        public int ID { get; set; }
        public int TankNo { get; set; }
        public int LowFrequency { get; set; }
        public int HighFrequency { get; set; }
        public int Interval { get; set; }
        public int Length { get; set; }
    }
}
