/*
 * Declares an empty class with no members.
 */
using Android.Content;
using Android.Content.Res;
using Android.Text;
using Android.Views.InputMethods;
using Android.Widget;

namespace FipMobile.Utilities
{
    public class NativeTools
    {
    }
}
