/*
 * Snapshots a set of fingers as their count, the sums of their current X and Y coordinates, and
 * the length of the closed loop through them in array order. Values are copied at construction
 * time.
 */
namespace FipMobile.Droid.Ui.Touch
{
    class FingersInfo
    {
        public int Count { get; private set; }
        public float AverageX { get; private set; }
        public float AverageY { get; private set; }
        public float TotalDistance { get; private set; }

        // =========================================================
        internal FingersInfo(Finger[] fingers)
        {
            Count = fingers.Length;
            AverageX = 0;
            AverageY = 0;
            TotalDistance = 0;

            for (var index = 0; index < Count; index++)
            {
                var finger0 = fingers[index];

                AverageX += finger0.X;
                AverageY += finger0.Y;

                // Wrapping to index 0 closes the loop, so two fingers 10 apart give 20 and one
                // finger gives 0.
                var nextIndex = (index + 1)%Count;

                var finger1 = fingers[nextIndex];

                var dist = finger0.GetDistance(finger1);

                TotalDistance += dist;
            }
        }
    }
}
