/*
 * Reads monitoring settings from ScaleSetting.xml in the application's base directory into two
 * shared static models. The static constructor creates both models, then parses the file once for
 * the MonitorScalesF section and once for the ScreenScales section, so the first access to the
 * class does the loading. Each scale child's attributes become a MonitorScaleModel or
 * ScreenScalesMQTT entry. Any error is logged and ends that section's parse, leaving the model
 * with whatever was filled so far. Calling either public Get method again re-reads the file and
 * rebuilds its list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using ScreenMonitor.Common;

namespace AutoScale.CommonClass
{
    public static class MonitorSetting
    {
        /// <summary>
        /// The models are created before parsing, so both fields are non-null even when the file is
        /// missing or invalid.
        /// </summary>
        static MonitorSetting()
        {
            monitorScaleF = new MonitorScaleFModel();
            screenScales = new ScreenScalesModel();
            GetTabScalesFSettingXml();
            GetMainScalesSettingXml();
        }

        /// <summary>
        /// 全局变量, 存储监控多秤的监控配置信息
        /// </summary>
        public static MonitorScaleFModel monitorScaleF;

        public static ScreenScalesModel screenScales;


        public static void GetTabScalesFSettingXml()
        {
            try
            {
                XmlDocument xDoc = new XmlDocument();
                //加载忽略注释的配置文件
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreComments = true;
                using (XmlReader reader = XmlReader.Create(AppDomain.CurrentDomain.BaseDirectory + "\\ScaleSetting.xml", settings))
                    xDoc.Load(reader);
                XmlElement xElem = xDoc.DocumentElement;
                // GetElementsByTagName matches at any depth. With several MonitorScalesF elements,
                // each pass overwrites show, num and the list, so the last one wins.
                XmlNodeList xNodeL = xElem.GetElementsByTagName("MonitorScalesF");
                xDoc = null;
                foreach (XmlNode fsNode in xNodeL)
                {
                    // Upper-cased so readers can compare without regard to the case used in the
                    // file.
                    monitorScaleF.show = GetXmlValue(fsNode, "show").ToUpper();
                    monitorScaleF.num = GetXmlValue(fsNode, "num");
                    monitorScaleF.monitorScales = new List<MonitorScaleModel>();
                    // Every child is read as a scale. A non-element child such as text has no
                    // attribute collection, so the exception it raises stops the parse with the
                    // list partly built.
                    XmlNodeList xScaleNodeL = ((XmlElement)fsNode).ChildNodes;
                    foreach (XmlNode scaleNode in xScaleNodeL)
                    {
                        //调用方法获取scale节点下秤配置
                        MonitorScaleModel mscalModel = GetMScaleSetting(scaleNode);
                        monitorScaleF.monitorScales.Add(mscalModel);
                    }
                }

            }
            catch (Exception e)
            {
                Common.Log.GetIns().WriteErrorLog(e, Common.Log.LogType.Ex);
            }
        }

        public static void GetMainScalesSettingXml()
        {
            try
            {
                XmlDocument xDoc = new XmlDocument();
                //加载忽略注释的配置文件
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreComments = true;
                using (XmlReader reader = XmlReader.Create(AppDomain.CurrentDomain.BaseDirectory + "\\ScaleSetting.xml", settings))
                    xDoc.Load(reader);
                XmlElement xElem = xDoc.DocumentElement;
                // The same file is read again; here the children become ScreenScalesMQTT entries
                // rather than MonitorScaleModel.
                XmlNodeList xNodeL = xElem.GetElementsByTagName("ScreenScales");
                xDoc = null;
                foreach (XmlNode fsNode in xNodeL)
                {
                    screenScales.show = GetXmlValue(fsNode, "show").ToUpper();
                    screenScales.num = GetXmlValue(fsNode, "num");
                    screenScales.scalesMQTTList = new List<ScreenScalesMQTT>();
                    XmlNodeList xScaleNodeL = ((XmlElement)fsNode).ChildNodes;
                    foreach (XmlNode scaleNode in xScaleNodeL)
                    {
                        ScreenScalesMQTT mqModel = new ScreenScalesMQTT();
                        mqModel.line = GetXmlValue(scaleNode, "line");
                        mqModel.IP = GetXmlValue(scaleNode, "IP");
                        // port is converted only when present, and otherwise keeps the model
                        // default. A non-numeric value throws FormatException and ends the parse.
                        if (GetXmlValue(scaleNode, "port") != String.Empty)
                            mqModel.port = Convert.ToInt32(GetXmlValue(scaleNode, "port"));
                        mqModel.pwd = GetXmlValue(scaleNode, "pwd");
                        mqModel.uid = GetXmlValue(scaleNode, "uid");
                        mqModel.SubTopic = GetXmlValue(scaleNode, "SubTopic");
                        mqModel.format = GetXmlValue(scaleNode, "format");
                        screenScales.scalesMQTTList.Add(mqModel);
                    }
                }

            }
            catch (Exception e)
            {
                Common.Log.GetIns().WriteErrorLog(e, Common.Log.LogType.Ex);
            }
        }

        /// <summary>
        /// Returns the named attribute's value, or String.Empty when the attribute is absent. A
        /// node without an attribute collection throws.
        /// </summary>
        private static string GetXmlValue(XmlNode xmlNode, string pName)
        {
            if (xmlNode.Attributes.GetNamedItem(pName) != null)
                return xmlNode.Attributes[pName].Value;
            return String.Empty;
        }


        /// <summary>
        /// 获得单个scale节点下秤的配置
        /// </summary>
        /// <param name="scaleNode"></param>
        /// <returns></returns>
        private static MonitorScaleModel GetMScaleSetting(XmlNode scaleNode)
        {

            // Unset attributes come back as empty strings, except scaleTypes and port, which keep
            // their model defaults.
            MonitorScaleModel mscalModel = new MonitorScaleModel();
            mscalModel.lineNo = GetXmlValue(scaleNode, "lineNo");
            mscalModel.mainShow = GetXmlValue(scaleNode, "mainShow");
            mscalModel.rubberShow = GetXmlValue(scaleNode, "rubberShow");
            mscalModel.mixerShow = GetXmlValue(scaleNode, "mixerShow");
            mscalModel.tabShow = GetXmlValue(scaleNode, "tabShow");
            //获得节点scaleType值
            string scaleType = GetXmlValue(scaleNode, "scaleType");
            if (!String.IsNullOrEmpty(scaleType))//存在说明只显示需要监控的秤
            {
                // scaleType is a comma-separated list of colon-separated triples: "A:1:x,B:2:y"
                // gives [["A","1","x"],["B","2","y"]]. Parts after the third are dropped. An entry
                // with fewer than three parts throws IndexOutOfRangeException up to the calling
                // method's catch.
                mscalModel.scaleTypes =
                    scaleType.Split(new char[] { ',' }).
                    Select((x) => { return new string[] { x.Split(new char[] { ':' })[0], x.Split(new char[] { ':' })[1], x.Split(new char[] { ':' })[2] }; }).ToArray();
            }
            mscalModel.IP = GetXmlValue(scaleNode, "IP"); 
            if (GetXmlValue(scaleNode, "port") != String.Empty)
                mscalModel.port = Convert.ToInt32(GetXmlValue(scaleNode, "port"));
            mscalModel.pwd = GetXmlValue(scaleNode, "pwd");
            mscalModel.uid = GetXmlValue(scaleNode, "uid");
            mscalModel.SubTopic = GetXmlValue(scaleNode, "SubTopic");
            mscalModel.format = GetXmlValue(scaleNode, "format");
            return mscalModel;

        }


    }
}
