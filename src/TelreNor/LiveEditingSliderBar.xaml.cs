/*
 * A user control that keeps a scrollable slider, a video scroll viewer and a mark scroll viewer
 * aligned under one scroll bar. All instances share one static view model. ScrollBar_Scroll copies
 * the bar's value into that model and scrolls both viewers to the same offset. Mouse events on the
 * thumb are re-raised on the slider, right clicks add or remove marks, and clicks on a block
 * toggle its film background. Refresh records its instance, and later size changes refresh only
 * that instance.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using VIEWMODELS;
using VIEWMODELS.VIEWMODEL;
using System.Windows.Controls.Primitives;
using DorteRo;
using System.Windows.Threading;

namespace TelreNor
{
    public partial class LiveEditingSliderBar : UserControl
    {
        /// <summary>
        /// The last instance that ran Refresh while visible. LayoutRoot_SizeChanged acts only when
        /// it is this instance.
        /// </summary>
        private static LiveEditingSliderBar s_LiveEditingSliderBar;
        public LiveEditingSliderBar()
        {
            InitializeComponent();
            this.DataContext = m_vmLiveEditingSliderBar;
            // The slider is given the same shared model, so the settings below apply to every
            // instance.
            scrollableSlider.ViewModel = m_vmLiveEditingSliderBar;
            scrollableSlider.ViewModel.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            scrollableSlider.ViewModel.bThumbHidden = true;
            scrollableSlider.OnRightButtonClick += new EventHandler<ValueChangedEvent>(scrollableSlider_OnRightButtonClick);
            ViewModel.dScrollLeftValue = 0;
            // ResetThumbnail hands the element over again after UserControl_Unloaded has cleared
            // it.
            scrollableSlider.ThumbnailComponent = Thumbnail;
        }

        public void ResetThumbnail()
        {
            scrollableSlider.ThumbnailComponent = Thumbnail;
        }

        ~LiveEditingSliderBar()
        {
            scrollableSlider.OnRightButtonClick -= new EventHandler<ValueChangedEvent>(scrollableSlider_OnRightButtonClick);
        }

        /// <summary>
        /// A static initializer, so the model exists before the constructor assigns it.
        /// </summary>
        private static LiveEditingSliderBarViewModel m_vmLiveEditingSliderBar = new LiveEditingSliderBarViewModel();
        public LiveEditingSliderBarViewModel ViewModel
        {
            get { return this.DataContext as LiveEditingSliderBarViewModel; }
        }

        public event EventHandler<ValueChangedEvent> OnValueChanged
        {
            add { scrollableSlider.OnValueChanged += value; }
            remove { scrollableSlider.OnValueChanged -= value; }
        }

        public event EventHandler<ThumbnailPositionChangedEvent> OnThumbnailPositionChanged
        {
            add { scrollableSlider.OnThumbnailPositionChanged += value; }
            remove { scrollableSlider.OnThumbnailPositionChanged -= value; }
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            Logger.Log(" ");
        }

        private void Thumb_MouseEnter(object sender, MouseEventArgs e)
        {
            Logger.Log("Redirect mouse event");
            // The same args object is re-raised on the slider, which becomes its source.
            scrollableSlider.RaiseEvent(e);
        }

        private void Thumb_MouseLeave(object sender, MouseEventArgs e)
        {
            Logger.Log("Redirect mouse event");
            scrollableSlider.RaiseEvent(e);
        }

        private void Thumb_MouseMove(object sender, MouseEventArgs e)
        {
            Logger.Log("Redirect mouse event");
            scrollableSlider.RaiseEvent(e);
            // Marking it handled after forwarding stops the move from routing further up from the
            // thumb.
            e.Handled = true;
        }

        private void Thumb_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Logger.Log("Redirect mouse event");
            scrollableSlider.RaiseEvent(e);
        }

        private void Thumb_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Logger.Log("Redirect mouse event");            
            scrollableSlider.RaiseEvent(e);
            e.Handled = true;
        }

        private void Thumb_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Logger.Log("Redirect mouse event");
            scrollableSlider.RaiseEvent(e);
        }

        void scrollableSlider_OnRightButtonClick(object sender, ValueChangedEvent e)
        {
            Logger.Log("e.nValue={0}", e.sliderValue.nValue);            
            // The clicked SliderValue goes to the model, which decides whether to add or remove
            // the mark.
            ViewModel.AddOrRemoveMark(e.sliderValue);
        }


        public void Refresh()
        {
            if (!this.IsVisible)
                return;
            {
                Logger.Log("[Refresh] bar.ActualWidth={0}, Maximum={1}", LiveEditingScrollbar.ActualWidth, LiveEditingScrollbar.Maximum);
                // Recording this instance makes LayoutRoot_SizeChanged refresh it on later size
                // changes.
                s_LiveEditingSliderBar = this;
                // Syncs the views right away with the bar's current value. The null arguments are
                // fine because the handler reads neither.
                ScrollBar_Scroll(null, null);
                // Queued at Render priority, this jumps to dScrollMaximumLeft unless
                // ValueRangeVisibility is Visible, in which case the current position is kept.
                this.Dispatcher.BeginInvoke(
                                    new Action(() =>
                                    {
                                        if (ViewModel.ValueRangeVisibility == Visibility.Visible)
                                            return;
                                        ViewModel.dScrollLeftValue = ViewModel.dScrollMaximumLeft;
                                        // The bar's Value follows dScrollLeftValue through its binding;
                                        // scrolling moves the three views to it.
                                        ScrollBar_Scroll(null, null);
                                    })
                                    , DispatcherPriority.Render);
                // Repeats the immediate sync and queues a second deferred jump.
                ScrollBar_Scroll(null, null);
                this.Dispatcher.BeginInvoke(
                                    new Action(() =>
                                    {
                                        if (ViewModel.ValueRangeVisibility == Visibility.Visible)
                                            return;
                                        ViewModel.dScrollLeftValue = ViewModel.dScrollMaximumLeft;
                                        ScrollBar_Scroll(null, null);
                                    })
                                    , DispatcherPriority.Render);
            }
        }

        private void ScrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            // Width and left value go into the model before RefreshScrollViewer so the slider
            // reads current values. For example, a bar Value of 250 scrolls both viewers to offset
            // 250.
            ViewModel.dScrollActualWidth = LiveEditingScrollbar.ActualWidth;
            double nValue = LiveEditingScrollbar.Value;
            Logger.Log("scroll to {0}", nValue);
            ViewModel.dScrollLeftValue = nValue;
            scrollableSlider.RefreshScrollViewer();
            scrollViewer_video.ScrollToHorizontalOffset(nValue);
            scrollViewer_mark.ScrollToHorizontalOffset(nValue);//Mark bar also need to scroll
            Logger.Log("bar.ActualWidth={0}, Maximum={1}", LiveEditingScrollbar.ActualWidth, LiveEditingScrollbar.Maximum);
        }

		private void FilmBlockBackground_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			Logger.Log("");
			FrameworkElement ui = sender as FrameworkElement;
			// The clicked element's DataContext must be a SliderValue, or the next line throws.
			SliderValue obj = (ui.DataContext as SliderValue);

			// Hidden becomes Visible, and anything else becomes Hidden. This also switches the
			// cursor that SliderValue reports.
			if (obj.FilmBlockBackgroundVisibility == Visibility.Hidden)
			    obj.FilmBlockBackgroundVisibility = Visibility.Visible;
			else
				obj.FilmBlockBackgroundVisibility = Visibility.Hidden;			
		}

        private void MouseOverBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Logger.Log("");
            FrameworkElement ui = sender as FrameworkElement;
            SliderValue obj = (ui.DataContext as SliderValue);
            if (obj.FilmBlockBackgroundVisibility == Visibility.Hidden)
                obj.FilmBlockBackgroundVisibility = Visibility.Visible;
            else
                obj.FilmBlockBackgroundVisibility = Visibility.Hidden;
        }

        public Window ThumbnailWindow
        {
            get
            {
                // Passes straight through to the slider, which stores the window.
                return scrollableSlider.ThumbnailWindow;
            }
            set {
                scrollableSlider.ThumbnailWindow = value;
            }
        }       

        public Window AncestorWindow
        {
            get
            {
                return scrollableSlider.AncestorWindow;
            }
            set
            {
                scrollableSlider.AncestorWindow = value;
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // The thumbnail reference is cleared before the thumbnail window is destroyed.
            scrollableSlider.ThumbnailComponent = null;
            scrollableSlider.DestoryTuhmbnailWnd();
        }


        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void LayoutRoot_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!this.IsVisible)
                return;
            // An instance that never ran Refresh ignores its size changes.
            if (s_LiveEditingSliderBar == this)
            {
                this.Refresh();
            }
            
        }
 
    }
}
