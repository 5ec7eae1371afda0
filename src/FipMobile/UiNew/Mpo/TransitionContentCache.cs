/*
 * Holds one TransitionContentView per side, keyed by orientation, all created in the constructor.
 * TransitionImagesForDirection returns the pair that moves with the main view for a locked axis:
 * Right and Left for X, Top and Bottom for Y. For any other lock it returns an empty array, so
 * only the main view is animated.
 */
using System.Collections.Generic;

namespace FipMobile.UiNew.Mpo
{
    public class TransitionContentCache : Dictionary<TransitionOrientation, TransitionContentView>
    {
        public TransitionContentCache() : base(4)
        {
            AddNewType(TransitionOrientation.Top);
            AddNewType(TransitionOrientation.Bottom);
            AddNewType(TransitionOrientation.Right);
            AddNewType(TransitionOrientation.Left);
        }

        public TransitionContentView[] TransitionImagesForDirection(DirectionLock directionLock)
        {
            switch (directionLock)
            {
                case DirectionLock.X:
                    return new[]
                    {
                        this[TransitionOrientation.Right],
                        this[TransitionOrientation.Left],
                    };
                case DirectionLock.Y:
                    return new[]
                    {
                        this[TransitionOrientation.Top],
                        this[TransitionOrientation.Bottom],
                    };
            }

            return new TransitionContentView[] {};
        }

        #region Helper methods
        private void AddNewType(TransitionOrientation type)
        {
            // Dictionary.Add throws on a duplicate key, so each orientation can be added only
            // once.
            Add(type, new TransitionContentView(type));
        }
        #endregion
    }
}
