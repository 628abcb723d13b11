using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace VIEWMODELS.VIEWMODEL
{
    /// <summary>
    /// Time-shift slider that also keeps an ordered list of edit marks. A hidden live mark always
    /// stays last.
    /// </summary>
    public class LiveEditingSliderBarViewModel : TimeShiftSliderBarViewModel
    {
        #region Member definitions


        /// <summary>
        /// The maximal value of the slider bar instance in real value.
        /// </summary>
        private double m_MaximalValueInActual = 100;

        /// <summary>
        /// The marks on the slider bar; the last one stands for the live status.
        /// </summary>
        private ObservableCollection<DorteRo.SliderValue> m_Marks = new ObservableCollection<DorteRo.SliderValue>();

        #endregion

        public LiveEditingSliderBarViewModel()
            : base()
        {
            //Add last block that stands for live status which has no duration.
            DorteRo.SliderValue theLastMarkForLive = new DorteRo.SliderValue();
            theLastMarkForLive.sliderViewModel = this;
            theLastMarkForLive.MarkVisibility = Visibility.Hidden;
            // Three days is 129600 px at the default scale, far beyond any capped duration. This
            // keeps the live mark sorted after every real mark.
            theLastMarkForLive.nValue = this.TimeSpanToPixel(TimeSpan.FromDays(3));
            theLastMarkForLive.ParentViewModel = this;
            m_Marks.Add(theLastMarkForLive);
        }

        /// <summary>
        /// 重置 view model 。
        /// </summary>
        public override void Reset()
        {
            CurrentTimePosition = TimeSpan.Zero;
            Duration = TimeSpan.Zero;
            ThumbPosition = new Thickness();
            TimeText = null;

            // Marks are cleared last; RemoveAllMarks keeps the live mark.
            RemoveAllMarks();
        }

        /// <summary>
        /// The duration of live editing, time span between start time of live editing and now.
        /// </summary>
        public override TimeSpan Duration
        {
            get
            {
                return base.Duration;
            }

            set
            {
                //Reset the last mark for duration changed.
                base.Duration = value;

                if (Marks.Count > 0)
                {
                    Marks[Marks.Count - 1].nBlockWidth = 0;
                }
            }
        }

        /// <summary>
        /// The maximal value of the slider bar instance in real value.
        /// </summary>
        /// <remarks>The maximal value is 100(%) by default.</remarks>
        public double MaximalValueInActual
        {
            get
            {
                return m_MaximalValueInActual;
            }
            set
            {
                if (m_MaximalValueInActual == value)
                {
                    return;
                }

                m_MaximalValueInActual = value;

                OnPropertyChanged("MaximalValueInActual");
            }
        }

        public ObservableCollection<DorteRo.SliderValue> Marks
        {
            get
            {
                return m_Marks;
            }
            set
            {
                if (m_Marks == value)
                {
                    return;
                }

                m_Marks = value;

                OnPropertyChanged("Marks");
            }
        }

        /// <summary>
        /// Determines when to show the Background of Timeshift Timeline
        /// </summary>
        public Visibility VideoBackgroundVisibility
        {
            // When Video Status is Live (NO marks), should to show background.
            get
            {
                // More than one mark means at least one user mark besides the live one.
                if (Marks.Count > 1)
                {
                    return Visibility.Hidden;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
            set
            {
                OnPropertyChanged("VideoBackgroundVisibility");
            }
        }


        /// <summary>
        /// Adds a new mark, or removes an existing mark that is close to it.
        /// </summary>
        /// <param name="newMark">The mark to be added.</param>
        /// <returns>false if an existing mark was removed; otherwise true.</returns>
        public bool AddOrRemoveMark(DorteRo.SliderValue newMark)
        {
            // The lock only excludes other callers that also lock m_Marks. It does not make the
            // collection's change events thread-safe for the view.
            lock (m_Marks)
            {
                try
                {
                    int nInsertIndex = -1;

                    for (int i = 0; i < Marks.Count; ++i)
                    {
                        // The last entry is the live mark and is never removed. A new mark within
                        // 5 px of any other mark toggles that mark off instead.
                        if ((i != Marks.Count - 1) && (Math.Abs(newMark.nValue - Marks[i].nValue) <= 5))
                        {
                            // 若時段過短，可視為誤操作，刪除

                            // 備份已存在標記
                            DorteRo.SliderValue removedMark = Marks[i];

                            // 刪除標記
                            Marks.RemoveAt(i);

                            if (this.Marks.Count > 0)
                            {
                                // Marks[i] exists after the removal: the live mark was not
                                // removed, so the entry that followed the removed one now sits at
                                // i.
                                DorteRo.SliderValue currentMark = Marks[i];

                                // 還原已經刪除的區塊的背景狀態
                                if (removedMark.FilmBlockBackgroundVisibility == Visibility.Visible)
                                {
                                    currentMark.FilmBlockBackgroundVisibility = Visibility.Visible;
                                }

                                // 若該起始值更動，則更改前一起點紀錄
                                if (i < m_Marks.Count)
                                {
                                    if (i > 0)
                                    {
                                        Marks[i].PreviousBlock = Marks[i - 1];
                                    }
                                    else
                                    {
                                        Marks[i].PreviousBlock = null;
                                    }
                                }
                            }

                            return false;
                        }
                        else if (newMark.nValue < m_Marks[i].nValue)
                        {
                            DorteRo.SliderValue relatedMark = m_Marks[i];
                            nInsertIndex = i;
                            relatedMark.PreviousBlock = newMark;
                            newMark.FilmBlockBackgroundVisibility = relatedMark.FilmBlockBackgroundVisibility;
                            break;
                        }
                    }

                    if (nInsertIndex == -1)
                    {
                        // No larger mark was found, so the new mark goes at the end.
                        nInsertIndex = m_Marks.Count;
                    }

                    // Links the new mark back to the mark that will precede it, so the chain stays
                    // in list order.
                    if (nInsertIndex > 0)
                    {
                        newMark.PreviousBlock = m_Marks[nInsertIndex - 1];
                    }

                    newMark.ParentViewModel = this;

                    // 加入新標記
                    m_Marks.Insert(nInsertIndex, newMark);
                }
                catch (Exception exp)
                {
                    DorteRo.Logger.Log("error: {0}", exp);
                }
                finally
                {
                    // The mark count may have crossed the live-only threshold, so the background
                    // is re-announced even on failure.
                    OnPropertyChanged("VideoBackgroundVisibility");
                }
            }

            return true;
        }

        public void RemoveAllMarks()
        {
            lock (m_Marks)
            {
                // Removes from the front until only the last entry, the live mark, remains. That
                // mark must exist, or the index below throws.
                while (m_Marks.Count > 1)
                {
                    m_Marks.RemoveAt(0);
                }

                m_Marks[0].PreviousBlock = null;
                m_Marks[0].FilmBlockBackgroundVisibility = Visibility.Visible;
            }

            // Only the live mark is left, so the background is shown again.
            OnPropertyChanged("VideoBackgroundVisibility");
        }
    }
}
