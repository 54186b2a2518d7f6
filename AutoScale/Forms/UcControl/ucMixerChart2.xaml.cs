/*
 * Draws a live chart of a mixer's current and power against elapsed time from a shared list of
 * MixerProcessModel samples. Loading sets up the axes, the mappings and two invisible lines that
 * hold the visible range open. After that, a one-second DispatcherTimer rebuilds the series from
 * the list on each tick. ChartRun marks the chart as running and starts the timer. Unloading stops
 * the timer, and loading again restarts it once ChartRun has been called.
 */
using ControllerLib.Business.Component;
using ControllerLib.Business.Model;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using Common;
using System.Windows.Media.Animation;

namespace AutoScale.Forms.UcControl
{
    /// <summary>
    /// ucMixerChart2.xaml 的交互逻辑
    /// </summary>
    public partial class ucMixerChart2 : UserControl
    {
        /// <summary>
        /// Shared with the code that passes it in. The parameterless constructor leaves it null.
        /// </summary>
        private List<MixerProcessModel> MixerProcessCharts;

        private ObservableDataSource<MixerProcessModel> pCurrent = new ObservableDataSource<MixerProcessModel>();

        private ObservableDataSource<MixerProcessModel> pPower = new ObservableDataSource<MixerProcessModel>();

        /// <summary>
        /// pYMax and pXMax hold only range points for lines drawn with zero thickness, so fitting
        /// the view takes in those extents while nothing shows.
        /// </summary>
        private ObservableDataSource<MixerProcessModel> pYMax = new ObservableDataSource<MixerProcessModel>();

        private ObservableDataSource<MixerProcessModel> pXMax = new ObservableDataSource<MixerProcessModel>();

        private DispatcherTimer timer = new DispatcherTimer();

        public ucMixerChart2(List<MixerProcessModel> MixerProcessCharts)
        {
            InitializeComponent();
            this.MixerProcessCharts = MixerProcessCharts;
        }

        public ucMixerChart2()
        {
            InitializeComponent();
        }

        bool IsLoad = false;
        /// <summary>Set by ChartRun: the chart redraws whenever it is shown.</summary>
        private bool IsRun = false;

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Loaded fires each time the control is shown again, so one-time setup is guarded;
                // attaching AnimatedPlot twice would redraw twice per tick.
                if (!IsLoad)
                {
                    TimeSpanAxis.FixedStep = MachineAttribute.XInterval;

                    VerticalTimeSpanAxis.FixedStep = MachineAttribute.YInterval2;

                    pYMax.SetYMapping(Y => Y.OrderRank);
                    // Points at 0 and YMax2 stretch the vertical range to at least that span even
                    // when the readings are smaller.
                    pYMax.AppendAsync(this.Dispatcher, new MixerProcessModel() { OrderRank = 0, OrderRankTimeSpan = new TimeSpan(0) });
                    pYMax.AppendAsync(this.Dispatcher, new MixerProcessModel() { OrderRank = MachineAttribute.YMax2, OrderRankTimeSpan = new TimeSpan(0) });
                    this.lineGraphMaxY.StrokeThickness = 0;
                    this.lineGraphMaxY.DataSource = pYMax;

                    pXMax.SetXMapping(X => TimeSpanAxis.ConvertToDouble(X.OrderRankTimeSpan));
                    // A point at XLength seconds keeps the time axis at least that long. With
                    // XLength 60, a 10-second run still spans one minute.
                    pXMax.AppendAsync(this.Dispatcher, new MixerProcessModel() { OrderRank = 0, OrderRankTimeSpan = new TimeSpan(0, 0, MachineAttribute.XLength) });
                    this.lineGraphMaxX.StrokeThickness = 0;
                    this.lineGraphMaxX.DataSource = pXMax;

                    this.pCurrent.SetXYMapping(p => new Point(TimeSpanAxis.ConvertToDouble(p.OrderRankTimeSpan), p.ActualCurrent));
                    lineGraphCurrent.LinePen = new Pen(new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 60, 157)), 1.5);
                    this.lineGraphCurrent.DataSource = pCurrent;
                    this.pPower.SetXYMapping(p => new Point(TimeSpanAxis.ConvertToDouble(p.OrderRankTimeSpan), p.ActualPower));
                    lineGraphPower.LinePen = new Pen(new SolidColorBrush(System.Windows.Media.Colors.Black), 1.5);
                    this.lineGraphPower.DataSource = pPower;

                    timer.Interval = System.TimeSpan.FromSeconds(1);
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

        private void AnimatedPlot(object sender, EventArgs e)
        {
            try
            {
                lock (MixerProcessCharts)
                {
                    // The timer is paused during the redraw and restarted in finally, so the next
                    // tick cannot overlap a slow redraw and an exception does not end the refresh
                    // loop.
                    timer.Stop();
                    pXMax.Collection.Clear();
                    // Compares the number of samples with XLength. With XLength 60, 80 samples map
                    // the axis from their earliest to their latest time, while 45 samples keep the
                    // fixed range of 0 to 60 s.
                    if (MixerProcessCharts.Count > 0 && MixerProcessCharts.Count > MachineAttribute.XLength)
                    {
                        TimeSpan minRank = MixerProcessCharts.Min(or => or.OrderRankTimeSpan);
                        TimeSpan maxRank = MixerProcessCharts.Max(or => or.OrderRankTimeSpan);
                        TimeSpanAxis.SetConversion(0, minRank, 1, maxRank);
                    }
                    else
                    {
                        pXMax.AppendAsync(this.Dispatcher, new MixerProcessModel() { OrderRank = 0, OrderRankTimeSpan = new TimeSpan(0, 0, MachineAttribute.XLength) });
                        TimeSpanAxis.SetConversion(0, new TimeSpan(0), 1, new TimeSpan(0, 0, MachineAttribute.XLength));
                    }
                    pCurrent.Collection.Clear();
                    pPower.Collection.Clear();

                    if (MixerProcessCharts.Count > 0)
                    {
                        // ToList passes a copy, so the series do not hold the shared list itself.
                        pCurrent.AppendMany(MixerProcessCharts.ToList());
                        pPower.AppendMany(MixerProcessCharts.ToList());
                    }
                    plotter.Viewport.FitToView();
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


        public void ChartRun()
        {
            // Stop then Start restarts the one-second interval, so the first redraw comes a second
            // after this call. Before the control has loaded, no Tick handler is attached, so
            // drawing waits for Loaded.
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
