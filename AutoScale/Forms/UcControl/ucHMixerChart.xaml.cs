/*
 * Draws live mixer current and temperature curves against elapsed time, using a sample list the
 * caller passes in. Loaded sets up the axes, the curve sources and a one-second timer once.
 * ChartRun turns redrawing on, and Loaded and Unloaded start and stop the timer as the control is
 * shown and hidden. On each tick, AnimatedPlot locks the shared list, picks the time axis range
 * and reloads both curves from a copy of the list. Two hidden helper lines hold the Y range from
 * zero to the configured maximum and, while there are few samples, the X range out to the
 * configured length.
 */
using ControllerLib.Business.Component;
using ControllerLib.Business.Model;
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
    /// ucHMixerChart.xaml 的交互逻辑
    /// </summary>
    public partial class ucHMixerChart : UserControl
    {
        private ObservableDataSource<MixerProcessModel> pCurrent = new ObservableDataSource<MixerProcessModel>();
        private ObservableDataSource<MixerProcessModel> pTemperature = new ObservableDataSource<MixerProcessModel>();
        private ObservableDataSource<MixerProcessModel> pYMax = new ObservableDataSource<MixerProcessModel>();
        private ObservableDataSource<MixerProcessModel> pXMax = new ObservableDataSource<MixerProcessModel>();
        private DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// Guards the one-time setup, because Loaded runs again each time the control is shown.
        /// Without it, Tick would get a second handler and each second would redraw twice.
        /// </summary>
        private bool IsLoad = false;
        /// <summary>Set by ChartRun: the chart redraws whenever it is shown.</summary>
        private bool IsRun = false;

        /// <summary>
        /// The list is shared with the caller, and AnimatedPlot locks this same object while it
        /// reads it.
        /// </summary>
        private List<MixerProcessModel> MixerProcessCharts;
        public ucHMixerChart(List<MixerProcessModel> MixerProcessCharts)
        {
            InitializeComponent();
            this.MixerProcessCharts = MixerProcessCharts;
        }
        public ucHMixerChart()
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
                    this.VerticalTimeSpanAxis.FixedStep = MachineAttribute.YInterval2;

                    //配置Y轴上限
                    this.pYMax.SetYMapping(Y => Y.OrderRank);
                    // Two points at Y 0 and Y YMax2 give this line a vertical extent, so fitting
                    // the view keeps zero to YMax2 visible.
                    this.pYMax.AppendAsync(Dispatcher,
                       new MixerProcessModel()
                       {
                           OrderRank = 0,
                           OrderRankTimeSpan = new TimeSpan(0),
                       });
                    this.pYMax.AppendAsync(Dispatcher,
                         new MixerProcessModel()
                         {
                             OrderRank = MachineAttribute.YMax2,
                             OrderRankTimeSpan = new TimeSpan(0),
                         });
                    // Zero thickness hides the line, but its points still count toward the area
                    // the view fits.
                    this.lineGraphMaxY.StrokeThickness = 0;
                    this.lineGraphMaxY.DataSource = this.pYMax;


                    //配置X轴上限
                    this.pXMax.SetXMapping(X => TimeSpanAxis.ConvertToDouble(X.OrderRankTimeSpan));
                    // A single point at XLength seconds stretches the time axis to that length
                    // before there are enough samples.
                    this.pXMax.AppendAsync(Dispatcher, new MixerProcessModel()
                    {
                        OrderRank = 0,
                        OrderRankTimeSpan = new TimeSpan(0, 0, MachineAttribute.XLength),
                    });
                    this.lineGraphMaxX.StrokeThickness = 0;
                    this.lineGraphMaxX.DataSource = this.pXMax;



                    //配置电流实时监控
                    this.pCurrent.SetXYMapping(p =>
                            new Point(this.TimeSpanAxis.ConvertToDouble(p.OrderRankTimeSpan), p.ActualCurrent));
                    // Each sample becomes a point whose X is its OrderRankTimeSpan run through the
                    // time axis conversion and whose Y is the measured current. The temperature
                    // curve uses the same X.
                    this.lineGraphCurrent.LinePen =
                        new Pen(new SolidColorBrush(Color.FromRgb(255, 60, 157)), 1.5);
                    this.lineGraphCurrent.DataSource = this.pCurrent;

                    //配置温度实时监控
                    this.pTemperature.SetXYMapping(p =>
                          new Point(this.TimeSpanAxis.ConvertToDouble(p.OrderRankTimeSpan), p.ActualTemperature));
                    this.lineGraphTemperature.LinePen =
                        new Pen(new SolidColorBrush(Colors.Red), 1.5);
                    this.lineGraphTemperature.DataSource = this.pTemperature;

                    timer.Interval = TimeSpan.FromSeconds(1);
                    timer.Tick += AnimatedPlot;
                    IsLoad = true;
                }
                // Shown again (its tab chosen again): a started chart goes on redrawing.
                if (IsRun) timer.Start();

            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }



        }
        /// <summary>
        /// Rebuilds the chart from the shared list. With more samples than XLength, the axis runs
        /// from the earliest to the latest sample time. Otherwise it is a fixed window from zero to
        /// XLength seconds. If XLength were 60, 45 samples give a 0 to 60 s axis with the helper
        /// point at 60 s, while 75 samples give an axis spanning their own minimum and maximum
        /// times.
        /// </summary>
        private void AnimatedPlot(object sender, EventArgs e)
        {
            try
            {
                lock (MixerProcessCharts)
                {
                    // Stopping here and restarting in finally makes the next tick come a full
                    // second after this redraw ends, even if the redraw throws.
                    timer.Stop();
                    pXMax.Collection.Clear();
                    if (MixerProcessCharts.Count > 0 && MixerProcessCharts.Count > MachineAttribute.XLength)
                    {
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

                    pCurrent.Collection.Clear();
                    pTemperature.Collection.Clear();
                    if (MixerProcessCharts.Count > 0)
                    {
                        // ToList copies the samples while the lock is held, so later changes to
                        // the list reach the curves only at the next tick.
                        pCurrent.AppendMany(MixerProcessCharts.ToList());
                        pTemperature.AppendMany(MixerProcessCharts.ToList());
                    }

                    // The fit runs after the data is reloaded and takes in the hidden helper
                    // lines.
                    this.plotter.Viewport.FitToView();
                }

            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex);
            }
            finally
            {
                timer.Start();
            }



        }

        /// <summary>
        /// Stop then Start restarts the interval, so the first redraw comes one second after this
        /// call.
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
            timer.Stop();
        }
    }
}
