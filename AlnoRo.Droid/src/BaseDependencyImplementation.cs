/*
 * Gives platform services the running Android activity by casting the Xamarin.Forms context to an
 * Activity.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace AlnoRo.Droid
{
    public class BaseDependencyImplementation
    {
        public Android.App.Activity GetActivity()
        {
            return (Android.App.Activity)Forms.Context;
        }
    }
}
