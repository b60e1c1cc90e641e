/*
 * Registers with the Forms DependencyService so shared code can lock the current activity to
 * landscape or portrait through IOrientationHandler.
 */
using Android.Content.PM;
using Xamarin.Forms;

[assembly: Dependency(typeof(AlnoRo.Droid.OrientationHandler))]

namespace AlnoRo.Droid
{
    public class OrientationHandler : BaseDependencyImplementation,  IOrientationHandler
    {
        public void ForceLandscape()
        {
            GetActivity().RequestedOrientation = ScreenOrientation.Landscape;
        }

        public void ForcePortrait()
        {
            GetActivity().RequestedOrientation = ScreenOrientation.Portrait;
        }
    }
}
