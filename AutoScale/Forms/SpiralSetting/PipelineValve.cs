/*
 * Groups one bucket number with three blower valves, which the constructor creates with handles 1,
 * 2 and 3, leaving no slot null.
 */
namespace AutoScale.Forms.SpiralSetting
{
    public class PipelineValve
    {
        public int BucketNo { get; set; }

        public BlowerBucketValve[] BlowerValves { get; set; } = new BlowerBucketValve[3];

        public PipelineValve(int BucketNo)
        {
            this.BucketNo = BucketNo;
            for (int i = 0; i < BlowerValves.Length; i++)
            {
                this.BlowerValves[i] = new BlowerBucketValve(i + 1);
            }
        }
    }
}
