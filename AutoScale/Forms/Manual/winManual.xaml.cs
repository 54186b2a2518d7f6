/*
 * Builds the manual-control window for the scales listed in MachineAttribute.HostScaleType. The
 * constructor sizes the window and each scale panel from the primary screen width. Window_Loaded
 * then creates one ucBaseManual-derived control per scale, choosing the concrete type from that
 * scale's PL, BlankingWay and MiddleBucket flags, and places it in its own star-sized grid column.
 * The size fields written by the constructor are read in Window_Loaded, which WPF raises only
 * after construction. On closing, every created control gets OffButtonStatus, and exceptions in
 * each stage are logged with Log.LogType.手动控制界面 rather than rethrown.
 */
using AutoScale.Utils;
using ControllerLib.Business.Component;
using ControllerLib.Business.Enum;
using ControllerLib.Business.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Opc.Ua.Reference.Client;
using ControllerLib.Business.Scales;
using Common;

namespace AutoScale.Forms.Manual
{
    /// <summary>
    /// winManual.xaml 的交互逻辑
    /// </summary>
    public partial class winManual : Window
    {
        /// <summary>
        /// Configuration objects handed in by the caller and passed unchanged to every scale
        /// control created in Window_Loaded.
        /// </summary>
        IOpcuaConfig OpcuaConfig;
        ControllerLib.Business.Scales.ScaleChannel ScaleChannelController;
        /// <summary>
        /// One slot per entry in HostScaleType, indexed the same way; a slot stays null when no
        /// control type matches that scale.
        /// </summary>
        ucBaseManual[] ucBaseManuals;
        Dictionary<string, string> sysConfig;
        /// <summary>
        /// Compared against "0" and "1" when choosing the filling panel; at its initial value "0"
        /// the ucManualL branch is taken.
        /// </summary>
        string MachineType = "0";
        public winManual(Dictionary<string, string> sysConfig, IOpcuaConfig OpcuaConfig, ScaleChannel ScaleChannelController)
        {
            // InitializeComponent sits outside the try, so a XAML load failure propagates to the
            // caller instead of being logged.
            InitializeComponent();

            try
            {
                this.OpcuaConfig = OpcuaConfig;
                this.sysConfig = sysConfig;
                this.ScaleChannelController = ScaleChannelController;
                // Sizing depends only on the first scale's BlankingWay; an empty HostScaleType
                // throws here and is logged, leaving Width and the size fields at their defaults.
                if (MachineAttribute.HostScaleType[0].BlankingWay)
                {
                    // Window width grows with the scale count. For example, on a 1920-pixel screen
                    // with two scales, Width = 1920*2/3-100 = 1180, so each scale gets 590 wide
                    // and 590/1.28 ≈ 460.9 high, and the window is about 560.9 tall. Counts other
                    // than 1 to 3 leave Width unchanged before the division.
                    switch (MachineAttribute.HostScaleType.Count)
                    {
                        case 1:
                            this.Width = SystemParameters.PrimaryScreenWidth / 3 - 100;
                            break;
                        case 2:
                            this.Width = SystemParameters.PrimaryScreenWidth * 2 / 3 - 100;
                            break;
                        case 3:
                            this.Width = SystemParameters.PrimaryScreenWidth - 100;
                            break;
                    }
                    scaleWidth = this.Width / MachineAttribute.HostScaleType.Count;
                    scaleHeight = scaleWidth / 1.28;
                    this.Height = scaleHeight + 100;
                }
                else
                {
                    // Here the first panel uses the wider 20 size and the rest use the normal
                    // size, in the 14:9 ratio that matches the star widths set in Window_Loaded.
                    switch (MachineAttribute.HostScaleType.Count)
                    {
                        case 1:
                            this.Width = SystemParameters.PrimaryScreenWidth / 2 - 100;
                            scaleWidth20 = this.Width;
                            scaleHeight20 = scaleWidth20 / 2;
                            this.Height = scaleHeight20 + 100;
                            break;
                        case 2:
                            this.Width = SystemParameters.PrimaryScreenWidth - 100;
                            // Two scales share 14+9 = 23 parts. On a 1920-pixel screen Width is
                            // 1820, the first panel gets 1820*14/23 ≈ 1107.8 wide and 553.9 high,
                            // and the second gets 1820*9/23 ≈ 712.2 wide.
                            scaleWidth20 = this.Width * 14 / 23;
                            scaleHeight20 = scaleWidth20 / 2;
                            scaleWidth = this.Width * 9 / 23;
                            scaleHeight = scaleHeight20;
                            this.Height = scaleHeight20 + 100;
                            break;
                        case 3:
                            this.Width = SystemParameters.PrimaryScreenWidth - 100;
                            // Three scales split 14+9+9 = 32 parts, so the first panel gets 14/32
                            // of the width and each other panel 9/32.
                            scaleWidth20 = this.Width * 14 / 32;
                            scaleHeight20 = scaleWidth20 / 2;
                            scaleWidth = this.Width * 9 / 32;
                            scaleHeight = scaleHeight20;
                            // scaleHeight was just set equal to scaleHeight20, so this gives the
                            // same height as the other cases.
                            this.Height = scaleHeight + 100;
                            break;
                    }
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.手动控制界面);
            }
        }
        /// <summary>
        /// C# runs these initializers before the constructor body, so these defaults survive only
        /// where the constructor does not overwrite them, such as scaleWidth20 and scaleHeight20
        /// when BlankingWay is true.
        /// </summary>
        double scaleWidth = 900;
        double scaleHeight = 700;
        double scaleWidth20 = 1400;
        double scaleHeight20 = 700;

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The array is created before the loop, so if a later scale throws, earlier
                // controls remain in it and Window_Closing can still reach them.
                ucBaseManuals = new ucBaseManual[MachineAttribute.HostScaleType.Count];
                for (int i = 0; i < MachineAttribute.HostScaleType.Count; i++)
                {
                    ColumnDefinition column = new ColumnDefinition();
                    if (MachineAttribute.HostScaleType[i].PL)  //功能2封罐
                    {
                        if (MachineAttribute.HostScaleType[i].BlankingWay)//流入型
                        {
                            if (MachineAttribute.HostScaleType[i].MiddleBucket)
                            {
                                // ScaleType is the one-based position, so index 0 maps to enum
                                // value 1.
                                ucBaseManuals[i] = new ucManualPSM(sysConfig, new ScaleAttribute
                                {
                                    ScaleType = (ScaleTypeEnum)(i + 1),
                                    SharedPipeline = MachineAttribute.HostScaleType[i].SamePipeline,
                                    DecimalDigit = MachineAttribute.HostScaleType[i].DecimalDigit
                                }, OpcuaConfig, ScaleChannelController);
                                ucBaseManuals[i].Width = scaleWidth;
                                ucBaseManuals[i].Height = scaleHeight;

                            }
                            else
                            {
                                ucBaseManuals[i] = new ucManualPS(sysConfig, new ScaleAttribute
                                {
                                    ScaleType = (ScaleTypeEnum)(i + 1),
                                    SharedPipeline = MachineAttribute.HostScaleType[i].SamePipeline,
                                    DecimalDigit = MachineAttribute.HostScaleType[i].DecimalDigit
                                }, OpcuaConfig, ScaleChannelController);
                                ucBaseManuals[i].Width = scaleWidth;
                                ucBaseManuals[i].Height = scaleHeight;
                            }
                            column.Width = new GridLength(9, GridUnitType.Star);
                        }
                        else
                        {
                            // When BlankingWay is false, only the first scale gets the wider _20
                            // control and a 14* column; the others use the 9* variants, matching
                            // the 14:9 widths computed in the constructor.
                            if (i == 0)//10A 1//双头型
                            {
                                if (MachineAttribute.HostScaleType[i].MiddleBucket)
                                {
                                    ucBaseManuals[i] = new ucManualPM_20(sysConfig, new ScaleAttribute
                                    {
                                        ScaleType = (ScaleTypeEnum)(i + 1),
                                        SharedPipeline = MachineAttribute.HostScaleType[i].SamePipeline,
                                        DecimalDigit = MachineAttribute.HostScaleType[i].DecimalDigit
                                    }, OpcuaConfig, ScaleChannelController);
                                    ucBaseManuals[i].Width = scaleWidth20;
                                    ucBaseManuals[i].Height = scaleHeight20;
                                }
                                else
                                {
                                    ucBaseManuals[i] = new ucManualP_20(sysConfig, new ScaleAttribute
                                    {
                                        ScaleType = (ScaleTypeEnum)(i + 1),
                                        SharedPipeline = MachineAttribute.HostScaleType[i].SamePipeline,
                                        DecimalDigit = MachineAttribute.HostScaleType[i].DecimalDigit
                                    }, OpcuaConfig, ScaleChannelController);
                                    ucBaseManuals[i].Width = scaleWidth20;
                                    ucBaseManuals[i].Height = scaleHeight20;
                                }
                                column.Width = new GridLength(14, GridUnitType.Star);
                            }
                            else//双头型
                            {
                                if (MachineAttribute.HostScaleType[i].MiddleBucket)
                                {
                                    ucBaseManuals[i] = new ucManualPM(sysConfig, new ScaleAttribute
                                    {
                                        ScaleType = (ScaleTypeEnum)(i + 1),
                                        SharedPipeline = MachineAttribute.HostScaleType[i].SamePipeline,
                                        DecimalDigit = MachineAttribute.HostScaleType[i].DecimalDigit
                                    }, OpcuaConfig, ScaleChannelController);
                                    ucBaseManuals[i].Width = scaleWidth;
                                    ucBaseManuals[i].Height = scaleHeight;
                                }
                                else
                                {
                                    ucBaseManuals[i] = new ucManualP(sysConfig, new ScaleAttribute
                                    {
                                        ScaleType = (ScaleTypeEnum)(i + 1),
                                        SharedPipeline = MachineAttribute.HostScaleType[i].SamePipeline,
                                        DecimalDigit = MachineAttribute.HostScaleType[i].DecimalDigit
                                    }, OpcuaConfig, ScaleChannelController);
                                    ucBaseManuals[i].Width = scaleWidth;
                                    ucBaseManuals[i].Height = scaleHeight;
                                }
                                column.Width = new GridLength(9, GridUnitType.Star);
                            }
                        }
                    }
                    else//灌装
                    {
                        if (MachineAttribute.HostScaleType[i].MiddleBucket)
                        {
                            ucBaseManuals[i] = new ucManualLM(sysConfig, new ScaleAttribute
                            {
                                ScaleType = (ScaleTypeEnum)(i + 1),
                                SharedPipeline = MachineAttribute.HostScaleType[i].SamePipeline,
                                DecimalDigit = MachineAttribute.HostScaleType[i].DecimalDigit
                            }, OpcuaConfig, ScaleChannelController);
                            ucBaseManuals[i].Width = scaleWidth;
                            ucBaseManuals[i].Height = scaleHeight;
                        }
                        else if (MachineType == "0" || MachineType == "1")
                        {
                            ucBaseManuals[i] = new ucManualL(sysConfig, new ScaleAttribute
                            {
                                ScaleType = (ScaleTypeEnum)(i + 1),
                                SharedPipeline = MachineAttribute.HostScaleType[i].SamePipeline,
                                DecimalDigit = MachineAttribute.HostScaleType[i].DecimalDigit
                            }, OpcuaConfig, ScaleChannelController);
                            ucBaseManuals[i].Width = scaleWidth;
                            ucBaseManuals[i].Height = scaleHeight;
                        }

                        column.Width = new GridLength(9, GridUnitType.Star);
                    }
                    // A column is added for every scale even when no control exists, keeping
                    // column index equal to scale index for Grid.SetColumn.
                    spBody.ColumnDefinitions.Add(column);
                    // The null check skips scales whose slot was left empty, so the grid keeps an
                    // empty column for them.
                    if (ucBaseManuals[i] != null)
                    {
                        spBody.Children.Add(ucBaseManuals[i]);
                        Grid.SetColumn(ucBaseManuals[i], i);
                    }
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.手动控制界面);
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // ucBaseManuals is null if the window closes before Loaded ran or if Loaded failed
                // before creating the array.
                if (ucBaseManuals != null)
                {
                    foreach (var item in ucBaseManuals)
                    {
                        if (item != null)
                        {
                            // Each created control gets OffButtonStatus. An exception from one
                            // control stops the rest and is logged, and the close still goes ahead
                            // because e.Cancel is never set.
                            item.OffButtonStatus();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.手动控制界面);
            }
        }
    }
}
