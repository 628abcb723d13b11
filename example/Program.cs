/*
 * Builds one WPF window with a time-shift bar, a live-editing bar and an image button, under the
 * merged theme, and runs it. Both bars get a duration and handlers that write the current time
 * into the window title. The button clears the live bar's marks, and each bar is refreshed only
 * once the window has loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DorteRo;
using RECentral;
using Rennora.Mobile.Tablet.Theme;
using TelreNor;

namespace Example
{
    /// <summary>
    /// A host for the library: one window with the time-shift bar, the live-editing bar and an
    /// image button, under the merged theme.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            Application app = new Application();
            app.ShutdownMode = ShutdownMode.OnMainWindowClose;
            // Merged before any control is built, so the controls find the theme resources when
            // they load.
            app.Resources.MergedDictionaries.Add(new ThemeDictionary());

            Window window = new Window { Title = "TelreNor example", Width = 800, Height = 320 };
            TimeShiftSliderBar timeShiftBar = new TimeShiftSliderBar { Height = 40 };
            LiveEditingSliderBar liveBar = new LiveEditingSliderBar { Height = 200 };
            ImageButton removeMarksButton = new ImageButton { Content = "Remove marks" };

            timeShiftBar.Duration = TimeSpan.FromMinutes(10);
            timeShiftBar.CurrentPosition = TimeSpan.FromMinutes(2);
            timeShiftBar.OnValueChanged += (sender, e) => window.Title = timeShiftBar.ViewModel.TimeText;

            liveBar.ViewModel.Duration = TimeSpan.FromMinutes(30);
            liveBar.AncestorWindow = window;
            TextBlock thumbnailText = new TextBlock();
            // The binding has no source of its own, so it reads strThumbnailTime from whatever
            // DataContext the thumbnail window carries.
            thumbnailText.SetBinding(TextBlock.TextProperty, "strThumbnailTime");
            liveBar.ThumbnailWindow = new Window { WindowStyle = WindowStyle.None, ResizeMode = ResizeMode.NoResize, ShowInTaskbar = false, Topmost = true, Content = thumbnailText };
            liveBar.OnValueChanged += (sender, e) => window.Title = e.sliderValue.Time.ToString();
            liveBar.OnThumbnailPositionChanged += (sender, e) => window.Title = e.sliderValue.Time.ToString();

            removeMarksButton.Click += (sender, e) => liveBar.ViewModel.RemoveAllMarks();

            StackPanel panel = new StackPanel();
            panel.Children.Add(timeShiftBar);
            panel.Children.Add(liveBar);
            panel.Children.Add(removeMarksButton);
            window.Content = panel;
            // Refresh waits for Loaded, when both bars sit in the window's visual tree.
            window.Loaded += (sender, e) =>
            {
                timeShiftBar.Refresh();
                liveBar.Refresh();
            };
            // Closing this window ends the application even while the thumbnail window is still
            // open, because of the shutdown mode set above.
            app.Run(window);
        }
    }
}
