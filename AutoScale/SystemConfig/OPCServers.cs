using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Opc.Ua.Reference.Client.Device;

namespace AutoScale.SystemConfig
{
    /// <summary>
    /// The PLCs the program talks to, read once from OPCServers.xml beside the program: each
    /// server with its groups of tags (see the file's head for its layout), and the Redis servers.
    /// </summary>
    public static class OPCServers
    {
        private static readonly string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OPCServers.xml");

        public static List<Server> opcServices = Load(file);

        /// <summary>The Redis servers of the same file (its Redis elements).</summary>
        public static RedisService.RedisServices RedisServices = LoadRedis(file);

        public static RedisService.RedisServices LoadRedis(string path)
        {
            var redis = new RedisService.RedisServices();
            if (File.Exists(path))
                redis.Endpoints.AddRange(XDocument.Load(path).Root.Elements("Redis").Select(r => (string)r.Attribute("Endpoint")));
            return redis;
        }

        /// <summary>The servers of the file; none when the file is missing.</summary>
        public static List<Server> Load(string path)
        {
            if (!File.Exists(path)) return new List<Server>();
            return XDocument.Load(path).Root.Elements("Server").Select(s => new Server
            {
                Name = (string)s.Attribute("Name"),
                Num = (int?)s.Attribute("Num") ?? 0,
                CommType = (int?)s.Attribute("CommType") ?? 0,
                Endpoint = (string)s.Attribute("Endpoint"),
                Groups = s.Elements("Group").Select(g => new Group
                {
                    Name = (string)g.Attribute("Name"),
                    Num = (int?)g.Attribute("Num") ?? 0,
                    Items = g.Elements("Item").Select(LoadItem).ToList()
                }).ToList()
            }).ToList();
        }

        private static Item LoadItem(XElement i)
        {
            int size = (int?)i.Attribute("Byte") ?? 1, digits = (int?)i.Attribute("DecimalDigit") ?? 0;
            return new Item
            {
                NodeId = (string)i.Attribute("NodeId"),
                ClientHandle = (int?)i.Attribute("ClientHandle") ?? 0,
                ServerHandle = (int?)i.Attribute("ServerHandle") ?? 0,
                Name = (string)i.Attribute("Name"),
                Description = (string)i.Attribute("Description"),
                LanguageCode = (string)i.Attribute("LanguageCode"),
                Type = (string)i.Attribute("Type") ?? string.Empty,
                Byte = size,
                DecimalDigit = digits,
                SamplingInterval = (double?)i.Attribute("SamplingInterval") ?? 1000d,
                Path = (string)i.Attribute("Path"),
                MinValue = (double?)i.Attribute("MinValue") ?? 0d,
                MaxValue = (double?)i.Attribute("MaxValue") ?? 0d,
                Value = PlcValue((string)i.Attribute("Value"), size),
                DefaultValue = ShownDefault((string)i.Attribute("DefaultValue"), (string)i.Attribute("Value"), size, digits)
            };
        }

        /// <summary>
        /// The value restoring the defaults shows (UCNumericSetting): DefaultValue as written, in
        /// shown units; without one, the configured Value scaled by its decimals.
        /// </summary>
        private static object ShownDefault(string shown, string raw, int size, int digits)
        {
            bool bit;
            if (shown != null) return bool.TryParse(shown, out bit) ? (object)bit : decimal.Parse(shown, CultureInfo.InvariantCulture);
            object value = PlcValue(raw, size);
            return value == null || value is bool ? value : (object)(Convert.ToDecimal(value) / (decimal)Math.Pow(10, digits));
        }

        /// <summary>A bit as bool, a word as Int16 (Byte 1) or Int32 (Byte 2), as the PLC holds it.</summary>
        private static object PlcValue(string text, int size)
        {
            bool bit;
            if (string.IsNullOrWhiteSpace(text)) return null;
            if (bool.TryParse(text, out bit)) return bit;
            long word = long.Parse(text, CultureInfo.InvariantCulture);
            return size == 2 ? (object)(int)word : (short)word;
        }
    }
}
