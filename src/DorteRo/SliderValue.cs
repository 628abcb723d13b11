/*
 * Holds one marker on a slider as a pixel offset, a time and a left margin. Setting nValue
 * converts the pixel through sliderViewModel into Time and moves Position, and each raises its own
 * change notification. nBlockWidth measures the span back to PreviousBlock, or to the slider's
 * full width from ParentViewModel when the mark is hidden. FilmBlockBackgroundVisibility picks the
 * cursor shown over the block. sliderViewModel and ParentViewModel must both be set before these
 * members are read.
 */
using VIEWMODELS;
using VIEWMODELS.VIEWMODEL;
using System;
using System.Windows;
using System.IO;
using System.Windows.Input;


namespace DorteRo
{
    public class SliderValue : BaseViewModel
    {
        private double m_nValue = 0;
        private TimeSpan m_Time = new TimeSpan(0);
        private Thickness m_Position = new Thickness(0, 0, 0, 0);
        /// <summary>
        /// Marker to the left of this one. When it is null, widths start at pixel zero.
        /// </summary>
        private SliderValue m_PreviousBlock;
		private Visibility m_FilmBlockBackgroundVisibility;
        private Visibility m_BackgroundVisibility;
        /// <summary>
        /// Defaults to Visibility.Visible, the enum's zero value, so nBlockWidth ends at nValue
        /// until the mark is hidden.
        /// </summary>
        private Visibility m_MarkVisibility;
        private LiveEditingSliderBarViewModel m_ParentViewModel;
        /// <summary>
        /// The custom cursors are loaded once per type from the TelreNor assembly resources; a
        /// missing resource fails type initialization.
        /// </summary>
        private static Cursor CURSOR_DELETE = new Cursor(System.Windows.Application.GetResourceStream(
                        new Uri("pack://application:,,,/TelreNor;component/Images/rec_cur_delete.cur")).Stream);
        private static Cursor CURSOR_RETURN = new Cursor(System.Windows.Application.GetResourceStream(
                                        new Uri("pack://application:,,,/TelreNor;component/Images/rec_cur_return.cur")).Stream);
        private static Cursor CURSOR_NORMAL = System.Windows.Input.Cursors.Arrow;
        private Cursor m_Cursor = CURSOR_DELETE;
        /// <summary>
        /// The nValue setter and the Time getter read this without a null check, so it must be
        /// assigned first.
        /// </summary>
        public ObdeMexBarViewModel sliderViewModel { get; set; }
        public double nValue
        {
            get
            {
                return m_nValue;
            }
            set
            {
                if (m_nValue != value)
                {
                    m_nValue = value;
                    // m_nValue is stored first because the conversion reads it back through the
                    // getter. For example, 120 pixels gives a left margin of Thickness(120, 0, 0,
                    // 0).
                    Time = sliderViewModel.PixelToTimeSpan(nValue);
                    Position = new Thickness(m_nValue, 0, 0, 0);
                    OnPropertyChanged("nValue");
                }
            }
        }
        public TimeSpan Time
        {
            get
            {
                // Reads are clamped to the slider's Duration. With Duration 10s and a stored 12s
                // this returns 10s, while m_Time keeps 12s.
                if (m_Time > sliderViewModel.Duration)
                    return sliderViewModel.Duration;
                return m_Time;
            }
            set
            {
                if (m_Time != value)
                {
                    m_Time = value;
                    OnPropertyChanged("Time");
                }
            }
        }
        public Thickness Position
        {
            get
            {
                return m_Position;
            }
            set
            {
                if (m_Position != value)
                {
                    m_Position = value;
                    OnPropertyChanged("Position");
                }
            }
        }       
        public SliderValue PreviousBlock
        {
            get
            {
                return m_PreviousBlock;
            }
            set
            {
                if (m_PreviousBlock != value)
                {
                    m_PreviousBlock = value;
                    OnPropertyChanged("PreviousBlock");
                    // The width depends on PreviousBlock, so its binding is told to re-read as
                    // well.
                    OnPropertyChanged("nBlockWidth");
                }
            }
        }
        public double nBlockWidth
        {
            get
            {
                // A hidden mark stretches the block to the slider's end: with dSliderWidth 800 and
                // the previous mark at 120 the width is 680. A visible mark at 300 after one at
                // 120 gives 180.
                if (MarkVisibility == Visibility.Hidden)
                {
                    if (PreviousBlock != null)
                        return ParentViewModel.dSliderWidth - PreviousBlock.nValue;
                    return ParentViewModel.dSliderWidth;
                }
                if (PreviousBlock != null)
                    return nValue - PreviousBlock.nValue;
                return nValue;
            }
            set
            {
                // The assigned value is ignored. Assigning anything only makes bindings re-read
                // the computed width.
                OnPropertyChanged("nBlockWidth");
            }
        }  
		public Visibility FilmBlockBackgroundVisibility
		{
			get
			{
				return m_FilmBlockBackgroundVisibility;
			}
			set
			{
				if (m_FilmBlockBackgroundVisibility != value)
				{
					m_FilmBlockBackgroundVisibility = value;
					OnPropertyChanged("FilmBlockBackgroundVisibility");
                    // Cursor is computed from this visibility, so it is announced along with it.
                    OnPropertyChanged("Cursor");
                }
			}
		}
        public Visibility BackgroundVisibility
        {
            get
            {
                return m_BackgroundVisibility;
            }
            set
            {
                if (m_BackgroundVisibility != value)
                {
                    m_BackgroundVisibility = value;
                    OnPropertyChanged("BackgroundVisibility");
                }
            }
        }
        public Visibility MarkVisibility
        {
            get
            {
                return m_MarkVisibility;
            }
            set
            {
                if (m_MarkVisibility != value)
                {
                    m_MarkVisibility = value;
                    OnPropertyChanged("MarkVisibility");
                }
            }
        }
        public LiveEditingSliderBarViewModel ParentViewModel
        {
            get
            {
                return m_ParentViewModel;
            }
            set
            {
                if (m_ParentViewModel != value)
                {
                    m_ParentViewModel = value;
                    OnPropertyChanged("ParentViewModel");
                }
            }
        }
        public Cursor Cursor
        {
            set
            {
                // The value is discarded, because the getter always returns one of the two static
                // cursors.
                OnPropertyChanged("Cursor");
            }
            get
            {
                // A Visible film background gives the delete cursor. Hidden or Collapsed gives the
                // return cursor.
                if (FilmBlockBackgroundVisibility == Visibility.Visible)
                {
                   return CURSOR_DELETE;
                }
                return CURSOR_RETURN;
            }
        }
    }
}
