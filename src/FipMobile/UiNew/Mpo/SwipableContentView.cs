/*
 * Stacks a main content view above four transition views (top, bottom, left and right) that hold
 * neighbouring fibers. It moves them together so the fiber grid can be browsed by swiping. A
 * direction-locked pan drags the main view; on release the view either springs back or finishes
 * the slide and asks the view model for the neighbouring index. Any change of Cols, Rows, Fibers
 * or SelectedIndex schedules RefreshContentForSelectedIndex on the main thread. Under a one-slot
 * semaphore, that method animates programmatic jumps, rebinds the main view through the abstract
 * UpdateContent and reloads the neighbours. CanStartSwipeAnimation and IsSwiping are shared by the
 * gesture path and the refresh path.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Ralsanex.Fip.ViewModels.ViewModels.Mpo;
using Ralsanex.Mvvm;
using Xamarin.Forms;

namespace FipMobile.UiNew.Mpo
{
    public abstract class SwipableContentView : AbsoluteLayout
    {
        /// <summary>
        /// Durations are in milliseconds. AnimationTime is the time a full slide would take and is
        /// scaled by the distance that remains. FastLinearAnimationTime is used when returning the
        /// views to centre.
        /// </summary>
        private const uint AnimationTime = 700;
        private const uint FastLinearAnimationTime = 500;
        /// <summary>
        /// A swipe completes once the main view has been dragged at least 8% of its width or
        /// height. For example, a 360-wide view needs 28.8, so a 29-unit drag completes.
        /// </summary>
        private const double TransitionTriggerRatio = 0.08;

        /// <summary>
        /// Lets only one refresh run at a time; later refreshes wait here.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
        private readonly DirectionLockedPanGestureRecognizer _panGestureRecognizer;
        
        protected readonly SelectableMpoConnectorViewModel ViewModel;
        protected readonly ContentView MainContentView;
        protected readonly TransitionContentCache TransitionContentCache;

        /// <summary>
        /// Holds the last clamped pan offset. It is read when the pan ends, to test the threshold
        /// and to compute the remaining animation time.
        /// </summary>
        private Point _mainImageTranslationPoint = Point.Zero;
        /// <summary>
        /// Holds the index last bound to the main view. StaticImageChangeAnimation compares it with
        /// the new SelectedIndex to choose the slide directions.
        /// </summary>
        private int _lastIndex;

        protected abstract void UpdateContent(ContentView contentView, TransitionOrientation orientation, int sourceIndex, bool animated);

        protected bool CanStartSwipeAnimation { get; private set; }

        protected bool IsSwiping { get; private set; }

        private DirectionLock CurrentDirectionLock => _panGestureRecognizer.DirectionLock;

        protected SwipableContentView(SelectableMpoConnectorViewModel viewModel)
        {
            IsClippedToBounds = true; //For better GestureRecognizer handling
            ViewModel = viewModel;

            MainContentView = new ContentView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            TransitionContentCache = new TransitionContentCache();

            #region Pan Gesture and Animation controller

            _panGestureRecognizer = new DirectionLockedPanGestureRecognizer();
            _panGestureRecognizer.OnMoving += OnPanMoving;
            _panGestureRecognizer.OnCompleted += OnPanCompleted;
            GestureRecognizers.Add(_panGestureRecognizer);
            #endregion

            var boundingBox = new Rectangle(0, 0, 1, 1);

            foreach (var transitionContentView in TransitionContentCache)
            {
                // The transition views are added before the main view, so the main view draws on
                // top of them.
                Children.Add(transitionContentView.Value, boundingBox, AbsoluteLayoutFlags.All);
            }

            Children.Add(MainContentView, boundingBox, AbsoluteLayoutFlags.All);

            CanStartSwipeAnimation = true;
            IsSwiping = false;

            // The first refresh runs before the view model is subscribed, so property changes are
            // only handled after the initial content is loaded.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
            {
                await RefreshContentForSelectedIndex();
                ViewModel.PropertyChanged += ViewModelOnPropertyChanged;
            });
        }

        #region Animation gesture logic methods

        private void OnPanMoving(object sender, DirectionLockEventArgs args)
        {
            // Moves are ignored while an animation runs or when no neighbour exists in the drag
            // direction, so dragging at a grid edge leaves the image in place.
            if (!CanStartSwipeAnimation || !CanSwipeToDirection(args.DirectionLock, args.IsVelocityPositive))
            {
                return;
            }
            IsSwiping = true;
            _mainImageTranslationPoint = GetAnimationPosition(args.Point);
            MoveMainImageAndTransitionImages(_mainImageTranslationPoint, args.DirectionLock);
        }

        private async void OnPanCompleted(object sender, DirectionLockEventArgs args)
        {
            if (!CanStartSwipeAnimation)
            {
                return;
            }

            // Blocks further pan moves and programmatic jump animations until this pan has been
            // resolved.
            CanStartSwipeAnimation = false;

            var swipeTresholdReached = IsSwipeTresholdReached(args.DirectionLock);

            if (args.IsVelocityPositive != args.IsDirectionPositive || //Dont move to another if pan gesture from the central position and then changed position Eg. move Right -> Left ( last int a)
                !swipeTresholdReached || //Not reached swipe threshold
                !CanSwipeToDirection(args.DirectionLock, args.IsVelocityPositive)) // If cannot move to selected direction (swipe at the edge) then revert image position
            {
                await MoveMainImageAndTransitionImages(Point.Zero, args.DirectionLock, FastLinearAnimationTime);
                CanStartSwipeAnimation = true;
            }
            else
            {
                // The slide continues in the sign of the velocity, to one full view size plus 5
                // along the locked axis.
                var imgMovingDirection = args.IsVelocityPositive ? 1 : -1;
                var remainingTranslationImagePoint = new Point
                {
                    X = args.DirectionLock == DirectionLock.X
                        ? (MainContentView.Width + 5) * imgMovingDirection
                        : 0,
                    Y = args.DirectionLock == DirectionLock.Y
                        ? (MainContentView.Height + 5) * imgMovingDirection
                        : 0,
                };

                await FinishSwipeAnimation(remainingTranslationImagePoint);
                // The index changes only after the slide ends. CanStartSwipeAnimation is still
                // false here, so a refresh triggered by this change skips
                // StaticImageChangeAnimation, and its finally block re-enables swiping.
                ViewModel.ChangeSelectedIndex(GetNextSelectedIndex(args.DirectionLock, args.IsVelocityPositive));
            }
            
            IsSwiping = false;
        }

        /// <summary>
        /// A direction is allowed only when the neighbour index is non-negative and differs from
        /// the current selection.
        /// </summary>
        private bool CanSwipeToDirection(DirectionLock directionLock, bool isDirectionPositive)
        {
            var nextSelectedIndex = GetNextSelectedIndex(directionLock, isDirectionPositive);

            return nextSelectedIndex >= 0 && nextSelectedIndex != ViewModel.SelectedIndex;
        }
        
        /// <summary>
        /// Animates the main view and the two transition views of the locked axis together; the
        /// returned task completes when all of them finish. The default of 1 ms makes the views
        /// follow a drag almost instantly.
        /// </summary>
        private Task MoveMainImageAndTransitionImages(Point mainImageTranslationPoint, DirectionLock directionLock, uint animationTime = 1)
        {
            var transitionImages = TransitionContentCache.TransitionImagesForDirection(directionLock);

            var animationTasks = new Task[transitionImages.Length + 1];
            animationTasks[0] = TranslateMainView(mainImageTranslationPoint, animationTime);

            for (var i = 0; i < transitionImages.Length; i++)
            {
                animationTasks[i + 1] = transitionImages[i].FollowCentralImageTranslation(mainImageTranslationPoint, animationTime);
            }

            return Task.WhenAll(animationTasks);
        }

        /// <summary>
        /// Clamps the offset to one view size on each axis. For example, with a width of 360, an X
        /// of 500 becomes 360 and -500 becomes -360.
        /// </summary>
        private Point GetAnimationPosition(Point movingPoint)
        {
            if (movingPoint.X > MainContentView.Width)
            {
                movingPoint.X = MainContentView.Width;
            }
            else if (movingPoint.X < -MainContentView.Width)
            {
                movingPoint.X = -MainContentView.Width;
            }

            if (movingPoint.Y > MainContentView.Height)
            {
                movingPoint.Y = MainContentView.Height;
            }
            else if (movingPoint.Y < -MainContentView.Height)
            {
                movingPoint.Y = -MainContentView.Height;
            }

            return movingPoint;
        }

        private Task FinishSwipeAnimation(Point remainingPoint)
        {
            var animationTime = GetAnimationRemainingTime(_mainImageTranslationPoint, MainContentView);
            return MoveMainImageAndTransitionImages(remainingPoint, CurrentDirectionLock, animationTime);
        }

        /// <summary>
        /// Animates the change of the selected index to a different column or row
        /// when it was changed programmatically and not by user gestures
        /// </summary>
        private async Task StaticImageChangeAnimation()
        {
            // If a swipe or another animation holds the flag, no jump animation runs. Otherwise
            // the flag is taken here and released by the finally block of
            // RefreshContentForSelectedIndex, including on the early return below.
            if (!CanStartSwipeAnimation)
            {
                return;
            }

            CanStartSwipeAnimation = false;

            #region Index parsing

            if (ViewModel.Cols <= 0) return;
            // For example, with Cols 4, _lastIndex 1 is col 1, row 0, and SelectedIndex 10 is col
            // 2, row 2. That gives a Left horizontal transition and a Top vertical one.
            var currentCol = (_lastIndex) % ViewModel.Cols;
            var currentRow = (_lastIndex) / ViewModel.Cols;

            var nextCol = (ViewModel.SelectedIndex) % ViewModel.Cols;
            var nextRow = (ViewModel.SelectedIndex) / ViewModel.Cols;

            var horizontalTransitionImage = TransitionOrientation.None;
            var verticalTransitionImage = TransitionOrientation.None;

            // A move to a higher column uses the Left transition view. This matches
            // UpdateTransitionImages, which fills the Left view with the right-hand neighbour.
            if (currentCol > nextCol)
            {
                horizontalTransitionImage = TransitionOrientation.Right;
            }
            else if (currentCol < nextCol)
            {
                horizontalTransitionImage = TransitionOrientation.Left;
            }

            if (currentRow > nextRow)
            {
                verticalTransitionImage = TransitionOrientation.Bottom;
            }
            else if (currentRow < nextRow)
            {
                verticalTransitionImage = TransitionOrientation.Top;
            }
            #endregion

            var nextIndexToGo = ViewModel.SelectedIndex;

            // main image changed but transition image hasn't rendered yet, we need to render and start animation first
            if (currentRow != nextRow)
            {
                if (verticalTransitionImage == TransitionOrientation.Top)
                {
                    nextIndexToGo = ViewModel.GetNextTopIndex(_lastIndex);
                }
                else if (verticalTransitionImage == TransitionOrientation.Bottom)
                {
                    nextIndexToGo = ViewModel.GetNextBottomIndex(_lastIndex);
                }

                await SetTransitionImageSource(verticalTransitionImage, nextIndexToGo);

                // For Top the views slide toward negative Y, and for Bottom toward positive Y, by
                // one height plus 5 over 250 ms.
                var moveCenterDirection = verticalTransitionImage == TransitionOrientation.Top ? -1 : 1;

                var animationPosition = new Point(0, (MainContentView.Height + 5) * moveCenterDirection);
                    
                await MoveMainImageAndTransitionImages(animationPosition, DirectionLock.Y, 250);
            }

            if (currentCol != nextCol)
            {
                var moveCenterDirection = horizontalTransitionImage == TransitionOrientation.Left ? -1 : 1;
                var animationPosition = new Point((MainContentView.Width + 5) * moveCenterDirection, 0);

                // After a vertical step the main view is rebound to the intermediate cell and
                // recentred, so the horizontal slide starts from there. If only the column
                // changed, the main view still shows _lastIndex.
                if (nextIndexToGo != ViewModel.SelectedIndex)
                {
                    await UpdateMainContent(nextIndexToGo, false);
                }

                await SetTransitionImageSource(horizontalTransitionImage, ViewModel.SelectedIndex);
                await MoveMainImageAndTransitionImages(animationPosition, DirectionLock.X, 250);
            }
        }

        private Task TranslateMainView(Point point, uint animationTime = 1)
        {
            return MainContentView.TranslateTo(point.X, point.Y, animationTime);
        }

        /// <summary>
        /// Scales AnimationTime by the share of the view size left to travel, checking X first and
        /// then Y. For example, a width of 360 with 90 already dragged gives 270 * 700 / 360 = 525
        /// ms.
        /// </summary>
        private static uint GetAnimationRemainingTime(Point currentAnimationPosition, View view)
        {
            double maxTranslateValue = 0;
            double absValue = 0;

            if ((currentAnimationPosition.X > 0) || (currentAnimationPosition.X < 0))
            {
                maxTranslateValue = view.Width;
                var absX = Math.Abs(currentAnimationPosition.X);
                absValue = maxTranslateValue - absX;
            }
            else if ((currentAnimationPosition.Y > 0) || (currentAnimationPosition.Y < 0))
            {
                maxTranslateValue = view.Height;
                var absYx = Math.Abs(currentAnimationPosition.Y);
                absValue = maxTranslateValue - absYx;
            }

            return (uint)(absValue * AnimationTime / maxTranslateValue);
        }

        #endregion

        #region Refresh content methods

        private Task UpdateTransitionImages(int selectedIndex)
        {
            // Without columns the neighbours cannot be computed, so an already completed task is
            // returned.
            if (ViewModel.Cols <= 0)
            {
                return Task.FromResult(0);
            }
            var topIndex = ViewModel.GetNextTopIndex(selectedIndex);
            var bottomIndex = ViewModel.GetNextBottomIndex(selectedIndex);
            var rightIndex = ViewModel.GetNextRightIndex(selectedIndex);
            var leftIndex = ViewModel.GetNextLeftIndex(selectedIndex);

            // The Right view is filled with the left neighbour and the Left view with the right
            // one.
            var setImageTasks = new[]
            {
                SetTransitionImageSource(TransitionOrientation.Top, topIndex),
                SetTransitionImageSource(TransitionOrientation.Bottom, bottomIndex),
                SetTransitionImageSource(TransitionOrientation.Right, leftIndex),
                SetTransitionImageSource(TransitionOrientation.Left, rightIndex),
            };

            return Task.WhenAll(setImageTasks);
        }

        private async Task SetTransitionImageSource(TransitionOrientation type, int sourceIndex)
        {
            var content = TransitionContentCache[type];
            // The view is moved to its hidden position before it is rebound to the new fiber.
            await content.TranslateToHiddenPosition();
            UpdateContent(content, type, sourceIndex, true);
        }

        #endregion

        #region Helper methods

        private bool IsSwipeTresholdReached(DirectionLock directionLock)
        {
            // Only the offset along the locked axis counts, compared as a fraction of that axis'
            // size.
            return (Math.Abs(_mainImageTranslationPoint.X) / MainContentView.Width >= TransitionTriggerRatio &&
                   directionLock == DirectionLock.X) ||
                   (Math.Abs(_mainImageTranslationPoint.Y) / MainContentView.Height >= TransitionTriggerRatio &&
                    directionLock == DirectionLock.Y);
        }

        private int GetNextSelectedIndex(DirectionLock directionLock, bool isDirectionPositive)
        {
            // Falls back to 0 when the lock is neither X nor Y.
            var nextSelectedIndex = 0;

            // A positive X direction selects the left neighbour, and a positive Y direction
            // selects the bottom one.
            if (directionLock == DirectionLock.X && isDirectionPositive)
            {
                nextSelectedIndex = ViewModel.GetNextLeftIndex(ViewModel.SelectedIndex);
            }
            else if (directionLock == DirectionLock.X && !isDirectionPositive)
            {
                nextSelectedIndex = ViewModel.GetNextRightIndex(ViewModel.SelectedIndex);
            }
            else if (directionLock == DirectionLock.Y && !isDirectionPositive)
            {
                nextSelectedIndex = ViewModel.GetNextTopIndex(ViewModel.SelectedIndex);
            }
            else if (directionLock == DirectionLock.Y && isDirectionPositive)
            {
                nextSelectedIndex = ViewModel.GetNextBottomIndex(ViewModel.SelectedIndex);
            }
            return nextSelectedIndex;
        }

        private async Task UpdateMainContent(int index, bool animated)
        {
            UpdateContent(MainContentView, TransitionOrientation.Center, index, animated);
            // Recording the index lets the next programmatic change animate from this cell. The 1
            // ms translation back to zero recentres a view that was slid away.
            _lastIndex = index;

            await TranslateMainView(Point.Zero, 1);
        }

        protected async Task RefreshContentForSelectedIndex()
        {
            try
            {
                await _semaphore.WaitAsync();
                // After a completed swipe the flag is still false, so the jump animation is
                // skipped because the views have already slid.
                if (CanStartSwipeAnimation)
                {
                    await StaticImageChangeAnimation();
                }

                await UpdateMainContent(ViewModel.SelectedIndex, true);
                await UpdateTransitionImages(ViewModel.SelectedIndex);
            }
            catch (Exception ex)
            {
                Log.LogException(this, ex);
            }
            finally
            {
                // Runs after success, failure or an early return alike. It re-enables swiping and
                // frees the semaphore for the next queued refresh.
                CanStartSwipeAnimation = true;
                _semaphore.Release();
            }
        }

        protected virtual void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Property names are matched as literal strings; any other property change is ignored.
            if (e.PropertyName == "Cols" || 
                e.PropertyName == "Rows" || 
                e.PropertyName == "Fibers" || 
                e.PropertyName == "SelectedIndex")
            {
                Device.BeginInvokeOnMainThread(async () => await RefreshContentForSelectedIndex());
            }
        }

        #endregion
    }
}
