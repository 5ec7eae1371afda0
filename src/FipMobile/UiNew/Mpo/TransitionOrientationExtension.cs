/*
 * Gives a TransitionOrientation a sign and an axis. Right and Bottom count as positive. Right and
 * Left lock X, Bottom and Top lock Y, and any other value gives None.
 */
namespace FipMobile.UiNew.Mpo
{
	public static class TransitionOrientationExtension
	{
		public static bool IsDirectionPositive(this TransitionOrientation type)
		{
			return type == TransitionOrientation.Right || type == TransitionOrientation.Bottom;
		}

		public static DirectionLock AssociatedDirectionLock(this TransitionOrientation type)
		{
			switch (type)
			{
				case TransitionOrientation.Right:
                case TransitionOrientation.Left:
					return DirectionLock.X;
				case TransitionOrientation.Bottom:
                case TransitionOrientation.Top:
					return DirectionLock.Y;
			}
			return DirectionLock.None;
		}

		public static bool Is(this TransitionOrientation type, TransitionOrientation checkType)
		{
			// Bit-flag test: true only when every bit of checkType is also set in type.
			return (type & checkType) == checkType;
		}
	}
}
