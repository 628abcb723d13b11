/*
 * A user control around an inner slider that turns bound TimeSpan properties into view model
 * state. Change callbacks of the dependency properties push Duration, CurrentPosition and
 * MaximalTime into a TimeShiftSliderBarViewModel held in a static field, so every instance of the
 * control shares and overwrites the same model. The constructor gives that model to the slider too
 * and subscribes to its right clicks, while OnValueChanged subscriptions pass straight through to
 * the slider. Size changes and Refresh copy the slider's scroll width into the model and then
 * refresh the slider.
 */
using DorteRo;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using VIEWMODELS;
using VIEWMODELS.VIEWMODEL;

namespace RECentral
{
    public partial class TimeShiftSliderBar : UserControl
    {
        /// <summary>
        /// Duration property.
        /// </summary>
        public static readonly DependencyProperty DurationProperty = DependencyProperty.Register("Duration", typeof(TimeSpan), typeof(TimeShiftSliderBar),
            new PropertyMetadata(default(TimeSpan), (o, a) =>
            {
                // Hands the new value to the view model that the bar draws from.
                TimeShiftSliderBar ctrl = (TimeShiftSliderBar)o;
                ctrl.ViewModel.Duration = (TimeSpan)a.NewValue;
            }));
        /// <summary>
        /// The Value 
        /// </summary>
        public TimeSpan Duration
        {
            get { return (TimeSpan)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }

        /// <summary>
        /// CurrentPosition property.
        /// </summary>
        public static readonly DependencyProperty CurrentPositionProperty = DependencyProperty.Register("CurrentPosition", typeof(TimeSpan), typeof(TimeShiftSliderBar),
            new PropertyMetadata(default(TimeSpan), (o, a) =>
            {
                TimeShiftSliderBar ctrl = (TimeShiftSliderBar)o; 
                ctrl.ViewModel.CurrentTimePosition = (TimeSpan)a.NewValue;
            }));
        /// <summary>
        /// The Value 
        /// </summary>
        public TimeSpan CurrentPosition
        {
            get { return (TimeSpan)GetValue(CurrentPositionProperty); }
            set { SetValue(CurrentPositionProperty, value); }
        }
        /// <summary>
        /// RecordingPosition property.
        /// </summary>
        public static readonly DependencyProperty RecordingPositionProperty = DependencyProperty.Register("RecordingPosition", typeof(TimeSpan), typeof(TimeShiftSliderBar),
            new PropertyMetadata(default(TimeSpan), (o, a) =>
            {
                // The value is written back to the same property rather than to the view model. An
                // equal value raises no further change callback.
                TimeShiftSliderBar ctrl = (TimeShiftSliderBar)o;
                ctrl.RecordingPosition = (TimeSpan)a.NewValue;
            }));
        /// <summary>
        /// The Value 
        /// </summary>
        public TimeSpan RecordingPosition
        {
            get { return (TimeSpan)GetValue(RecordingPositionProperty); }
            set { SetValue(RecordingPositionProperty, value); }
        }
        /// <summary>
        /// MaximalTime property.
        /// </summary>
        public static readonly DependencyProperty MaximalTimeProperty = DependencyProperty.Register("MaximalTime", typeof(TimeSpan), typeof(TimeShiftSliderBar),
            new PropertyMetadata(default(TimeSpan), (o, a) =>
            {
                TimeShiftSliderBar ctrl = (TimeShiftSliderBar)o;
                ctrl.ViewModel.MaximumTime = (TimeSpan)a.NewValue;
            }));
        /// <summary>
        /// The Value 
        /// </summary>
        public TimeSpan MaximalTime
        {
            get { return (TimeSpan)GetValue(MaximalTimeProperty); }
            set { SetValue(MaximalTimeProperty, value); }
        }
        /// <summary>
        /// Marks property.
        /// </summary>
        public static readonly DependencyProperty MarksProperty = DependencyProperty.Register("Marks", typeof(ObservableCollection<TimeSpan>), typeof(TimeShiftSliderBar),
            new PropertyMetadata(default(ObservableCollection<TimeSpan>), (o, a) =>
            {
            }));
        /// <summary>
        /// The Value 
        /// </summary>
        public ObservableCollection<TimeSpan> Marks
        {
            // Marks are only stored on the control, because the empty change callback forwards
            // nothing to the view model.
            get { return (ObservableCollection<TimeSpan>)GetValue(MarksProperty); }
            set { SetValue(MarksProperty, value); }
        }

        /// <summary>
        /// Because it is static, it exists before the first constructor runs and is the DataContext
        /// of every instance.
        /// </summary>
        private static TimeShiftSliderBarViewModel m_vmTimeShiftSliderBar = new TimeShiftSliderBarViewModel();

        public TimeShiftSliderBar()
        {
            InitializeComponent();
            this.DataContext = m_vmTimeShiftSliderBar;
            // The slider binds to this same model instance.
            slider.DataContext = this.DataContext;            
            slider.SliderScrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;            
            slider.OnRightButtonClick += new EventHandler<ValueChangedEvent>(slider_OnRightButtonClick);
            ViewModel.bOnePage = true;
        }
        ~TimeShiftSliderBar()
        {            
            // Removes the handler that the constructor attached.
            slider.OnRightButtonClick -= new EventHandler<ValueChangedEvent>(slider_OnRightButtonClick);
        }

        void slider_OnRightButtonClick(object sender, ValueChangedEvent e)
        {
            // Right clicks are only logged here.
            Logger.Log("Right click value={0}", e.sliderValue.nValue);
        }

        public event EventHandler<ValueChangedEvent> OnValueChanged
        {
            // Handlers attach directly to the slider's event, so this control re-raises nothing
            // itself.
            add { slider.OnValueChanged += value; }
            remove { slider.OnValueChanged -= value; }
        }
            
        public TimeShiftSliderBarViewModel ViewModel
        {
            // Returns null once DataContext is replaced by another type, and the property
            // callbacks above would then throw.
            get { return this.DataContext as TimeShiftSliderBarViewModel; }
        }

        private void Thumb_MouseEnter(object sender, MouseEventArgs e)
        {
            Logger.Log("+, LeftButton{0}", e.LeftButton);
            try
            {
                // When the pointer enters the thumb with the left button already down and no
                // element holds capture, a drag is started by hand. A drag that already has
                // capture is left alone.
                if (e.LeftButton == MouseButtonState.Pressed && e.MouseDevice.Captured == null)
                {
                    MouseButtonEventArgs downEvent = new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Left);
                    // RaiseEvent needs the RoutedEvent set. The synthetic args carry the current
                    // device and timestamp.
                    downEvent.RoutedEvent = UIElement.MouseLeftButtonDownEvent;
                    (sender as Thumb).RaiseEvent(downEvent);
                }
            }
            catch (Exception ee)
            {
                // Failures, including a sender that is not a Thumb, are logged and swallowed.
                Logger.Log("error: {0}", ee);
            }
        }

        public void Refresh()
        {
            if (!this.IsVisible)
                return;
            // Queued at Render priority, so the re-measure runs after the current call returns
            // rather than inside it. LayoutRoot_SizeChanged checks visibility again when it runs.
            this.Dispatcher.BeginInvoke(
                                new Action(() =>
                                {
                                    LayoutRoot_SizeChanged(null, null);
                                })
                                , DispatcherPriority.Render);
        }
        private void LayoutRoot_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!this.IsVisible)
                return;
            // The width is stored before slider.Refresh so that the refresh sees the current
            // value. The null arguments are harmless because neither is read.
            ViewModel.dScrollActualWidth = slider.GetScrollActualWidth();
            slider.Refresh();
            Logger.Log("Scroll size changed, dScrollActualWidth={0}", ViewModel.dScrollActualWidth);            
        }
    }
}
