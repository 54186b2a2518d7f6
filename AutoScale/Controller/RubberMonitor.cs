/*
 * Builds a borderless WPF window entirely in code. A top panel is bound to the scale attribute and
 * shows the live weight in large type with the material name under it. The section's formula
 * detail rows fill the rest of the window in a read-only grid, since a DockPanel's last child
 * takes the remaining space.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ControllerLib.Business.Model;
using ControllerLib.Business.Scales;

namespace AutoScale.Controller
{
    /// <summary>The rubber scale on a second screen: its weight and material, and the section's materials.</summary>
    public class RubberMonitor : Window
    {
        public RubberMonitor(ScaleAttribute scaleProperty, MeasuringSectionModel section)
        {
            Title = "Rubber";
            WindowStyle = WindowStyle.None;
            DockPanel panel = new DockPanel();
            StackPanel scale = new StackPanel { DataContext = scaleProperty };
            TextBlock weight = new TextBlock { FontSize = 72, HorizontalAlignment = HorizontalAlignment.Center };
            // Formats with "0.00", so 12.3456 shows as "12.35". The text follows the value only as
            // far as ScaleAttribute raises change notices.
            weight.SetBinding(TextBlock.TextProperty, new Binding("ScaleValue") { StringFormat = "0.00" });
            TextBlock material = new TextBlock { FontSize = 36, HorizontalAlignment = HorizontalAlignment.Center };
            material.SetBinding(TextBlock.TextProperty, new Binding("MaterialName"));
            scale.Children.Add(weight);
            scale.Children.Add(material);
            DockPanel.SetDock(scale, Dock.Top);
            panel.Children.Add(scale);
            // A null section leaves the grid empty instead of failing; columns come from the row
            // type's properties.
            panel.Children.Add(new DataGrid { IsReadOnly = true, ItemsSource = section == null ? null : section.FormulaDetailModels, FontSize = 24 });
            Content = panel;
        }
    }
}
