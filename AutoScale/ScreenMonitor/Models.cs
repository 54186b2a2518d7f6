using System.Collections.Generic;

namespace ScreenMonitor.Common
{
    /// <summary>The multi-scale monitoring screen's settings (ScaleSetting.xml, MonitorScalesF).</summary>
    public class MonitorScaleFModel
    {
        public string show;
        public string num;
        public List<MonitorScaleModel> monitorScales = new List<MonitorScaleModel>();
    }

    /// <summary>One line's scales on the monitoring screen and the MQTT feed they come from.</summary>
    public class MonitorScaleModel
    {
        public string lineNo, mainShow, rubberShow, mixerShow, tabShow;
        public string[][] scaleTypes;
        public string IP;
        public int port;
        public string pwd, uid, SubTopic, format;
    }

    /// <summary>The big-screen display's settings (ScaleSetting.xml, ScreenScales).</summary>
    public class ScreenScalesModel
    {
        public string show;
        public string num;
        public List<ScreenScalesMQTT> scalesMQTTList = new List<ScreenScalesMQTT>();
    }

    /// <summary>One line's MQTT feed for the big screen.</summary>
    public class ScreenScalesMQTT
    {
        public string line, IP;
        public int port;
        public string pwd, uid, SubTopic, format;
    }
}
namespace ScreenMonitor { internal static class Namespace { } }
namespace ScreenMonitor.Model { internal static class Namespace { } }
