// STAND-IN for the client of the vendor's alarm service (a web service these machines cannot
// reach). It keeps the alarms it is sent and answers "SUC", and refuses ("ERR") none or an alarm of
// a service number it does not know; it knows the service numbers listed in the OAServiceTags
// setting on this machine (comma-separated) and no others.
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace UserControlServices
{
    /// <summary>One alarm text of a machine, in Chinese and English.</summary>
    public class oaAlarmModel
    {
        public string ServiceTag { get; set; }
        public string AlarmGroup { get; set; }
        public string AlarmCode { get; set; }
        public string AlarmMsg { get; set; }
        public string AlarmMsg_EN { get; set; }
    }

    public class WinOAWebService
    {
        /// <summary>Every alarm received, in order.</summary>
        public static readonly List<oaAlarmModel> Received = new List<oaAlarmModel>();

        /// <summary>1 when the service number is known to the service, 0 otherwise.</summary>
        public int GetSrvStatus(string serviceTag)
        {
            string[] known = (ConfigurationManager.AppSettings["OAServiceTags"] ?? string.Empty).Split(',').Select(t => t.Trim()).ToArray();
            return known.Contains(serviceTag) ? 1 : 0;
        }

        /// <summary>Keeps the alarms; "SUC" when they are taken, "ERR" for none or one of an unknown service number.</summary>
        public string SaveAlarmInfo(oaAlarmModel[] alarms)
        {
            if (alarms == null || alarms.Length == 0 || alarms.Any(a => GetSrvStatus(a.ServiceTag) != 1)) return "ERR";
            lock (Received) Received.AddRange(alarms);
            return "SUC";
        }
    }
}
