/*
 * A WPF timeline slider control that copies its dependency property values into a view model,
 * which is also its DataContext. It turns presses and drags on the thumb panel into slider values
 * clamped to the slider width, and raises value-changed, right-click and thumbnail-position
 * events. A background worker waits on an AutoResetEvent that mouse enter and mouse move signal,
 * and once the waits stop being interrupted while the pointer is inside, it uses the dispatcher to
 * size, place and show a separate thumbnail window. A 200 ms timer re-arms a flag that limits
 * thumbnail-position events during mouse moves. OnLoaded starts the worker and the timer, and
 * OnUnLoaded stops both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using VIEWMODELS.VIEWMODEL;


namespace DorteRo
{
    public partial class ObdeMex : UserControl
    {
        #region Private Field

        /// <summary>
        /// Gate for thumbnail-position events during mouse moves: ThumbPanel_MouseMove clears it
        /// when it fires one, and the 200 ms timer tick sets it again, so at most one event is
        /// raised per tick.
        /// </summary>
        private bool m_bUpdateThumbWndContent = true;
        private Point m_mousePoint = new Point(-1, -1);
        /// <summary>
        /// Guards creating and stopping the worker, so load, unload and the finalizer never leave
        /// two workers running against one field.
        /// </summary>
        private readonly Object m_CheckThumbnailDisplayThreadLock = new Object();

        /// <summary>
        /// Auto-reset, so each Set releases one wait and then clears itself. Mouse enter and mouse
        /// move set it, and the worker waits on it.
        /// </summary>
        private AutoResetEvent m_mouseMoveEvent = new AutoResetEvent(false);
        /// <summary>
        /// Last recording state seen by OnRecordStartTimeChanged, so the brush changes only when
        /// the state flips.
        /// </summary>
        private bool m_bAnimationVisible;
        /// <summary>
        /// Created and disposed only through FiredUpdateThumbWndContentTimer. Its callback runs on
        /// a thread-pool thread.
        /// </summary>
        private System.Threading.Timer m_timerUpdateThumbWndContent = null;

        #endregion

        #region New Style Event Region

        /// <summary>
        /// Backing delegates for the three events below. Their accessors update them with
        /// compare-and-swap instead of a lock.
        /// </summary>
        private EventHandler<ValueChangedEvent> ev_NewValueChangedEvent;
        private EventHandler<ValueChangedEvent> ev_NewRightButtonClickEvent;
        private EventHandler<ThumbnailPositionChangedEvent> ev_NewThumbnailPositionChangedEvent;


        /// <summary>
        /// Add loop: read the field, build the combined delegate, and store it only if the field
        /// still holds what was read. If another thread changed it in between, CompareExchange
        /// returns that newer value, which differs from preHandler, and the loop retries from it.
        /// </summary>
        public event EventHandler<ValueChangedEvent> OnValueChanged
        {
            add
            {
                EventHandler<ValueChangedEvent> preHandler;
                EventHandler<ValueChangedEvent> currentHandler = ev_NewValueChangedEvent;
                do
                {
                    preHandler = currentHandler;
                    EventHandler<ValueChangedEvent> combinedHandler = (EventHandler<ValueChangedEvent>)Delegate.Combine(preHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange<EventHandler<ValueChangedEvent>>(ref ev_NewValueChangedEvent, combinedHandler, preHandler);
                } while (currentHandler != preHandler);
            }

            // Same compare-and-swap loop with Delegate.Remove. Removing a handler that is not in
            // the list leaves the delegate as it was, and the loop ends on the first pass.
            remove
            {
                EventHandler<ValueChangedEvent> preHandler;
                EventHandler<ValueChangedEvent> currentHandler = ev_NewValueChangedEvent;
                do
                {
                    preHandler = currentHandler;
                    EventHandler<ValueChangedEvent> removedHandler = (EventHandler<ValueChangedEvent>)Delegate.Remove(preHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange<EventHandler<ValueChangedEvent>>(ref ev_NewValueChangedEvent, removedHandler, preHandler);
                } while (currentHandler != preHandler);
            }
        }

        /// <summary>
        /// Same lock-free add and remove pattern as OnValueChanged, applied to the right-button
        /// delegate.
        /// </summary>
        public event EventHandler<ValueChangedEvent> OnRightButtonClick
        {
            add
            {
                EventHandler<ValueChangedEvent> preHandler;
                EventHandler<ValueChangedEvent> currentHandler = ev_NewRightButtonClickEvent;
                do
                {
                    preHandler = currentHandler;
                    EventHandler<ValueChangedEvent> combinedHandler = (EventHandler<ValueChangedEvent>)Delegate.Combine(preHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange<EventHandler<ValueChangedEvent>>(ref ev_NewRightButtonClickEvent, combinedHandler, preHandler);
                } while (currentHandler != preHandler);
            }

            remove
            {
                EventHandler<ValueChangedEvent> preHandler;
                EventHandler<ValueChangedEvent> currentHandler = ev_NewRightButtonClickEvent;
                do
                {
                    preHandler = currentHandler;
                    EventHandler<ValueChangedEvent> removedHandler = (EventHandler<ValueChangedEvent>)Delegate.Remove(preHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange<EventHandler<ValueChangedEvent>>(ref ev_NewRightButtonClickEvent, removedHandler, preHandler);
                } while (currentHandler != preHandler);
            }
        }

        /// <summary>
        /// Same lock-free pattern again, for the thumbnail-position delegate.
        /// </summary>
        public event EventHandler<ThumbnailPositionChangedEvent> OnThumbnailPositionChanged
        {
            add
            {
                EventHandler<ThumbnailPositionChangedEvent> preHandler;
                EventHandler<ThumbnailPositionChangedEvent> currentHandler = ev_NewThumbnailPositionChangedEvent;
                do
                {
                    preHandler = currentHandler;
                    EventHandler<ThumbnailPositionChangedEvent> combinedHandler = (EventHandler<ThumbnailPositionChangedEvent>)Delegate.Combine(preHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange<EventHandler<ThumbnailPositionChangedEvent>>(ref ev_NewThumbnailPositionChangedEvent, combinedHandler, preHandler);
                } while (currentHandler != preHandler);
            }

            remove
            {
                EventHandler<ThumbnailPositionChangedEvent> preHandler;
                EventHandler<ThumbnailPositionChangedEvent> currentHandler = ev_NewThumbnailPositionChangedEvent;
                do
                {
                    preHandler = currentHandler;
                    EventHandler<ThumbnailPositionChangedEvent> removedHandler = (EventHandler<ThumbnailPositionChangedEvent>)Delegate.Remove(preHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange<EventHandler<ThumbnailPositionChangedEvent>>(ref ev_NewThumbnailPositionChangedEvent, removedHandler, preHandler);
                } while (currentHandler != preHandler);
            }
        }
        #endregion

        /// <summary>
        /// Runs on every Duration change, whether from binding, a style or the CLR setter, and
        /// pushes the value into the view model. A null ViewModel, when DataContext has been
        /// replaced with another type, makes this throw.
        /// </summary>
        private static PropertyChangedCallback DurationPropertyChangedCallback = (DependencyObject o, DependencyPropertyChangedEventArgs a) =>
        {
            ObdeMex slider = (ObdeMex)o;
            slider.ViewModel.Duration = (TimeSpan)a.NewValue;
        };

        /// <summary>
        /// Forwards CurrentPosition into the view model's CurrentTimePosition, as the Duration
        /// callback does.
        /// </summary>
        private static PropertyChangedCallback CurrentPositionPropertyChangedCallback = (DependencyObject o, DependencyPropertyChangedEventArgs a) =>
        {
            ObdeMex slider = (ObdeMex)o;
            slider.ViewModel.CurrentTimePosition = (TimeSpan)a.NewValue;
        };

        private static PropertyChangedCallback RecordingPositionPropertyChangedCallback = (DependencyObject o, DependencyPropertyChangedEventArgs a) =>
        {
        };

        private static PropertyChangedCallback MarksPropertyChangedCallback = (DependencyObject o, DependencyPropertyChangedEventArgs a) =>
        {
        };

        /// <summary>
        /// Routes through the CLR setter so the view model also gets the value. When that setter
        /// calls SetValue with the same value, WPF reports no change, so this callback does not run
        /// a second time.
        /// </summary>
        private static PropertyChangedCallback bThumbHiddenPropertyChangedCallback = (DependencyObject o, DependencyPropertyChangedEventArgs a) =>
        {
            ObdeMex slider = (ObdeMex)o;
            slider.bThumbHidden = (bool)a.NewValue;
        };

        #region Public dependency property

        /// <summary>
        /// Registers Duration with a default of TimeSpan.Zero. Changes reach the view model only
        /// through the callback.
        /// </summary>
        public static readonly DependencyProperty DurationProperty = DependencyProperty.Register("Duration", typeof(TimeSpan), typeof(ObdeMex),
            new PropertyMetadata(default(TimeSpan), DurationPropertyChangedCallback));

        public static readonly DependencyProperty CurrentPositionProperty = DependencyProperty.Register("CurrentPosition", typeof(TimeSpan), typeof(ObdeMex),
            new PropertyMetadata(default(TimeSpan), CurrentPositionPropertyChangedCallback));

        public static readonly DependencyProperty RecordingPositionProperty = DependencyProperty.Register("RecordingPosition", typeof(TimeSpan), typeof(ObdeMex),
            new PropertyMetadata(default(TimeSpan), RecordingPositionPropertyChangedCallback));

        /// <summary>
        /// Defaults to null, so Marks is null on each instance until something assigns a
        /// collection.
        /// </summary>
        public static readonly DependencyProperty MarksProperty = DependencyProperty.Register("Marks", typeof(System.Collections.ObjectModel.ObservableCollection<TimeSpan>), typeof(ObdeMex),
            new PropertyMetadata(null, MarksPropertyChangedCallback));

        public static readonly DependencyProperty bThumbHiddenProperty = DependencyProperty.Register("bThumbHidden", typeof(bool), typeof(ObdeMex),
            new PropertyMetadata(false, bThumbHiddenPropertyChangedCallback));
        #endregion

        /// <summary>
        /// Creates a fresh view model as DataContext. ViewModel reads it back with an as-cast, so
        /// every other member depends on DataContext staying of that type.
        /// </summary>
        public ObdeMex()
        {
            InitializeComponent();
            DataContext = new ObdeMexBarViewModel();
            
        }
        /// <summary>
        /// The finalizer stops the hover worker too, for a control that is never unloaded.
        /// </summary>
        ~ObdeMex()
        {
            StopCheckThumbnailDisplayThread();
        }

        #region Public Property

        /// <summary>
        /// Returns null, not an exception, when DataContext holds some other type.
        /// </summary>
        public ObdeMexBarViewModel ViewModel
        {
            get
            {
                return DataContext as ObdeMexBarViewModel;
            }
            set
            {
                DataContext = value;
            }
        }

        /// <summary>
        /// Scrolls the viewer to the offset stored in the view model. That is the reverse of
        /// Refresh, which copies the viewer's offset into the view model.
        /// </summary>
        internal void RefreshScrollViewer()
        {
            SliderScrollViewer.ScrollToHorizontalOffset(ViewModel.dScrollLeftValue);
        }

        internal double GetScrollActualWidth()
        {
            return SliderScrollViewer.ActualWidth;
        }

        #endregion

        #region Event Handler

        /// <summary>
        /// Starts the hover watcher before subscribing, so the first mouse move after loading
        /// already finds the worker waiting; OnUnLoaded stops it, and the next load starts a new one.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            StartCheckThumbnailDisplayThread();
            
            // Removed first, so a control that is loaded again does not subscribe twice.
            ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
            ViewModel.PropertyChanged += ViewModel_PropertyChanged;

            // Due time 0 and period 200 ms, so the first tick re-arms the thumbnail gate at once.
            FiredUpdateThumbWndContentTimer(true);
        }

        /// <summary>
        /// Only RecordStartTime is handled. Every other property name is ignored.
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "RecordStartTime")
            {
                OnRecordStartTimeChanged();
            }
        }

        /// <summary>
        /// The brush depends only on whether RecordStartTime has a value. For example, null to a
        /// time switches to the recording brush, and a later notification with another time finds
        /// the state unchanged and returns.
        /// </summary>
        private void OnRecordStartTimeChanged()
        {
            bool bAnimationVisible = ViewModel.RecordStartTime.HasValue;
            if (bAnimationVisible == m_bAnimationVisible) // is the same as last time changed, ignore
            {
                return;
            }
            m_bAnimationVisible = bAnimationVisible;

            // change GradientBrush
            if (m_bAnimationVisible) //= Recording
            {
                ViewModel.GradientBrush = ObdeMexBarViewModel.BRUSH_RECORDING;
            }
            else //= TimeShift
            {
                ViewModel.GradientBrush = ObdeMexBarViewModel.BRUSH_TIMESHIFT;
            }
        }

        #endregion

        #region Public Method

        /// <summary>
        /// CLR wrappers over the dependency properties. Bindings set the property directly and skip
        /// these wrappers, so the change callbacks are the only path into the view model.
        /// </summary>
        public TimeSpan Duration
        {
            get { return (TimeSpan)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }

        public TimeSpan CurrentPosition
        {
            get { return (TimeSpan)GetValue(CurrentPositionProperty); }
            set { SetValue(CurrentPositionProperty, value); }
        }

        public TimeSpan RecordingPosition
        {
            get { return (TimeSpan)GetValue(RecordingPositionProperty); }
            set { SetValue(RecordingPositionProperty, value); }
        }

        public System.Collections.ObjectModel.ObservableCollection<TimeSpan> Marks
        {
            get { return (System.Collections.ObjectModel.ObservableCollection<TimeSpan>)GetValue(MarksProperty); }
            set { SetValue(MarksProperty, value); }
        }

        /// <summary>
        /// Setting this from code writes the view model, then SetValue triggers the callback, which
        /// calls this setter again with the same value. That second SetValue changes nothing, so
        /// the chain stops after one repeat.
        /// </summary>
        public bool bThumbHidden
        {
            get { return (bool)GetValue(bThumbHiddenProperty); }

            set
            {
                ViewModel.bThumbHidden = value;
                SetValue(bThumbHiddenProperty, value);

            }
        }
        #endregion

        #region Private Method

        #region FireEvent

        /// <summary>
        /// Returns early when the value equals the view model's dValue, so moves over the same
        /// position raise nothing. Otherwise it stores the value first, so handlers read the
        /// updated view model.
        /// </summary>
        private void FireValueChanged(double dValue)
        {
            if (ViewModel.dValue == dValue)
            {
                return;
            }
            ViewModel.dValue = dValue;

            ValueChangedEvent e = new ValueChangedEvent();
            e.sliderValue.sliderViewModel = ViewModel;
            e.sliderValue.nValue = (dValue);

            if (ev_NewValueChangedEvent != null)
            {
                ev_NewValueChangedEvent(this, e);
            }
        }

        /// <summary>
        /// Raised on every non-left press, with no equality check. The int cast truncates, so 123.7
        /// is sent as 123.
        /// </summary>
        private void FireRightButtonClick(double dValue)
        {
            ValueChangedEvent e = new ValueChangedEvent();
            e.sliderValue.sliderViewModel = ViewModel;
            e.sliderValue.nValue = (int)dValue;

            if (ev_NewRightButtonClickEvent != null)
            {
                ev_NewRightButtonClickEvent(this, e);
            }

        }

        /// <summary>
        /// Updates the view model's thumbnail time label from the event's value before handlers
        /// run. bVisible tells handlers whether the thumbnail is shown or has just been hidden.
        /// </summary>
        private void FireThumbnailPositionChanged(double dValue, bool bVisible)
        {
            ThumbnailPositionChangedEvent e = new ThumbnailPositionChangedEvent();
            e.sliderValue.sliderViewModel = ViewModel;
            e.sliderValue.nValue = (dValue);
            ViewModel.strThumbnailTime = String.Format("{0:g}", e.sliderValue.Time);
            e.bVisible = bVisible;

            if (ev_NewThumbnailPositionChangedEvent != null)
            {
                ev_NewThumbnailPositionChangedEvent(this, e);
            }

        }
        #endregion

        #region Control Event
        /// <summary>
        /// A left press sets the value and captures the mouse, so later moves and the release reach
        /// this element even outside it; the drag lasts until MouseUp. Any other pressed button
        /// raises the right-click event and leaves the event unhandled.
        /// </summary>
        private void ThumbPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Logger.Log("MouseDown, ButtonState={0}, ChangedButton={1}, ClickCount={2}", e.ButtonState, e.ChangedButton, e.ClickCount);
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                if (e.ChangedButton == MouseButton.Left)
                {
                    Point mousePoint;
                    mousePoint = e.GetPosition(SliderScrollViewer);
                    FireValueChanged(GetValue(mousePoint));

                    Mouse.Capture(sender as UIElement);
                    bDraging = true;
                    ViewModel.ThumbImage = ObdeMexBarViewModel.THUMB_IMAGE_PRESS;
                    e.Handled = true;
                }
                else
                {
                    Point mousePoint = e.GetPosition(SliderScrollViewer);
                    FireRightButtonClick(GetValue(mousePoint));
                }

            }
        }

        /// <summary>
        /// True from a left press or left-button move until MouseUp. While set, hover handlers
        /// leave the pressed thumb image in place.
        /// </summary>
        bool bDraging;

        /// <summary>
        /// Written by mouse moves on the UI thread and by timer ticks on a pool thread. The setter
        /// skips writes that would not change the value.
        /// </summary>
        public bool bUpdateThumbWndContent
        {
            get { return m_bUpdateThumbWndContent; }
            set
            {
                if (m_bUpdateThumbWndContent == value) return;


                m_bUpdateThumbWndContent = value;

            }
        }
        /// <summary>
        /// Runs on the timer's thread and only re-arms the gate. It does no UI work.
        /// </summary>
        private void TimerLimitMouseMove_Tick(Object sender)
        {
            if (bUpdateThumbWndContent == false)
            {
                bUpdateThumbWndContent = true;
            }
        }
        /// <summary>
        /// Always disposes the current timer first, so at most one runs. Passing false just stops
        /// it.
        /// </summary>
        private void FiredUpdateThumbWndContentTimer(bool _bFired)
        {
            if (m_timerUpdateThumbWndContent != null)
            {
                m_timerUpdateThumbWndContent.Dispose();
                m_timerUpdateThumbWndContent = null;
            }
            if (_bFired == false)
                return;

            m_timerUpdateThumbWndContent = new System.Threading.Timer(TimerLimitMouseMove_Tick, null, 0, 200);
        }
        /// <summary>
        /// Each move signals the worker, which restarts its quiet-period wait. The thumbnail
        /// marker's X is clamped to the range from 0 to dScrollActualWidth, so -5 becomes 0, and
        /// 900 with a width of 800 becomes 800.
        /// </summary>
        private void ThumbPanel_MouseMove(object sender, MouseEventArgs e)
        {
            Point mousePoint = e.GetPosition(this.SliderScrollViewer);
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                FireValueChanged(GetValue(mousePoint));
                bDraging = true;
                ViewModel.ThumbImage = ObdeMexBarViewModel.THUMB_IMAGE_PRESS;
                e.Handled = true;
            }

            m_mouseMoveEvent.Set();
            
            ViewModel.ThumbnailPosition = new Thickness(Math.Min(Math.Max(mousePoint.X, 0), ViewModel.dScrollActualWidth), 0, 0, 0);
            // Fires a position event only while the thumbnail is marked visible, its window is
            // shown and the 200 ms gate is open.
            if (ViewModel.ThumbnailVisibility == Visibility.Visible && ThumbnailWindow != null && ThumbnailWindow.IsVisible && bUpdateThumbWndContent )
            {
                // Set limit mouse move events to once/200ms
                bUpdateThumbWndContent = false;

                FireThumbnailPositionChanged(GetValue(mousePoint), true);
            }

            // Keeps a shown thumbnail window beside the pointer. A component origin at (100, 40)
            // inside an ancestor at Left 300, Top 200 gives Left 378 and Top 245. An origin at x
            // 10 gives -12, which clamps to screen 0, not to the ancestor's left edge. Exceptions
            // are swallowed so positioning never stops the handler.
            try
            {
                if (ThumbnailComponent != null)
                {
                    ThumbnailComponent.Visibility = System.Windows.Visibility.Visible;

                    if (AncestorWindow != null)
                    {
                        Point thePoint = ThumbnailComponent.TranslatePoint(new Point(0, 0), AncestorWindow);

                        if (ThumbnailWindow != null && ThumbnailWindow.IsVisible)
                        {
                            double dLeftPosition = thePoint.X - 22;
                            if (dLeftPosition >= 0)
                            {
                                ThumbnailWindow.Left = dLeftPosition + AncestorWindow.Left;

                            }
                            else
                            {
                                ThumbnailWindow.Left = 0;

                            }

                            double dTopPosition = thePoint.Y + 5;
                            if (dTopPosition >= 0)
                            {
                                ThumbnailWindow.Top = dTopPosition + AncestorWindow.Top;

                            }
                            else
                            {
                                ThumbnailWindow.Top = 0;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // While dragging, the thumb keeps its pressed image.
            if (bDraging)
                return;

            // Picks the mouse-over or normal thumb image from where the pointer now is relative to
            // the thumb.
            RefreshThumbImage(e);
        }

        /// <summary>
        /// Marks the pointer as inside for the worker and wakes it, so a pointer that rests without
        /// moving still gets a thumbnail.
        /// </summary>
        private void ThumbPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            m_bMouseInside = true;
            m_mouseMoveEvent.Set();
        }

        /// <summary>
        /// Also handles MouseLeave of the thumbnail window, subscribed in InitThumbnailWnd. It
        /// hides only when the pointer is outside both areas. The panel counts as left across its
        /// sides or at Y 33 or more, and the window across its sides or at or above its top.
        /// Leaving the panel upward within its width therefore keeps the thumbnail. With no window
        /// assigned, m_bMouseInside stays set.
        /// </summary>
        private void ThumbPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            if (ThumbnailWindow == null) 
                return;

            Point relatedPoint;
            relatedPoint = Mouse.GetPosition(ThumbPanel);
            Point relatedWindowPoint;
            relatedWindowPoint = Mouse.GetPosition(ThumbnailWindow);
            if ((relatedPoint.X <= 0 || relatedPoint.X >= ThumbPanel.ActualWidth || relatedPoint.Y >= 33) &&
                (relatedWindowPoint.X <= 0 || relatedWindowPoint.X >= ThumbnailWindow.ActualWidth || relatedWindowPoint.Y <=0)) 
            {
                m_bMouseInside = false;
                ViewModel.ThumbnailVisibility = Visibility.Hidden;
                if (ThumbnailWindow != null)
                {
                    if (ThumbnailWindow.IsVisible)
                    {
                        ThumbnailWindow.Visibility = System.Windows.Visibility.Hidden;
                    }
                }

                // Value 0 with bVisible false tells handlers the thumbnail was hidden.
                FireThumbnailPositionChanged(0, false);
            }
        }

        /// <summary>
        /// Does nothing while the control is not visible. Otherwise it copies the viewer's offset
        /// and width into the view model before the view model recalculates.
        /// </summary>
        public void Refresh()
        {
            if (!IsVisible)
                return;
            ViewModel.dScrollLeftValue = SliderScrollViewer.HorizontalOffset;
            ViewModel.dScrollActualWidth = SliderScrollViewer.ActualWidth;
            ViewModel.Refresh();
        }

        private void SliderScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
        }

        /// <summary>
        /// Converts a point in viewer coordinates to a slider value by adding the scroll offset and
        /// clamping to the range from 0 to dSliderWidth. Offset 300 and X 150 give 450, and offset
        /// 950 and X 200 give 1150, clamped to a width of 1000. Calls with a DependencyProperty
        /// still resolve to the base GetValue.
        /// </summary>
        private double GetValue(Point mousePoint)
        {
            return Math.Min(Math.Max(0, ViewModel.dScrollLeftValue + mousePoint.X), ViewModel.dSliderWidth);
        }

        /// <summary>
        /// Releases capture and ends the drag, then sets the thumb image from the pointer's
        /// position.
        /// </summary>
        private void ThumbPanel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Mouse.Capture(null);
            bDraging = false;
            RefreshThumbImage(e);
        }

        /// <summary>
        /// Hover image changes are skipped while dragging, so the pressed image stays.
        /// </summary>
        private void Thumb_MouseEnter(object sender, MouseEventArgs e)
        {
            if (bDraging)
                return;

            ViewModel.ThumbImage = ObdeMexBarViewModel.THUMB_IMAGE_MOUSEOVER;
        }

        private void Thumb_MouseLeave(object sender, MouseEventArgs e)
        {
            if (bDraging)
                return;

            ViewModel.ThumbImage = ObdeMexBarViewModel.THUMB_IMAGE_NORMAL;
        }

        /// <summary>
        /// The thumb forwards to the panel handlers so it behaves like the panel. The thumb is the
        /// sender, so a left press captures the mouse on the thumb.
        /// </summary>
        private void Thumb_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ThumbPanel_MouseDown(sender, e);
        }

        private void Thumb_MouseMove(object sender, MouseEventArgs e)
        {
            ThumbPanel_MouseMove(sender, e);
        }

        private void Thumb_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ThumbPanel_MouseUp(sender, e);
        }

        /// <summary>
        /// Null whenever no worker is running. It is read and written only under
        /// m_CheckThumbnailDisplayThreadLock.
        /// </summary>
        private CThread m_CheckThumbnailDisplayThread;
 
        /// <summary>
        /// Creates a worker only if none exists. Each pass waits for a first signal, then repeats
        /// 1000 ms waits on the same event while Sleep returns anything other than -1, so continued
        /// movement keeps postponing the show. The dispatched delegate is created once and reused.
        /// The worker runs in an MTA apartment and touches UI only through Dispatcher.BeginInvoke.
        /// </summary>
        private void StartCheckThumbnailDisplayThread()
        {
            lock (m_CheckThumbnailDisplayThreadLock)
            {
                if (m_CheckThumbnailDisplayThread == null)
                {
                    m_CheckThumbnailDisplayThread = new CThread(true, System.Threading.ThreadPriority.AboveNormal, delegate(CThread thread)
                    {
 
                        Action showThumbnailPanel = null;
                        while (true)
                        {
                            thread.Sleep(-1, m_mouseMoveEvent);
                            while (thread.Sleep(1000, m_mouseMoveEvent) != -1)
                            {

                            }
                            if (m_bMouseInside)
                            {
                                // render thumbnail

                                Dispatcher.BeginInvoke(showThumbnailPanel ?? (showThumbnailPanel = delegate
                                {
                                    Logger.Log("Stay more then 1 second. Show thumbnail.");
                                    // On the UI thread: marks the thumbnail visible, then places
                                    // it with the same offsets as ThumbPanel_MouseMove. It sizes
                                    // the window to the component plus 8 in width, shows it if
                                    // hidden, and fires a position event at the marker's stored
                                    // left position.
                                    ViewModel.ThumbnailVisibility = Visibility.Visible;

                                    try
                                    {
                                        if (ThumbnailComponent != null && ThumbnailWindow != null)
                                        {
                                            ThumbnailComponent.Visibility = System.Windows.Visibility.Visible;


                                            if (AncestorWindow != null)
                                            {
                                                Point thePoint = ThumbnailComponent.TranslatePoint(new Point(0, 0), AncestorWindow);

                                                double dLeftPosition = thePoint.X - 22;
                                                if (dLeftPosition >= 0)
                                                {
                                                    ThumbnailWindow.Left = dLeftPosition + AncestorWindow.Left;

                                                }
                                                else
                                                {
                                                    ThumbnailWindow.Left = 0;

                                                }

                                                double dTopPosition = thePoint.Y + 5;
                                                if (dTopPosition >= 0)
                                                {
                                                    ThumbnailWindow.Top = dTopPosition + AncestorWindow.Top;

                                                }
                                                else
                                                {
                                                    ThumbnailWindow.Top = 0;
                                                }


                                                ThumbnailWindow.Width = ThumbnailComponent.ActualWidth + 8;
                                                ThumbnailWindow.Height = ThumbnailComponent.ActualHeight;


                                                if (!ThumbnailWindow.IsVisible)
                                                {
                                                    ThumbnailWindow.Show();
                                                }
                                            }

                                            FireThumbnailPositionChanged(GetValue(new Point(ViewModel.ThumbnailPosition.Left, 0)), true);
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }));
                            }
                        }
                    }, null);
                    m_CheckThumbnailDisplayThread.Start(false, System.Threading.ApartmentState.MTA);
                }
            }
        }
        /// <summary>
        /// Stops the worker and always clears the field, so the next
        /// StartCheckThumbnailDisplayThread creates a fresh one.
        /// </summary>
        private void StopCheckThumbnailDisplayThread()
        {
            lock (m_CheckThumbnailDisplayThreadLock)
            {
                if (m_CheckThumbnailDisplayThread != null)
                {
                    m_CheckThumbnailDisplayThread.Stop(true);
                }
                m_CheckThumbnailDisplayThread = null;
            }
        }

        /// <summary>
        /// Hit-tests in thumb coordinates with half-open bounds, so X equal to ActualWidth counts
        /// as outside.
        /// </summary>
        private void RefreshThumbImage(MouseEventArgs e)
        {
            Point relatedThumb = e.GetPosition(Thumb);

            Logger.Log("relatedThumb={0}", relatedThumb);

            if (relatedThumb.X >= 0 && relatedThumb.X < Thumb.ActualWidth && relatedThumb.Y >= 0 && relatedThumb.Y < Thumb.ActualHeight)
            {
                Logger.Log("MouseOver Thumb!");
                ViewModel.ThumbImage = ObdeMexBarViewModel.THUMB_IMAGE_MOUSEOVER;
            }
            else
            {
                Logger.Log("MouseLeave Thumb!");
                ViewModel.ThumbImage = ObdeMexBarViewModel.THUMB_IMAGE_NORMAL;
            }
        }
        #endregion
        #endregion

        #region Thumbnail Window
        /// <summary>
        /// Volatile because the worker thread reads it while UI handlers write it.
        /// </summary>
        private volatile bool m_bMouseInside;
        private Window m_AncestorWindow;
        private Window m_ThumbnailWindow;
        private Border m_ThumbnailComponent;

        /// <summary>
        /// Reference window for converting the component's position to screen coordinates. While
        /// null, no positioning is done.
        /// </summary>
        public Window AncestorWindow
        {
            get { return m_AncestorWindow; }
            set { m_AncestorWindow = value; }
        }


        /// <summary>
        /// Assigning any value first closes and unsubscribes the previous window. Assigning null
        /// just closes it.
        /// </summary>
        public Window ThumbnailWindow
        {
            get { return m_ThumbnailWindow; }
            set
            {
                if (m_ThumbnailWindow != null)
                {
                    DestoryTuhmbnailWnd();
                }

                m_ThumbnailWindow = value;
                InitThumbnailWnd();
            }
        }

        /// <summary>
        /// Works only when both the window and the component are set. If the component is assigned
        /// after the window, the leave handler and DataContext are not set until this is called
        /// again. Sizes read ActualWidth and ActualHeight, which are 0 before layout.
        /// </summary>
        public void InitThumbnailWnd()
        {
            if (m_ThumbnailWindow != null && ThumbnailComponent != null)
            {
                ThumbnailWindow.Width = ThumbnailComponent.ActualWidth;
                ThumbnailWindow.Height = ThumbnailComponent.ActualHeight;
                ThumbnailWindow.MouseLeave += ThumbPanel_MouseLeave;
                ThumbnailWindow.DataContext = ViewModel;
            }
        }

        /// <summary>
        /// Unsubscribes before closing, so a leave raised during close does not reach the panel
        /// handler.
        /// </summary>
        public void DestoryTuhmbnailWnd()
        {
            if (m_ThumbnailWindow != null)
            {
                m_ThumbnailWindow.MouseLeave -= ThumbPanel_MouseLeave;

                m_ThumbnailWindow.Close();
                m_ThumbnailWindow = null;
            }
        }



        /// <summary>
        /// Element whose top-left corner anchors the thumbnail window and whose size sets the
        /// window's size.
        /// </summary>
        public Border ThumbnailComponent
        {
            get { return m_ThumbnailComponent; }
            set { m_ThumbnailComponent = value; }
        }

        /// <summary>
        /// Stops the 200 ms timer and the worker together, so an unloaded control has neither
        /// running.
        /// </summary>
        private void OnUnLoaded(object sender, RoutedEventArgs e)
        {
            FiredUpdateThumbWndContentTimer(false);
            // The hover worker is stopped here and started again by OnLoaded.
            StopCheckThumbnailDisplayThread();
        }

        #endregion

    }
    /// <summary>
    /// Each instance gets its own SliderValue, which the fire methods fill in before raising.
    /// </summary>
    public class ValueChangedEvent : System.EventArgs
    {
        public SliderValue sliderValue = new SliderValue();
    }

    /// <summary>
    /// Adds whether the thumbnail is shown, and is false when the pointer has left it.
    /// </summary>
    public class ThumbnailPositionChangedEvent : ValueChangedEvent
    {
        public bool bVisible { get; set; }
    }
}
