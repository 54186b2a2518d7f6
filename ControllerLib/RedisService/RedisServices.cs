using System.Collections.Generic;

namespace RedisService
{
    /// <summary>The Redis servers the line's monitoring screens read the machine's state from ("host:port").</summary>
    public class RedisServices
    {
        public List<string> Endpoints { get; } = new List<string>();
    }
}
