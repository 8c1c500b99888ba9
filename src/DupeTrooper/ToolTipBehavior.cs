/*
 * An attached, inherited flag that switches tool tips on or off for the tree it is set on. It is
 * true by default; each element whose value changes sets its own ToolTipService.IsEnabled.
 */
using System.Windows;
using System.Windows.Controls;

namespace DupeTrooper
{
    public static class ToolTipBehavior
    {
        public static readonly DependencyProperty ToolTipEnabledProperty = DependencyProperty.RegisterAttached(
            "ToolTipEnabled", typeof(bool), typeof(ToolTipBehavior),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.Inherits, OnToolTipEnabledChanged));

        private static void OnToolTipEnabledChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            ToolTipService.SetIsEnabled(element, (bool)e.NewValue);
        }
    }
}
