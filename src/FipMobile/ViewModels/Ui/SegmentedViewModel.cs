/*
 * Keeps a fixed list of segments with at most one selected. It enables, disables and reselects
 * segments by index or by instance. Each change increments UpdateCount on the affected segments
 * and on the view model, and every counter update is posted to the main thread. Disabling the
 * selected segment moves the selection to another enabled one.
 */
using System;
using System.Collections.Generic;
using Ralsanex.Mvvm;
using Xamarin.Forms;

namespace FipMobile.ViewModels.Ui
{
    class SegmentedViewModel : BaseViewModel
    {
        public static readonly string PropertyUpdateCount = "UpdateCount";

        private readonly List<Segment> _segments;

        private int _updateCount;

        public SegmentedViewModel(Segment[] segments)
        {
            // -1 means nothing is selected until ChangeSelectedSegment is called.
            SelectedSegmentIndex = -1;
            // The array is copied into a new list, so later edits to the caller's array don't
            // change the segments.
            _segments = new List<Segment>(segments);
        }

        public int UpdateCount
        {
            get { return _updateCount; }
            // The new value is applied and announced on the main thread through
            // Device.BeginInvokeOnMainThread, not inside the setter call itself.
            set { Device.BeginInvokeOnMainThread(() => ChangeProperty(PropertyUpdateCount, value, ref _updateCount)); }
        }

        public int SelectedSegmentIndex { get; private set; }

        public void ChangeSelectedSegment(Segment segment)
        {
            // An unknown segment gives -1, which the range check in the index overload rejects.
            var index = _segments.IndexOf(segment);
            ChangeSelectedSegment(index);
        }

        /// <summary>
        /// Selecting the current index, or one out of range, does nothing. Selection does not check
        /// Enabled.
        /// </summary>
        public void ChangeSelectedSegment(int index)
        {
            if (SelectedSegmentIndex == index)
            {
                return;
            }
            
            if (!SegmentIndexInRange(index))
            {
                return;
            }

            // With no previous selection (-1), there is no segment to clear or bump.
            Segment previousSegment = SegmentIndexInRange(SelectedSegmentIndex) ? _segments[SelectedSegmentIndex] : null;
            Segment actualSegment = _segments[index];

            SelectedSegmentIndex = index;

            if (previousSegment != null)
            {
                previousSegment.Selected = false;
            }
            actualSegment.Selected = true;

            UpdateCount++;

            if (previousSegment != null)
            {
                previousSegment.UpdateCount++;
            }
            actualSegment.UpdateCount++;
        }

        public void EnableSegment(Segment segment, bool enable)
        {
            var index = _segments.IndexOf(segment);
            EnableSegment(index, enable);
        }

        public void EnableSegment(int index, bool enable)
        {
            if (!SegmentIndexInRange(index))
            {
                return;
            }

            var segment = _segments[index];
            if (segment.Enabled == enable)
            {
                return;
            }

            if (enable)
            {
                segment.Enabled = true;

                segment.UpdateCount++;
            }
            else
            {
                if (segment.Selected)
                {
                    // Picks the highest-indexed other enabled segment. With three segments,
                    // disabling selected segment 0 while 1 and 2 are enabled selects 2.
                    var replacementIndex = -1;
                    for (int i = 0; i < _segments.Count; i++)
                    {
                        if (i != index)
                        {
                            if (_segments[i].Enabled)
                            {
                                replacementIndex = i;
                            }
                        }
                    }

                    // Throws when every other segment is disabled, and the segment stays enabled
                    // and selected.
                    if (replacementIndex < 0)
                    {
                        throw new Exception("No segement enabled");
                    }

                    // Disabled before reselecting. ChangeSelectedSegment then bumps this segment's
                    // counter, so no separate bump is needed here.
                    segment.Enabled = false;

                    ChangeSelectedSegment(replacementIndex);
                }
                else
                {
                    segment.Enabled = false;
                    segment.UpdateCount++;
                }
            }
        }

        private bool SegmentIndexInRange(int index)
        {
            return index >= 0 && index < _segments.Count;
        }

        public Segment[] GetSegments()
        {
            // Returns a copy, so callers can't reorder or replace the internal list.
            return _segments.ToArray();
        }

        public class Segment : NotifierObject
        {
            public static readonly string PropertyUpdateCount = "UpdateCount";

            private int _updateCount;

            public Segment(string text)
            {
                Text = text;
            }

            public int UpdateCount
            {
                get { return _updateCount; }
                set { Device.BeginInvokeOnMainThread(() => ChangeProperty(PropertyUpdateCount, value, ref _updateCount)); }
            }

            /// <summary>
            /// Settable only within this assembly or from derived types.
            /// </summary>
            public bool Enabled { get; protected internal set; }
            
            public bool Selected { get; protected internal set; }

            public string Text { get; private set; }

            public void ChangeText(string text)
            {
                Text = text;
                UpdateCount++;
            }
        }
    }
}
