/*
 * Turns a pan into movement along one axis. Once the pan travels more than Sensitivity units from
 * its start, it locks to the axis with the larger travel and reports only that axis through
 * OnMoving. It raises OnCompleted on end or cancel, then resets the lock and the stored point.
 * State lives in fields across PanUpdated calls, so one recognizer tracks one pan at a time.
 */
using System;
using Xamarin.Forms;

namespace FipMobile.UiNew.Mpo
{
	public class DirectionLockedPanGestureRecognizer : PanGestureRecognizer
	{
		public DirectionLock DirectionLock { get; private set; }

		private const int Sensitivity = 2;
		private Point _lastPoint;
		private bool _lastIsVelocityPositive;
		private bool _isSensivityReached;
		
		public event EventHandler<DirectionLockEventArgs> OnMoving = delegate {  };
		public event EventHandler<DirectionLockEventArgs> OnCompleted = delegate {  };

		public DirectionLockedPanGestureRecognizer()
		{
			_lastPoint = new Point();	
			PanUpdated += OnPanUpdated;
		}

		~DirectionLockedPanGestureRecognizer()
		{
			PanUpdated -= OnPanUpdated;	
		}

		private void OnPanUpdated(object sender, PanUpdatedEventArgs args)
		{
			switch (args.StatusType)
			{
				case GestureStatus.Running:
					// For example, TotalX 3 and TotalY 1 give a maximum of 3, which is greater
					// than 2, so the threshold is reached and stays reached until the pan ends.
					if (!_isSensivityReached) _isSensivityReached = Math.Max(Math.Abs(args.TotalX), Math.Abs(args.TotalY)) > Sensitivity;
					
					if ((args.TotalX == 0 && args.TotalY == 0) || !_isSensivityReached)
					{
						_lastPoint.X = args.TotalX;
						_lastPoint.Y = args.TotalY;
						break;
					}	
				
					if (DirectionLock == DirectionLock.None)
					{
						// The axis is chosen once per pan, from the first movement past the
						// threshold. Equal travel locks to Y, and the example above locks to X.
						DirectionLock = Math.Abs(args.TotalX) > Math.Abs(args.TotalY) ? DirectionLock.X : DirectionLock.Y;
					}

					var x = DirectionLock == DirectionLock.X ? args.TotalX : 0;
					var y = DirectionLock == DirectionLock.Y ? args.TotalY : 0;
				
					if (x == _lastPoint.X && y == _lastPoint.Y) break;
					
					// This gives the direction of the last step on the locked axis, not of the
					// total travel. Moving back from x 40 to 35 gives false while the point is
					// still positive.
					_lastIsVelocityPositive = DirectionLock == DirectionLock.X 
						? x > _lastPoint.X 
						:  y > _lastPoint.Y;
					
					_lastPoint.X = x;
					_lastPoint.Y = y;

					OnMoving(this, new DirectionLockEventArgs(args.GestureId, _lastPoint, DirectionLock, _lastIsVelocityPositive));
					break;
				case GestureStatus.Canceled:
				case GestureStatus.Completed:
					// Pans that never passed the threshold raise no OnCompleted and reset nothing.
					if (!_isSensivityReached) break;
					OnCompleted(this, new DirectionLockEventArgs(args.GestureId, _lastPoint, DirectionLock, _lastIsVelocityPositive));
					DirectionLock = DirectionLock.None;
					_lastPoint.X = _lastPoint.Y = 0;
					_isSensivityReached = false;
					break;
			}
		}
	}
}
