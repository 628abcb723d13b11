using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace VIEWMODELS.VIEWMODEL
{
    /// <summary>
    /// 拖曳條 View Model。
    /// </summary>
    public class ObdeMexBarViewModel : BaseViewModel
    {
        #region Static member definitions


        /// <summary>
        /// 代表 1 分鐘佔多少 pixel 。
        /// </summary>
        public static readonly int PIXEL_PER_MINUTE = 30;

        /// <summary>
        /// 停用時的圖片物件。
        /// </summary>
        public static readonly ImageSource THUMB_IMAGE_DISABLE = new BitmapImage(new Uri(
            "pack://application:,,,/TelreNor;component/Images/component_btn_volume_adjust_d.png"));

        /// <summary>
        /// 正常時的圖片物件。
        /// </summary>
        public static readonly ImageSource THUMB_IMAGE_NORMAL = new BitmapImage(new Uri(
            "pack://application:,,,/TelreNor;component/Images/component_btn_volume_adjust_n.png"));

        /// <summary>
        /// 按下時的圖片物件。
        /// </summary>
        public static readonly ImageSource THUMB_IMAGE_PRESS = new BitmapImage(new Uri(
            "pack://application:,,,/TelreNor;component/Images/component_btn_volume_adjust_c.png"));

        /// <summary>
        /// 滑鼠滑過時的圖片物件。
        /// </summary>
        public static readonly ImageSource THUMB_IMAGE_MOUSEOVER = new BitmapImage(new Uri(
            "pack://application:,,,/TelreNor;component/Images/component_btn_volume_adjust_m.png"));

        /// <summary>
        /// Brush object that draws gradient RED color in the Slider Bar.
        /// </summary>
        public static readonly LinearGradientBrush BRUSH_TIMESHIFT = new LinearGradientBrush(Color.FromRgb(0x93, 0x0A, 0x06),
            Color.FromRgb(0xDE, 0x0F, 0x09), new Point(0.0, 0.5), new Point(1, 0.5));

        /// <summary>
        /// Brush object that draws gradient RED color in the Slider Bar while recording.
        /// </summary>
        public static readonly LinearGradientBrush BRUSH_RECORDING = new LinearGradientBrush(Color.FromRgb(0x93, 0x0A, 0x06),
            Color.FromRgb(0xDE, 0x0F, 0x09), new Point(0.0, 0.5), new Point(1, 0.5));

        /// <summary>
        /// Brush object that draws GRAY Color within the Slider Bar, to indicate the blocked or un-reachable 
        /// section in the bar.
        /// </summary>
        public static readonly SolidColorBrush BRUSH_RECORDING_MASK = new SolidColorBrush(Color.FromRgb(0x2d, 0x2d, 0x2d));
        #endregion

        #region Member definitions


        /// <summary>
        ///  When the width of the total slider bar is larger than the width of the scrolling area,
        ///  this member indicates how many pixels are scrolled from begin to now.
        /// </summary>
        private double m_dScrollLeftValue = 0;

        /// <summary>
        /// Total available width of the scrolling area.
        /// </summary>
        private double m_dScrollActualWidth = 0;

        /// <summary>
        /// Determines whether or not to show the scroll bar.
        /// </summary>
        private Visibility m_ScrollbarVisibility;

        /// <summary>
        /// Determines if the thumb is displayed within the display area.
        /// </summary>
        private Visibility m_ValueRangeVisibility = Visibility.Visible;

        /// <summary>
        /// Position of the thumbnail to be displayed when the thumb is moved.
        /// </summary>
        private Thickness m_ThumbnailPosition = new Thickness(0, 0, 0, 0);

        /// <summary>
        /// The caption of the thumbnail.
        /// </summary>
        private String m_strThumbnailTime = "00:00:00";

        /// <summary>
        /// Specify the visibility of the thumbnail.
        /// </summary>
        private Visibility m_ThumbnailVisibility = Visibility.Hidden;

        /// <summary>
        /// Scroll bar mode handed to the view; changed only through the property, which raises a
        /// notification on a real change.
        /// </summary>
        private ScrollBarVisibility m_HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;

        #endregion

        /// <summary>
        /// Thumb image SUBJECT PATH for mapping to image object while view is being loaded.
        /// </summary>
        private String m_strThumbImagePath = "pack://application:,,,/TelreNor;component/Images/component_btn_volume_adjust_n.png";

        /// <summary>
        /// Thumb image OBJECT that points to specified image path and applied to View.
        /// </summary>
        private ImageSource m_ThumbImage = THUMB_IMAGE_NORMAL;

        /// <summary>
        /// 指定拖曳條背景的顏色。
        /// </summary>
        private LinearGradientBrush m_GradientBrush = BRUSH_TIMESHIFT;

        /// <summary>
        /// Never read: ThumbPosition is always derived from dValue and dScrollLeftValue.
        /// </summary>
        private Thickness m_ThumbPosition = new Thickness(0, 0, 0, 0);

        /// <summary>
        /// Current time position for displaying.
        /// </summary>
        private TimeSpan m_CurrentTimePosition = TimeSpan.Zero;

        /// <summary>
        /// Determines whether the thumb is forced to be hidden.
        /// </summary>
        private bool m_bThumbHidden;

        /// <summary>
        /// Duration time for displaying.
        /// </summary>
        private TimeSpan m_Duration = TimeSpan.Zero;

        /// <summary>
        /// The record start time.
        /// If this member has value, it means the block at the LEFT 
        /// of this member will be masked as gray color.
        /// </summary>
        private Nullable<TimeSpan> m_RecordStartTime = null;


        /// <summary>
        /// Real time value in pixel of the slider. Property bounded ot specified variable.
        /// </summary>
        private double m_dValue;

        /// <summary>
        /// Total width of the visible SLIDER. Property bounded ot specified variable.
        /// </summary>
        private double m_dSliderWidth;

        /// <summary>
        /// Real time position of the slider. Property bounded to specified variables.
        /// </summary>
        public virtual TimeSpan CurrentTimePosition
        {
            get
            {
                return m_CurrentTimePosition;
            }

            set
            {
                // The field is stored before dValue is set, because the dValue setter writes
                // CurrentTimePosition back; the equality check here ends that loop once both sides
                // agree.
                if (m_CurrentTimePosition != value)
                {
                    DorteRo.Logger.Log("Set CurrentTimePosition={0}", value);
                    m_CurrentTimePosition = value;

                    // At the default scale, 1:30 becomes 45 px.
                    dValue = TimeSpanToPixel(value);

                    OnPropertyChanged("CurrentTimePosition");
                }
            }
        }

        /// <summary>
        /// 取得或指定縮圖的 URI 。
        /// </summary>
        public String strThumbImagePath
        {
            get
            {
                return m_strThumbImagePath;
            }

            set
            {
                // Logged on every set, even when the path is unchanged.
                DorteRo.Logger.Log("Set Thumb Path = {0}", value);

                if (m_strThumbImagePath != value)
                {
                    m_strThumbImagePath = value;

                    // A null or empty path keeps the current ThumbImage and only updates the
                    // stored string.
                    if (!String.IsNullOrEmpty(value))
                    {
                        ImageSourceConverter converter = new ImageSourceConverter();

                        // ImageSourceConverter accepts pack URIs such as the defaults above; a
                        // path it cannot resolve throws out of this setter.
                        ThumbImage = (ImageSource)converter.ConvertFromString(strThumbImagePath);
                    }
                    OnPropertyChanged("strThumbImagePath");
                }
            }
        }

        /// <summary>
        /// 取得或指定縮圖。
        /// </summary>
        public ImageSource ThumbImage
        {
            get
            {
                return m_ThumbImage;
            }

            set
            {
                if (m_ThumbImage != value)
                {
                    m_ThumbImage = value;
                    OnPropertyChanged("ThumbImage");
                }
            }
        }

        /// <summary>
        /// 取得或指定是否隱藏滑塊。
        /// </summary>
        public bool bThumbHidden
        {
            get
            {
                return m_bThumbHidden;
            }

            set
            {
                if (m_bThumbHidden != value)
                {
                    m_bThumbHidden = value;
                    // Both hiding and showing are pushed here, so the view re-reads
                    // ThumbVisibility on every change of the flag.
                    OnPropertyChanged("ThumbVisibility");
                    OnPropertyChanged("bThumbHidden");
                }
            }
        }

        /// <summary>
        /// 取得或指定拖曳條的背景。
        /// </summary>
        public LinearGradientBrush GradientBrush
        {
            get
            {
                return m_GradientBrush;
            }

            set
            {
                if (m_GradientBrush != value)
                {
                    m_GradientBrush = value;
                    OnPropertyChanged("GradientBrush");
                    // dColorMaskWidth is notified along with the brush so the mask is redrawn over
                    // the new fill.
                    OnPropertyChanged("dColorMaskWidth");
                }
            }
        }

        /// <summary>
        /// 取得或指定錄製時間是否已達最大長度。
        /// </summary>
        public bool bDurationFull { get; set; }

        /// <summary>
        /// 錄製的時間長度。
        /// </summary>
        public virtual TimeSpan Duration
        {
            get
            {
                return m_Duration;
            }

            set
            {
                if (m_Duration != value)
                {
                    m_Duration = value;
                    // Any new duration clears the full flag; subclasses that cap the duration set
                    // it again after calling this.
                    bDurationFull = false;

                    // Rescales the bar width and the thumb for the new length.
                    Refresh();

                    OnPropertyChanged("Duration");
                }
            }
        }

        /// <summary>
        /// Recomputes both pixel values from their times. Call it after anything that changes the
        /// time-to-pixel scale.
        /// </summary>
        public void Refresh()
        {
            // The width is set before the value because the dValue setter clamps against
            // dSliderWidth.
            dSliderWidth = TimeSpanToPixel(m_Duration);
            dValue = TimeSpanToPixel(CurrentTimePosition);
        }

        /// <summary>
        /// 開始錄影時間。
        /// </summary>
        public Nullable<TimeSpan> RecordStartTime
        {
            get
            {
                return m_RecordStartTime;
            }

            set
            {
                // Nullable equality: two nulls are equal, so clearing an already null start time
                // does nothing.
                if (m_RecordStartTime == value)
                {
                    return;
                }

                m_RecordStartTime = value;

                OnPropertyChanged("RecordStartTime");

                // Raising the notification makes the view read dColorMaskWidth, which is the start
                // time converted to pixels, or 0 once the start time is cleared.
                OnPropertyChanged("dColorMaskWidth");
            }
        }

        /// <summary>
        /// Convert slider value as pixels for time span value.
        /// </summary>
        /// <param name="time">TimeSpan value to be converted.</param>
        /// <returns></returns>
        public virtual double TimeSpanToPixel(TimeSpan time)
        {
            // Fractional minutes are kept: 90 s gives 1.5 * 30 = 45 px.
            return time.TotalMinutes * PIXEL_PER_MINUTE;
        }

        /// <summary>
        /// Convert slider value as TimeSpan instance by pixels.
        /// </summary>
        /// <param name="dPixel"></param>
        /// <returns></returns>
        public virtual TimeSpan PixelToTimeSpan(double dPixel)
        {
            // Whole seconds only, truncated: 45 px gives 90 s, and 30.9 px gives 61.8, which
            // becomes 61 s. Each pixel is 2 s at this scale.
            return TimeSpan.FromSeconds((int)(dPixel * 60 / PIXEL_PER_MINUTE));
        }

        /// <summary>
        /// 目前滑塊位置（像素）。
        /// </summary>
        public double dValue
        {
            get
            {
                return m_dValue;
            }

            set
            {
                if (m_dValue != value)
                {
                    m_dValue = value;

                    // The thumb is held one pixel short of the end only while the duration is
                    // full. Otherwise dSliderWidth already carries an extra pixel so the end can
                    // be reached.
                    if ((m_dValue >= dSliderWidth) && bDurationFull)
                    {
                        m_dValue = dSliderWidth - 1;
                    }

                    // Negative positions are clamped to the start of the bar.
                    if (m_dValue < 0)
                    {
                        m_dValue = 0;
                    }

                    // The time is derived from the unclamped value.
                    CurrentTimePosition = PixelToTimeSpan(value);
                    OnPropertyChanged("dValue");

                    // Visibility is refreshed before ThumbPosition and ThumbnailPosition are
                    // announced, so the view reads all three in agreement.
                    RefreshThumbStatus();
                    OnPropertyChanged("ThumbPosition");
                    OnPropertyChanged("ThumbnailPosition");
                }
                else
                {
                    // Raised even without a change so that a binding which pushed an out-of-range
                    // value reads back the stored one.
                    OnPropertyChanged("dValue");
                }
            }
        }

        /// <summary>
        /// Thumb position specifically.
        /// </summary>
        public virtual Thickness ThumbPosition
        {
            get
            {
                // Measured from the visible window's left edge. A thumb at 900 px, scrolled by 600
                // px, sits 300 px into the view.
                return new Thickness(dValue - dScrollLeftValue, 0, 0, 0);
            }

            set
            {
                // The setter stores nothing; assigning any value only makes the view re-read the
                // computed position.
                OnPropertyChanged("ThumbPosition");
            }
        }

        /// <summary>
        /// Determines the position of the thumbnail.
        /// </summary>
        public Thickness ThumbnailPosition
        {
            get
            {
                return m_ThumbnailPosition;
            }
            set
            {
                if (m_ThumbnailPosition != value)
                {
                    m_ThumbnailPosition = value;
                    OnPropertyChanged("ThumbnailPosition");
                }
            }
        }
        /// <summary>
        /// Determines the caption of the thumbnail.
        /// </summary>
        public String strThumbnailTime
        {
            get
            {
                return m_strThumbnailTime;
            }
            set
            {
                if (m_strThumbnailTime != value)
                {
                    m_strThumbnailTime = value;
                    OnPropertyChanged("strThumbnailTime");
                }
            }
        }

        /// <summary>
        /// Determines the visibility of the thumbnail.
        /// </summary>
        public Visibility ThumbnailVisibility
        {
            get
            {
                return m_ThumbnailVisibility;
            }
            set
            {
                if (m_ThumbnailVisibility != value)
                {
                    m_ThumbnailVisibility = value;
                    OnPropertyChanged("ThumbnailVisibility");
                }
            }
        }

        /// <summary>
        /// 滑桿寬度（像素）。
        /// </summary>
        public double dSliderWidth
        {
            get
            {
                //NOTE: -增加 1 pixel 是為了 thumb 可以滑到 max pixel 的地方（不然只能滑到 max-1 的地方）
                if ((m_dSliderWidth >= 1) && !bDurationFull) //錄製時間已達最大長度時不加
                {
                    // At 60 minutes the stored width is 1800, so 1801 is returned.
                    return m_dSliderWidth + 1;
                }
                return m_dSliderWidth;
            }

            set
            {
                if (m_dSliderWidth != value)
                {
                    m_dSliderWidth = value;
                    OnPropertyChanged("dSliderWidth");
                    OnPropertyChanged("dScrollMaximumLeft");
                    // The scroll range and the mask depend on the width, so both are announced
                    // with it.
                    OnPropertyChanged("dColorMaskWidth");
                }
            }
        }

        /// <summary>
        /// 拖曳條背景不被選取區塊的寬度（像素）。
        /// </summary>
        public double dColorMaskWidth
        {
            get
            {
                // No start time means no mask, so the width is 0.
                if (m_RecordStartTime.HasValue)
                {
                    return TimeSpanToPixel(m_RecordStartTime.Value);
                }
                return 0;
            }
            // As with ThumbPosition, the set only forces a re-read.
            set
            {
                OnPropertyChanged("dColorMaskWidth");
            }
        }

        /// <summary>
        /// Scrolled left value from left.
        /// </summary>
        public double dScrollLeftValue
        {
            get
            {
                return m_dScrollLeftValue;
            }
            set
            {
                if (m_dScrollLeftValue != value)
                {
                    m_dScrollLeftValue = value;
                    OnPropertyChanged("dScrollLeftValue");
                    // Scrolling can move the thumb out of, or back into, the visible window.
                    RefreshThumbStatus();
                    OnPropertyChanged("ThumbPosition");
                    OnPropertyChanged("ThumbnailPosition");
                }
            }
        }

        /// <summary>
        /// 取得或指定捲動區域的寬度（像素）。
        /// </summary>
        public double dScrollActualWidth
        {
            get
            {
                return m_dScrollActualWidth;
            }

            set
            {
                if (m_dScrollActualWidth != value)
                {
                    m_dScrollActualWidth = value;
                    OnPropertyChanged("dScrollActualWidth");

                    // Refresh runs because subclasses may scale by the window width (one-page
                    // mode).
                    Refresh();

                    OnPropertyChanged("ThumbPosition");
                    OnPropertyChanged("ThumbnailPosition");
                    RefreshThumbStatus();
                    OnPropertyChanged("dScrollMaximumLeft");
                }
            }
        }

        /// <summary>
        /// Scrolled maximum distance in pixel from left.
        /// </summary>
        public double dScrollMaximumLeft
        {
            get
            {
                // A 1801 px bar in a 600 px window can scroll 1201 px.
                double dReturn = dSliderWidth - dScrollActualWidth;
                if (dReturn < 0)
                {
                    // The getter also sets ScrollbarVisibility, so the scroll bar is updated only
                    // when this property is read.
                    ScrollbarVisibility = Visibility.Hidden;
                    return 0;
                }
                else
                {
                    ScrollbarVisibility = Visibility.Visible;
                    return dReturn;
                }
            }
            set
            {
                OnPropertyChanged("dScrollMaximumLeft");
            }
        }

        /// <summary>
        /// 取得或指定是否顯示捲軸。
        /// </summary>
        public Visibility ScrollbarVisibility
        {
            get
            {
                return m_ScrollbarVisibility;
            }

            set
            {
                if (m_ScrollbarVisibility != value)
                {
                    m_ScrollbarVisibility = value;
                    OnPropertyChanged("ScrollbarVisibility");
                }
            }
        }

        /// <summary>
        /// 取得或指定滑塊（ thumb ）是否顯示。
        /// </summary>
        public Visibility ThumbVisibility
        {
            get
            {
                // A forced hide overrides the range check.
                if (bThumbHidden)
                {
                    return Visibility.Hidden;
                }
                else
                {
                    return ValueRangeVisibility;
                }
            }

            set
            {
                OnPropertyChanged("ThumbVisibility");
            }
        }

        /// <summary>
        /// 取得或指定值顯示在拖曳條中是否可見。
        /// </summary>
        public Visibility ValueRangeVisibility
        {
            get
            {
                return m_ValueRangeVisibility;
            }

            set
            {
                if (m_ValueRangeVisibility != value)
                {
                    m_ValueRangeVisibility = value;
                    OnPropertyChanged("ValueRangeVisibility");
                    OnPropertyChanged("ThumbVisibility");
                }
            }
        }

        /// <summary>
        /// Flag that indicates whether the horizantal scroll bar visibility of slider bar should be VISIBLE or INVISIBLE.
        /// </summary>
        public ScrollBarVisibility HorizontalScrollBarVisibility
        {
            get
            {
                return m_HorizontalScrollBarVisibility;
            }
            set
            {
                if (m_HorizontalScrollBarVisibility == value)
                {
                    return;
                }

                m_HorizontalScrollBarVisibility = value;
                OnPropertyChanged("HorizontalScrollBarVisibility");
            }
        }

        /// <summary>
        /// 依滑塊位置是否落在捲動區域內，更新滑塊的可見狀態。
        /// </summary>
        private void RefreshThumbStatus()
        {
            // The visible range is [left, left + width). With left at 100 and width at 600,
            // positions 100 to 699 show the thumb and 700 hides it.
            if ((dValue < dScrollLeftValue) || (dValue >= dScrollLeftValue + dScrollActualWidth))
            {
                ValueRangeVisibility = Visibility.Hidden;
            }
            else
            {
                ValueRangeVisibility = Visibility.Visible;
            }
        }
    }
}
