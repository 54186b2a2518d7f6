/*
 * A window that keeps the system configuration dictionary passed to its constructor and reads it
 * when the alarm grid loads, to decide whether the grid's third column is shown. Releasing the
 * left mouse button on the close image closes the window.
 */
using AutoScale.Model;
using AutoScale.Singleton;
using ScreenMonitor.Model;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AutoScale
{
    /// <summary>
    /// AlarmList.xaml 的交互逻辑
    /// </summary>
    public partial class AlarmList : Window
    {
        /// <summary>
        /// Only the grid Loaded handler reads this. It may be null, and then the column keeps the
        /// visibility set in XAML.
        /// </summary>
        Dictionary<string, string> systemConfig;
        public AlarmList(Dictionary<string, string> systemConfig)
        {
            InitializeComponent();
            this.systemConfig = systemConfig;
        }

        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        private void dgAlarmList_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The dictionary indexer throws KeyNotFoundException when the ISOpenCHM key is
                // absent, and the catch below shows that as a message box instead of failing the
                // load.
                if (systemConfig != null && systemConfig["ISOpenCHM"] == "Y")
                {
                    dgAlarmList.Columns[2].Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

       

        private void BtnEdit_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
