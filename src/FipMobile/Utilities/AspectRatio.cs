/*
 * Immutable width:height pair with value equality on both components, plus a shared 4:3 instance.
 */
namespace FipMobile.Utilities
{
	public class AspectRatio
	{
		public static readonly AspectRatio FourThree = new AspectRatio(4, 3);

		public AspectRatio(int width, int height)
		{
			Width = width;
			Height = height;
		}

		public int Width { get; private set; }

		public int Height { get; private set; }

		/// <summary>
		/// Compares the components as stored, without reducing them, so 8:6 and 4:3 are unequal.
		/// Two nulls are equal; one null is not.
		/// </summary>
		public static bool operator ==(AspectRatio a, AspectRatio b)
		{
			if (ReferenceEquals(a, b))
			{
				return true;
			}

			if (((object)a == null) || ((object)b == null))
			{
				return false;
			}

			return a.Width == b.Width && a.Height == b.Height;
		}

		public static bool operator !=(AspectRatio a, AspectRatio b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			var ar = obj as AspectRatio;

			if ((object)ar == null)
			{
				return false;
			}

			return ar.Width == Width && ar.Height == Height;
		}

		public bool Equals(AspectRatio aspectRatio)
		{
			if ((object)aspectRatio == null)
			{
				return false;
			}

			return aspectRatio.Width == Width && aspectRatio.Height == Height;
		}

		/// <summary>
		/// XOR of the components, so 4:3 and 3:4 both hash to 7 while still comparing unequal.
		/// </summary>
		public override int GetHashCode()
		{
			return Width ^ Height;
		}
	}
}
