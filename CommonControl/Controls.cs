/*
 * Defines the WPF controls that the screens place and bind. Each one builds its own visual in code
 * and exposes its settings as dependency properties registered through Dp.Of. It then either binds
 * to paths on its DataContext or reports clicks through events that carry its identifying numbers.
 * Dp.Text makes the label TextBlocks that several controls bind to their own properties. No
 * control talks to the machine: state arrives by binding or by property sets, and leaves through
 * the events.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using ControllerLib.Business.Component;

namespace CommonControl
{
    /// <summary>Helpers shared by the controls: a registered dependency property and a small text block.</summary>
    internal static class Dp
    {
        /// <summary>
        /// Registers the property under the given name on TOwner with the given default and
        /// callback. WPF throws if one owner registers the same name twice, so each name appears
        /// once per class. The callback runs only when the value actually changes.
        /// </summary>
        public static DependencyProperty Of<TOwner, TValue>(string name, TValue value = default(TValue), PropertyChangedCallback changed = null)
        {
            return DependencyProperty.Register(name, typeof(TValue), typeof(TOwner), new PropertyMetadata(value, changed));
        }

        /// <summary>
        /// Binds by the property's registered name with the control itself as the source, so the
        /// text follows the property without any DataContext. The format, when given, becomes the
        /// binding's StringFormat.
        /// </summary>
        public static TextBlock Text(DependencyObject source, DependencyProperty property, string format = null)
        {
            TextBlock text = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 0, 4, 0) };
            text.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding(property.Name) { Source = source, StringFormat = format });
            return text;
        }
    }

    /// <summary>
    /// The run/stop button: shows its state (bound to the machine's run state in the template) and
    /// reports clicks and state changes; a new state-change handler is told the state at once.
    /// </summary>
    public class ccSRun : Button
    {
        /// <summary>
        /// The changed callback refreshes the caption and raises the state-change handlers. It does
        /// not run for the default value.
        /// </summary>
        public static readonly DependencyProperty RunStateProperty = Dp.Of<ccSRun, SRunEnum>("RunState", SRunEnum.自动启动, (d, e) => ((ccSRun)d).StateChanged());

        public event Action<SRunEnum> ccClick;
        /// <summary>
        /// Backing delegate for ccRunStateChange, needed because the custom add accessor must call
        /// the new handler directly.
        /// </summary>
        private Action<SRunEnum> runStateChange;

        public event Action<SRunEnum> ccRunStateChange
        {
            // A handler added here is called at once with the current RunState, so a subscriber
            // never waits for the first change to learn the state.
            add { runStateChange += value; value(RunState); }
            remove { runStateChange -= value; }
        }

        public ccSRun()
        {
            // Set here because the changed callback never fires for the default state, which would
            // otherwise leave the button blank.
            Content = RunState.ToString();
            // The click reports the state shown at that moment; the click itself does not change
            // it.
            Click += (s, e) => ccClick?.Invoke(RunState);
        }

        public SRunEnum RunState
        {
            get { return (SRunEnum)GetValue(RunStateProperty); }
            set { SetValue(RunStateProperty, value); }
        }

        private void StateChanged()
        {
            Content = RunState.ToString();
            runStateChange?.Invoke(RunState);
        }
    }

    /// <summary>A scale's display: its weight (the DataContext's ScaleProperty.ScaleValue) and the middle bucket's; a click names the scale.</summary>
    public class ccPLScale : Border
    {
        public static readonly DependencyProperty LineLightProperty = Dp.Of<ccPLScale, Visibility>("LineLight", Visibility.Collapsed);
        public static readonly DependencyProperty MiddleScaleProperty = Dp.Of<ccPLScale, Visibility>("MiddleScale", Visibility.Collapsed);
        public static readonly DependencyProperty ShowRelayWeighingValueProperty = Dp.Of<ccPLScale, Visibility>("ShowRelayWeighingValue", Visibility.Hidden);
        public static readonly DependencyProperty ScaleNoProperty = Dp.Of<ccPLScale, int>("ScaleNo", 1);

        public event Action<int> ScaleClick;

        public ccPLScale()
        {
            BorderBrush = Brushes.Gray;
            BorderThickness = new Thickness(1);
            StackPanel panel = new StackPanel();
            TextBlock weight = new TextBlock { FontSize = 28, HorizontalAlignment = HorizontalAlignment.Center };
            // The paths resolve against the DataContext, which must expose ScaleProperty. The
            // weight and middle values show two decimals, so 12.5 appears as "12.50".
            weight.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("ScaleProperty.ScaleValue") { StringFormat = "0.00" });
            TextBlock middle = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center };
            middle.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("ScaleProperty.MiddleScaleValue") { StringFormat = "0.00" });
            // Visibility follows the control's own MiddleScale through Source = this, so the
            // middle value stays collapsed until a screen sets it.
            middle.SetBinding(VisibilityProperty, new System.Windows.Data.Binding("MiddleScale") { Source = this });
            TextBlock material = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center };
            material.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("ScaleProperty.MaterialName"));
            panel.Children.Add(weight);
            panel.Children.Add(middle);
            panel.Children.Add(material);
            Child = panel;
            // Reports ScaleNo on mouse-up; it is 1 unless the screen sets it.
            MouseLeftButtonUp += (s, e) => ScaleClick?.Invoke(ScaleNo);
        }

        public Visibility LineLight { get { return (Visibility)GetValue(LineLightProperty); } set { SetValue(LineLightProperty, value); } }
        public Visibility MiddleScale { get { return (Visibility)GetValue(MiddleScaleProperty); } set { SetValue(MiddleScaleProperty, value); } }
        public Visibility ShowRelayWeighingValue { get { return (Visibility)GetValue(ShowRelayWeighingValueProperty); } set { SetValue(ShowRelayWeighingValueProperty, value); } }
        public int ScaleNo { get { return (int)GetValue(ScaleNoProperty); } set { SetValue(ScaleNoProperty, value); } }
    }

    /// <summary>A picture button; a ContentControl so that its MouseLeftButtonDown reaches the handlers.</summary>
    public class ccImageButton : ContentControl
    {
    }

    /// <summary>Unused function button of the template.</summary>
    public class ccFuncButton : Button
    {
    }

    /// <summary>The current work order: a title and the order shown by its DataContext.</summary>
    public class ccCurrentWorkOrder : ContentControl
    {
        public static readonly DependencyProperty TitleProperty = Dp.Of<ccCurrentWorkOrder, string>("Title");
        public static readonly DependencyProperty LineGridLengthProperty = Dp.Of<ccCurrentWorkOrder, GridLength>("LineGridLength", new GridLength(0));

        public ccCurrentWorkOrder()
        {
            StackPanel panel = new StackPanel();
            // The title binds to the control's own Title; the order number comes from the
            // DataContext's WorkOrderNo.
            panel.Children.Add(Dp.Text(this, TitleProperty));
            TextBlock order = new TextBlock();
            order.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("WorkOrderNo"));
            panel.Children.Add(order);
            Content = panel;
        }

        public string Title { get { return (string)GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }
        public GridLength LineGridLength { get { return (GridLength)GetValue(LineGridLengthProperty); } set { SetValue(LineGridLengthProperty, value); } }
    }

    /// <summary>The standing alarms (the DataContext's AlarmLists).</summary>
    public class ccAlarmMsg : ListBox
    {
        public ccAlarmMsg()
        {
            // Each item of AlarmLists is shown by its AlarmMsg property. Because the binding is
            // set in code, an ItemsSource assigned directly would replace it.
            SetBinding(ItemsSourceProperty, new System.Windows.Data.Binding("AlarmLists"));
            DisplayMemberPath = "AlarmMsg";
        }
    }

    /// <summary>The QR code of the alarm help.</summary>
    public class ccQRCode : ContentControl
    {
        public static readonly DependencyProperty IsShowProperty = Dp.Of<ccQRCode, Visibility>("IsShow", Visibility.Collapsed);

        public Visibility IsShow { get { return (Visibility)GetValue(IsShowProperty); } set { SetValue(IsShowProperty, value); } }
    }

    /// <summary>One live value of a mixer with its title.</summary>
    public class ccMixerRealValue : ContentControl
    {
        public static readonly DependencyProperty TitleProperty = Dp.Of<ccMixerRealValue, string>("Title");
        /// <summary>
        /// The defaults are one star of column width and a minimum text width of 60.
        /// </summary>
        public static readonly DependencyProperty GridColumnWidthProperty = Dp.Of<ccMixerRealValue, GridLength>("GridColumnWidth", new GridLength(1, GridUnitType.Star));
        public static readonly DependencyProperty TextMinWidthProperty = Dp.Of<ccMixerRealValue, double>("TextMinWidth", 60d);

        public ccMixerRealValue()
        {
            Content = Dp.Text(this, TitleProperty);
        }

        public string Title { get { return (string)GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }
        public GridLength GridColumnWidth { get { return (GridLength)GetValue(GridColumnWidthProperty); } set { SetValue(GridColumnWidthProperty, value); } }
        public double TextMinWidth { get { return (double)GetValue(TextMinWidthProperty); } set { SetValue(TextMinWidthProperty, value); } }
    }

    /// <summary>A mixer's picture with its doors; the high/low speed mark where the mixer has two speeds.</summary>
    public class ccMixer : ContentControl
    {
        public static readonly DependencyProperty HighLowSpeedShowProperty = Dp.Of<ccMixer, bool>("HighLowSpeedShow");

        public ccMixer()
        {
            // A plain rectangle of at least 40 by 40 stands for the mixer.
            Content = new Rectangle { Stroke = Brushes.Gray, Fill = Brushes.LightGray, MinHeight = 40, MinWidth = 40 };
        }

        public bool HighLowSpeedShow { get { return (bool)GetValue(HighLowSpeedShowProperty); } set { SetValue(HighLowSpeedShowProperty, value); } }
    }

    /// <summary>The materials of the rubber scale's section (the DataContext's FormulaDetailModels).</summary>
    public class ccCurrentRubberList : DataGrid
    {
        public static readonly DependencyProperty SetValueColWidthProperty = Dp.Of<ccCurrentRubberList, GridLength>("SetValueColWidth", new GridLength(1, GridUnitType.Star));
        public static readonly DependencyProperty ActValueColWidthProperty = Dp.Of<ccCurrentRubberList, GridLength>("ActValueColWidth", new GridLength(1, GridUnitType.Star));
        public static readonly DependencyProperty BarcodeWeightColWidthProperty = Dp.Of<ccCurrentRubberList, GridLength>("BarcodeWeightColWidth", new GridLength(1, GridUnitType.Star));

        public ccCurrentRubberList()
        {
            // Read-only; the rows come from the DataContext's FormulaDetailModels.
            IsReadOnly = true;
            SetBinding(ItemsSourceProperty, new System.Windows.Data.Binding("FormulaDetailModels"));
        }

        public GridLength SetValueColWidth { get { return (GridLength)GetValue(SetValueColWidthProperty); } set { SetValue(SetValueColWidthProperty, value); } }
        public GridLength ActValueColWidth { get { return (GridLength)GetValue(ActValueColWidthProperty); } set { SetValue(ActValueColWidthProperty, value); } }
        public GridLength BarcodeWeightColWidth { get { return (GridLength)GetValue(BarcodeWeightColWidthProperty); } set { SetValue(BarcodeWeightColWidthProperty, value); } }
    }

    /// <summary>One IO point: number, address, lamp (on/off pictures) and description.</summary>
    public class ccIOState : StackPanel
    {
        public static readonly DependencyProperty SNoProperty = Dp.Of<ccIOState, int>("SNo");
        public static readonly DependencyProperty AddressProperty = Dp.Of<ccIOState, string>("Address");
        /// <summary>
        /// Status and both images share the Lamp callback, so the picture is right in whatever
        /// order they are set. For example, setting False_Image on a fresh control already shows
        /// that picture, because Status is false.
        /// </summary>
        public static readonly DependencyProperty StatusProperty = Dp.Of<ccIOState, bool>("Status", false, (d, e) => ((ccIOState)d).Lamp());
        public static readonly DependencyProperty DescriptionProperty = Dp.Of<ccIOState, string>("Description");
        public static readonly DependencyProperty True_ImageProperty = Dp.Of<ccIOState, ImageSource>("True_Image", null, (d, e) => ((ccIOState)d).Lamp());
        public static readonly DependencyProperty False_ImageProperty = Dp.Of<ccIOState, ImageSource>("False_Image", null, (d, e) => ((ccIOState)d).Lamp());
        public static readonly DependencyProperty ContentForegroundProperty = Dp.Of<ccIOState, Brush>("ContentForeground", Brushes.Black);
        /// <summary>
        /// A 16 by 16 picture placed between the address and the description.
        /// </summary>
        private readonly Image lamp = new Image { Width = 16, Height = 16 };

        public ccIOState()
        {
            Orientation = Orientation.Horizontal;
            // The columns are number, address, lamp and description, with each text bound to the
            // control's own property.
            Children.Add(Dp.Text(this, SNoProperty));
            Children.Add(Dp.Text(this, AddressProperty));
            Children.Add(lamp);
            Children.Add(Dp.Text(this, DescriptionProperty));
        }

        private void Lamp()
        {
            // A null image for the current state leaves the lamp empty.
            lamp.Source = (bool)GetValue(StatusProperty) ? (ImageSource)GetValue(True_ImageProperty) : (ImageSource)GetValue(False_ImageProperty);
        }

        public Brush ContentForeground { get { return (Brush)GetValue(ContentForegroundProperty); } set { SetValue(ContentForegroundProperty, value); } }
    }

    /// <summary>The header row of the IO points.</summary>
    public class ccIOStateHead : StackPanel
    {
        public static readonly DependencyProperty SNoProperty = Dp.Of<ccIOStateHead, string>("SNo");
        public static readonly DependencyProperty AddressProperty = Dp.Of<ccIOStateHead, string>("Address");
        public static readonly DependencyProperty StatusProperty = Dp.Of<ccIOStateHead, string>("Status");
        public static readonly DependencyProperty DescriptionProperty = Dp.Of<ccIOStateHead, string>("Description");
        public static readonly DependencyProperty ContentForegroundProperty = Dp.Of<ccIOStateHead, Brush>("ContentForeground", Brushes.Black);

        public ccIOStateHead()
        {
            Orientation = Orientation.Horizontal;
            // The same four columns as ccIOState, but all as text bound to the control's own
            // properties, so a screen can set the captions.
            foreach (DependencyProperty p in new[] { SNoProperty, AddressProperty, StatusProperty, DescriptionProperty }) Children.Add(Dp.Text(this, p));
        }

        public Brush ContentForeground { get { return (Brush)GetValue(ContentForegroundProperty); } set { SetValue(ContentForegroundProperty, value); } }
    }

    /// <summary>A valve on the manual screens: open or shut (IsOpen); a click reports its ValveFlag.</summary>
    public class ccValve : ContentControl
    {
        public static readonly DependencyProperty ValveFlagProperty = Dp.Of<ccValve, int>("ValveFlag");
        /// <summary>
        /// Repaints on each real change of IsOpen; the initial fill already matches the closed
        /// default.
        /// </summary>
        public static readonly DependencyProperty IsOpenProperty = Dp.Of<ccValve, bool>("IsOpen", false, (d, e) => ((ccValve)d).Paint());
        private readonly Ellipse shape = new Ellipse { Width = 20, Height = 20, Stroke = Brushes.Gray, Fill = Brushes.LightGray };

        public event Action<int> ccClick;

        public ccValve()
        {
            Content = shape;
            // Reports ValveFlag on mouse-up; it is 0 unless the screen sets it.
            MouseLeftButtonUp += (s, e) => ccClick?.Invoke(ValveFlag);
        }

        private void Paint()
        {
            // LimeGreen when open, LightGray when shut.
            shape.Fill = IsOpen ? Brushes.LimeGreen : Brushes.LightGray;
        }

        public int ValveFlag { get { return (int)GetValue(ValveFlagProperty); } set { SetValue(ValveFlagProperty, value); } }
        public bool IsOpen { get { return (bool)GetValue(IsOpenProperty); } set { SetValue(IsOpenProperty, value); } }
    }

    /// <summary>A feed hopper of the spiral loader; a click reports its tag, blower and place.</summary>
    public class ccHopper : ContentControl
    {
        public static readonly DependencyProperty ClientHandleProperty = Dp.Of<ccHopper, int>("ClientHandle");
        public static readonly DependencyProperty BlowerNoProperty = Dp.Of<ccHopper, int>("BlowerNo");
        public static readonly DependencyProperty IndexProperty = Dp.Of<ccHopper, int>("Index");

        public event Action<int, int, int> ccClick;

        public ccHopper()
        {
            // A downward-pointing triangle, 30 wide and 25 high.
            Content = new Polygon { Points = new PointCollection { new Point(0, 0), new Point(30, 0), new Point(15, 25) }, Fill = Brushes.LightGray, Stroke = Brushes.Gray };
            // Arguments come in the order ClientHandle, BlowerNo, Index, and handlers must take
            // them in that order.
            MouseLeftButtonUp += (s, e) => ccClick?.Invoke(ClientHandle, BlowerNo, Index);
        }

        public int ClientHandle { get { return (int)GetValue(ClientHandleProperty); } set { SetValue(ClientHandleProperty, value); } }
        public int BlowerNo { get { return (int)GetValue(BlowerNoProperty); } set { SetValue(BlowerNoProperty, value); } }
        public int Index { get { return (int)GetValue(IndexProperty); } set { SetValue(IndexProperty, value); } }
    }

    /// <summary>A blower (pump) of the spiral loader; a click reports its tag and blower.</summary>
    public class ccPump : ContentControl
    {
        public static readonly DependencyProperty ClientHandleProperty = Dp.Of<ccPump, int>("ClientHandle");
        public static readonly DependencyProperty BlowerNoProperty = Dp.Of<ccPump, int>("BlowerNo");

        public event Action<int, int> ccClick;

        public ccPump()
        {
            Content = new Ellipse { Width = 30, Height = 30, Fill = Brushes.LightGray, Stroke = Brushes.Gray };
            // Arguments come in the order ClientHandle, then BlowerNo.
            MouseLeftButtonUp += (s, e) => ccClick?.Invoke(ClientHandle, BlowerNo);
        }

        public int ClientHandle { get { return (int)GetValue(ClientHandleProperty); } set { SetValue(ClientHandleProperty, value); } }
        public int BlowerNo { get { return (int)GetValue(BlowerNoProperty); } set { SetValue(BlowerNoProperty, value); } }
    }

    /// <summary>A suction bucket of the spiral settings; a click reports its bucket and tag.</summary>
    public class ccSuctionBucket : ContentControl
    {
        public static readonly DependencyProperty BucketNoProperty = Dp.Of<ccSuctionBucket, int>("BucketNo");
        public static readonly DependencyProperty HandleProperty = Dp.Of<ccSuctionBucket, int>("Handle");

        public event Action<int, int> ccClick;

        public ccSuctionBucket()
        {
            Content = new Rectangle { Width = 30, Height = 30, Fill = Brushes.LightGray, Stroke = Brushes.Gray };
            // The order here is bucket first, then handle, unlike ccHopper and ccPump, which put
            // the handle first.
            MouseLeftButtonUp += (s, e) => ccClick?.Invoke(BucketNo, Handle);
        }

        public int BucketNo { get { return (int)GetValue(BucketNoProperty); } set { SetValue(BucketNoProperty, value); } }
        public int Handle { get { return (int)GetValue(HandleProperty); } set { SetValue(HandleProperty, value); } }
    }

    /// <summary>A message window with one OK button.</summary>
    public class WMsgBox : Window
    {
        public WMsgBox(string title, string message)
        {
            Title = title;
            Width = 360;
            // The width is fixed and the height grows to fit the wrapped message.
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // Opens centred on the screen and stays above other windows.
            Topmost = true;
            StackPanel panel = new StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 12) });
            // IsDefault makes Enter press OK, which closes the window; the caller chooses whether
            // to Show or ShowDialog it.
            Button ok = new Button { Content = "OK", Width = 80, IsDefault = true, HorizontalAlignment = HorizontalAlignment.Right };
            ok.Click += (s, e) => Close();
            panel.Children.Add(ok);
            Content = panel;
        }
    }
}
