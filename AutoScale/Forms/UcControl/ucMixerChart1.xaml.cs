/*
 * Draws live mixer pressure, speed and temperature curves against elapsed time, using a sample
 * list supplied by the caller. Loaded sets up the axes, three curve sources, two hidden
 * range-holding lines and a one-second timer, and does so only on the first load. ChartRun enables
 * redrawing, Unloaded pauses it, and a later Loaded resumes it. Each tick, AnimatedPlot locks the
 * shared list, picks the time axis range from the sample count and times, then refills all three
 * curves from copies of the list and fits the view.
 */
using Common;
using ControllerLib.Business.Component;
using ControllerLib.Business.Model;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace AutoScale.Forms.UcControl
{
    /// <summary>
    /// ucMixerChart1.xaml 的交互逻辑
    /// </summary>
    public partial class ucMixerChart1 : UserControl
    {

        private ObservableDataSource<MixerProcessModel> pPressure = new ObservableDataSource<MixerProcessModel>();
        private ObservableDataSource<MixerProcessModel> pSpeed = new ObservableDataSource<MixerProcessModel>();
        private ObservableDataSource<MixerProcessModel> pTemperature = new ObservableDataSource<MixerProcessModel>();
        private ObservableDataSource<MixerProcessModel> pYMax = new ObservableDataSource<MixerProcessModel>();
        private ObservableDataSource<MixerProcessModel> pXMax = new ObservableDataSource<MixerProcessModel>();
        private DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// Loaded fires on every reshow. This flag keeps the axis setup, data mappings and Tick
        /// subscription to the first one, so the handler is never attached twice.
        /// </summary>
        private bool IsLoad = false;
        /// <summary>Set by ChartRun: the chart redraws whenever it is shown.</summary>
        private bool IsRun = false;


        /// <summary>
        /// Owned by the caller, who may keep adding samples. AnimatedPlot reads it only inside a
        /// lock on this object.
        /// </summary>
        private List<MixerProcessModel> MixerProcessCharts;
        public ucMixerChart1(List<MixerProcessModel> MixerProcessCharts)
        {
            InitializeComponent();
            this.MixerProcessCharts = MixerProcessCharts;
        }
        public ucMixerChart1()
        {
            InitializeComponent();

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!IsLoad)
                {
                    //坐标轴X间隔
                    this.TimeSpanAxis.FixedStep = MachineAttribute.XInterval;
                    //坐标轴Y间隔
                    this.VerticalTimeSpanAxis.FixedStep = MachineAttribute.YInterval1;

                    //配置Y轴上限
                    this.pYMax.SetYMapping(Y => Y.OrderRank);
                    // The two points at Y 0 and Y YMax1 exist only to make the fitted view span
                    // zero to YMax1, whatever the measured values are.
                    this.pYMax.AppendAsync(Dispatcher,
                       new MixerProcessModel()
                       {
                           OrderRank = 0,
                           OrderRankTimeSpan = new TimeSpan(0),
                       });
                    this.pYMax.AppendAsync(Dispatcher,
                         new MixerProcessModel()
                         {
                             OrderRank = MachineAttribute.YMax1,
                             OrderRankTimeSpan = new TimeSpan(0),
                         });
                    // With zero thickness the helper line is not drawn, yet its points still widen
                    // the fitted area.
                    this.lineGraphMaxY.StrokeThickness = 0;
                    this.lineGraphMaxY.DataSource = this.pYMax;


                    //配置X轴上限
                    this.pXMax.SetXMapping(X => TimeSpanAxis.ConvertToDouble(X.OrderRankTimeSpan));
                    // This point at XLength seconds keeps the first view as wide as the configured
                    // length.
                    this.pXMax.AppendAsync(Dispatcher, new MixerProcessModel()
                    {
                        OrderRank = 0,
                        OrderRankTimeSpan = new TimeSpan(0, 0, MachineAttribute.XLength),
                    });
                    this.lineGraphMaxX.StrokeThickness = 0;
                    this.lineGraphMaxX.DataSource = this.pXMax;

                    

                    //配置压力搅拌实时监控
                    this.pPressure.SetXYMapping(p =>
                            new Point(this.TimeSpanAxis.ConvertToDouble(p.OrderRankTimeSpan), p.ActualPressure));
                    // Pressure, speed and temperature share one X mapping, the sample's
                    // OrderRankTimeSpan through the time axis. They differ only in the measured
                    // value used for Y and in pen colour.
                    this.lineGraphPressure.LinePen =
                        new Pen(new SolidColorBrush(Colors.Brown), 1.5);
                    this.lineGraphPressure.DataSource = this.pPressure;

                    //配置速度搅拌实时监控
                    this.pSpeed.SetXYMapping(p =>
                         new Point(this.TimeSpanAxis.ConvertToDouble(p.OrderRankTimeSpan), p.ActualSpeed));
                    this.lineGraphSpeed.LinePen =
                        new Pen(new SolidColorBrush(Colors.Green), 1.5);
                    this.lineGraphSpeed.DataSource = this.pSpeed;

                    //配置温度实时监控
                    this.pTemperature.SetXYMapping(p =>
                          new Point(this.TimeSpanAxis.ConvertToDouble(p.OrderRankTimeSpan), p.ActualTemperature));
                    this.lineGraphTemperature.LinePen =
                        new Pen(new SolidColorBrush(Colors.Red), 1.5);
                    this.lineGraphTemperature.DataSource = this.pTemperature;

                    // The Tick handler is attached inside the one-time block, so one redraw a
                    // second is the most that happens.
                    timer.Interval = TimeSpan.FromSeconds(1);
                    timer.Tick += AnimatedPlot;
                    IsLoad = true;
                }
                // Shown again (its tab chosen again): a started chart goes on redrawing.
                if (IsRun) timer.Start();

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }



        }
        /// <summary>
        /// Picks the time axis range, then reloads all three curves. Once the list holds more
        /// samples than XLength, the axis spans the smallest to the largest OrderRankTimeSpan and
        /// the helper point is not put back. Otherwise it stays a fixed window from zero to XLength
        /// seconds, with the helper point at XLength. For XLength 30, 20 samples give a 0 to 30 s
        /// axis, and 40 samples taken from 5 s to 44 s give a 5 to 44 s axis.
        /// </summary>
        private void AnimatedPlot(object sender, EventArgs e)
        {
            try
            {
                lock (MixerProcessCharts)
                {
                    // The timer is paused while this runs, and finally restarts it whether or not
                    // an exception was logged.
                    timer.Stop();
                    pXMax.Collection.Clear();
                    if (MixerProcessCharts.Count > 0 && MixerProcessCharts.Count > MachineAttribute.XLength)
                    {
                        // Min and Max scan every sample, so samples need not be in time order.
                        // SetConversion maps minT to 0 and maxT to 1.
                        TimeSpan minT = MixerProcessCharts.Min(or => or.OrderRankTimeSpan);
                        TimeSpan maxT = MixerProcessCharts.Max(or => or.OrderRankTimeSpan);
                        this.TimeSpanAxis.SetConversion(0, minT, 1, maxT);
                    }
                    else
                    {
                        this.pXMax.AppendAsync(Dispatcher, new MixerProcessModel()
                        {
                            OrderRank = 0,
                            OrderRankTimeSpan = new TimeSpan(0, 0, MachineAttribute.XLength),
                        });
                        this.TimeSpanAxis.SetConversion(0, new TimeSpan(0), 1, new TimeSpan(0, 0, MachineAttribute.XLength));
                    }

                    pPressure.Collection.Clear();
                    pSpeed.Collection.Clear();
                    pTemperature.Collection.Clear();
                    if (MixerProcessCharts.Count > 0)
                    {
                        // Each curve gets its own copy taken under the lock, so the three curves
                        // show the same samples.
                        pPressure.AppendMany(MixerProcessCharts.ToList());
                        pSpeed.AppendMany(MixerProcessCharts.ToList());
                        pTemperature.AppendMany(MixerProcessCharts.ToList());
                    }

                    // Fitting runs last, after the sources are refilled, so it covers the new data
                    // together with the hidden range lines.
                    this.plotter.Viewport.FitToView();
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
            finally
            {
                timer.Start();
            }



        }

        /// <summary>
        /// Redrawing stays enabled through later hide-and-show cycles. Restarting the timer pushes
        /// the next tick a full second out.
        /// </summary>
        public void ChartRun()
        {
            IsRun = true;
            if (timer != null)
            {
                timer.Stop();
                timer.Start();
            }
        }

        /// <summary>Hidden (its tab left, or the screen closed): no redraws until it is shown again.</summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Because IsRun stays set, Loaded will start the timer again when the control is
            // shown.
            timer.Stop();
        }
    }
}
