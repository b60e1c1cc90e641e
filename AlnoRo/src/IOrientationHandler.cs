/*
 * Lets shared code lock the screen to portrait or landscape; the tests treat the portrait lock as
 * the sign that the list page has loaded.
 */
namespace AlnoRo
{
    public interface IOrientationHandler
    {
        void ForcePortrait();
        void ForceLandscape();
    }
}
