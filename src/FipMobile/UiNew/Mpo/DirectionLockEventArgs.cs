/*
 * Carries one step of a direction-locked pan: the gesture id, the point, the locked axis and
 * whether the last step moved toward the positive side.
 */
using System;
using Xamarin.Forms;

namespace FipMobile.UiNew.Mpo
{
	public class DirectionLockEventArgs : EventArgs
	{
		public DirectionLock DirectionLock { get; private set; }
		public int GestureId { get; private set; }
		public double X => Point.X;
		public double Y => Point.Y;
		public Point Point { get; private set; }
		public bool IsVelocityPositive { get; private set; }
		/// <summary>
		/// This is the sign of the position on the locked axis, not of the last step. An X lock
		/// uses X and anything else uses Y, so X = 40 gives true even while moving left.
		/// </summary>
		public bool IsDirectionPositive => DirectionLock == DirectionLock.X ? X > 0 : Y > 0;

		public DirectionLockEventArgs(int gestureId, Point point, DirectionLock directionLock, bool isVelocityPositive)
		{
			GestureId = gestureId;
			Point = point;
			DirectionLock = directionLock;
			IsVelocityPositive = isVelocityPositive;
		}
	}
}
