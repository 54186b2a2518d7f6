using System.Collections.Generic;
using System.Linq;

namespace ControllerLib.Business.Scales
{
    /// <summary>
    /// Shares the pipelines (bucket channels) between the scales: 0 free, 10 asked, 20 granted,
    /// 30 refused (another scale holds the channel), 100 in use.
    /// </summary>
    public class ScaleChannel
    {
        private readonly Dictionary<int, KeyValuePair<string, int>> scales = new Dictionary<int, KeyValuePair<string, int>>();

        /// <summary>The scale's status and the channel it holds or asked for ("" and 0 when none).</summary>
        public int GetScaleBucketStatus(int scaleNo, out string bucketChannel)
        {
            lock (scales)
            {
                KeyValuePair<string, int> entry;
                if (!scales.TryGetValue(scaleNo, out entry)) entry = new KeyValuePair<string, int>(string.Empty, 0);
                bucketChannel = entry.Key;
                return entry.Value;
            }
        }

        /// <summary>
        /// Sets the scale's status on a channel. Asking (10) is granted (20) unless another scale
        /// holds the channel (granted or in use), when it is refused (30) and false returned.
        /// </summary>
        public bool SetScaleBucketStatus(string bucketChannel, int scaleNo, int status)
        {
            lock (scales)
            {
                if (status == 10)
                {
                    bool held = scales.Any(s => s.Key != scaleNo && s.Value.Key == bucketChannel && s.Value.Value >= 20 && s.Value.Value != 30);
                    scales[scaleNo] = new KeyValuePair<string, int>(bucketChannel, held ? 30 : 20);
                    return !held;
                }
                scales[scaleNo] = new KeyValuePair<string, int>(bucketChannel, status);
                return true;
            }
        }

        /// <summary>The scale gives its channel up.</summary>
        public void ClearScaleBucketStatus(int scaleNo)
        {
            lock (scales) scales.Remove(scaleNo);
        }
    }
}
