/*
 * Adds time-shift limits to the pixel-based drag bar: Duration is capped at MaximumTime,
 * CurrentTimePosition is capped at Duration, and bOnePage swaps the fixed pixel rate for one that
 * fits MaximumTime into the visible scroll width. The conversion overrides are virtual, so the
 * base Refresh, dValue and dColorMaskWidth use the one-page scale too. Setters assign null to
 * TimeText only to raise its notification.
 */
using System;
using System.Windows;

namespace VIEWMODELS.VIEWMODEL
{
    /// <summary>
    /// 時間戳記表單的 view model 。
    /// </summary>
    public class TimeShiftSliderBarViewModel : ObdeMexBarViewModel
    {
        #region Member definitions


        /// <summary>
        /// 最大時間，預設為 1 小時。
        /// </summary>
        private TimeSpan m_MaximumTime = new TimeSpan(01, 00, 00);

        /// <summary>
        /// 是否為一頁的長度（不滾動）。
        /// </summary>
        private bool m_bOnePage;

        #endregion

        /// <summary>
        /// 重置 View Model 的各項屬性。
        /// </summary>
        public virtual void Reset()
        {
            // Position is zeroed before Duration so that the Refresh run by a Duration change
            // recomputes the thumb pixel from a zero position.
            CurrentTimePosition = TimeSpan.Zero;
            Duration = TimeSpan.Zero;
            ThumbPosition = new Thickness();
            TimeText = null;
        }

        /// <summary>
        /// Current time position, limited to the recorded duration. Property bounded to specified variables.
        /// </summary>
        public override TimeSpan CurrentTimePosition
        {
            get
            {
                return base.CurrentTimePosition;
            }

            set
            {
                DorteRo.Logger.Log("Set CurrentTimePosition={0}", value);

                // 比錄製時間長時指定為錄製時間
                if (value > Duration)
                {
                    // With Duration 10 min and value 12 min, 10 min is stored and becomes dValue
                    // 300 px outside one-page mode; dValue converts back to 600 s and re-enters
                    // here with an equal value, which ends the chain.
                    base.CurrentTimePosition = Duration;
                }
                else
                {
                    base.CurrentTimePosition = value;
                }

                TimeText = null;
            }
        }

        /// <summary>
        /// 錄製的時間長度。
        /// </summary>
        public override TimeSpan Duration
        {
            get
            {
                return base.Duration;
            }
            set
            {
                DorteRo.Logger.Log("Set Duration={0}", value);

                // 比最大時間長時指定為最大時間
                if (value >= MaximumTime)
                {
                    base.Duration = MaximumTime;
                    // This is assigned after the base call because the base setter clears
                    // bDurationFull whenever the duration changes. With MaximumTime 1 h, assigning
                    // 1 h 5 min stores 1 h and marks the bar full, so dSliderWidth stops adding
                    // its extra pixel.
                    bDurationFull = true;
                }
                else
                {
                    base.Duration = value;
                    bDurationFull = false;
                }

                TimeText = null;
            }
        }

        /// <summary>
        /// The maximum value of time shifting. 1 hour by default.
        /// </summary>
        public TimeSpan MaximumTime
        {
            get
            {
                return m_MaximumTime;
            }
            set
            {
                DorteRo.Logger.Log("Set MaximumTime={0}", value);

                if (m_MaximumTime != value)
                {
                    m_MaximumTime = value;
                    OnPropertyChanged("MaximumTime");
                    TimeText = null;

                    // This re-derives width and thumb pixel under the new scale; a Duration
                    // already stored is not re-capped.
                    Refresh();
                }
            }
        }

        /// <summary>
        /// 時間戳記滑塊位置。
        /// </summary>
        public override Thickness ThumbPosition
        {
            get
            {
                return new Thickness(dValue - dScrollLeftValue, 0, 0, 0);
            }
            set
            {
                OnPropertyChanged("ThumbPosition");
            }
        }

        /// <summary>
        /// 目前時間 / 已錄製時間 的字串。
        /// </summary>
        public string TimeText
        {
            get
            {
                return String.Format("{0:g} / {1:g}", CurrentTimePosition, Duration);
            }
            set
            {
                OnPropertyChanged("TimeText");
            }
        }

        /// <summary>
        /// 取得或指定拖曳條的時間軸是否為一頁顯示。
        /// </summary>
        public bool bOnePage
        {
            get
            {
                return m_bOnePage;
            }
            set
            {
                if (m_bOnePage != value)
                {
                    m_bOnePage = value;
                    OnPropertyChanged("bOnePage");
                }
            }
        }

        public override double TimeSpanToPixel(TimeSpan time)
        {
            if (!bOnePage)
            {
                return base.TimeSpanToPixel(time);
            }

            // 若為一頁顯示， 1 單位像素代表最大時間÷拖曳條寬度
            double dPixelPerSecond = this.dScrollActualWidth / MaximumTime.TotalSeconds;

            // With dScrollActualWidth 720 and MaximumTime 1 h the scale is 0.2 px per second, so
            // 30 min maps to 360 px.
            return time.TotalSeconds * dPixelPerSecond;
        }

        public override TimeSpan PixelToTimeSpan(double dPixel)
        {
            if (!bOnePage)
            {
                // At 30 px per minute this is 2 seconds per pixel, truncated: 150.7 px gives 301
                // s.
                return base.PixelToTimeSpan(dPixel);
            }

            // 若為一頁顯示， 1 單位像素代表最大時間÷拖曳條寬度
            double dPixelPerSecond = this.dScrollActualWidth / MaximumTime.TotalSeconds;

            // 為避免 slider 在最後一格無法取得 TimeSpan ，將取得的值無條件進位
            return TimeSpan.FromSeconds((int)Math.Ceiling(dPixel / dPixelPerSecond));
        }
    }
}
