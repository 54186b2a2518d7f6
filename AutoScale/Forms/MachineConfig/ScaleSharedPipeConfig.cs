/*
 * Shows the machine ID from the shared settings dictionary and edits the server IP stored in the
 * IP attribute of DeviceService elements in BucketService.xml in the application directory. Load
 * reads the file and fills the IP box. Save reloads the file, sets the IP on each matching
 * element, writes the file back and closes. Any exception, such as a missing or malformed file, is
 * shown in a message box, and on save it leaves the form open. Saving changes only the XML file,
 * not the dictionary or ConfigModel.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace AutoScale.Forms.MachineConfig
{
    public partial class ScaleSharedPipeConfig : Form
    {
        private Dictionary<string, string> dicConfig;

        public ConfigModel ConfigModel;

        public ScaleSharedPipeConfig(Dictionary<string, string> dicConfig, ConfigModel ConfigModel)
        {
            InitializeComponent();
            this.dicConfig = dicConfig;
            this.ConfigModel = ConfigModel;
        }

        private void ScaleSharedPipeConfig_Load(object sender, EventArgs e)
        {
            try
            {
                // The machine ID is for display only: the box is disabled and save never writes it
                // back.
                if (dicConfig.ContainsKey("MachineID"))
                {
                    txtMachinID.Text = dicConfig["MachineID"];
                }
                System.Xml.XmlDocument xd = new System.Xml.XmlDocument();
                System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
                settings.IgnoreComments = true;//忽略文档里面的注释 
                // The reader closes as soon as the document is loaded, or when loading fails, so
                // the file is never left open.
                using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(AppDomain.CurrentDomain.BaseDirectory + "\\BucketService.xml", settings))
                    xd.Load(reader);
                System.Xml.XmlElement root = xd.DocumentElement;
                // GetElementsByTagName searches the whole tree, not just the root's children, so
                // if several elements carry IP, the box shows the last one's value.
                System.Xml.XmlNodeList elemList = root.GetElementsByTagName("DeviceService");
                foreach (System.Xml.XmlNode node in elemList)
                {
                    System.Xml.XmlElement element = (System.Xml.XmlElement)node;
                    if (element.GetAttributeNode("IP") != null)
                    {
                        txtServerIP.Text = element.GetAttribute("IP");
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                // The file is read again rather than reusing the document from load, so the save
                // starts from what is on disk now.
                System.Xml.XmlDocument xd = new System.Xml.XmlDocument();
                System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
                settings.IgnoreComments = true;//忽略文档里面的注释 
                // Closing the reader after the load, or when it fails, releases the file before
                // Save writes to the same path.
                using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(AppDomain.CurrentDomain.BaseDirectory + "\\BucketService.xml", settings))
                    xd.Load(reader);
                System.Xml.XmlElement root = xd.DocumentElement;
                System.Xml.XmlNodeList elemList = root.GetElementsByTagName("DeviceService");
                foreach (System.Xml.XmlNode node in elemList)
                {
                    System.Xml.XmlElement element = (System.Xml.XmlElement)node;
                    // Every DeviceService element that already has IP gets the same text, elements
                    // without it are not given one, and an empty box is written as an empty
                    // attribute.
                    if (element.GetAttributeNode("IP") != null)
                        element.SetAttribute("IP", txtServerIP.Text);
                }
                // Saving rewrites the whole file, and comments skipped while reading are not
                // written back.
                xd.Save(AppDomain.CurrentDomain.BaseDirectory + "\\BucketService.xml");

                this.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

    }
}
