/*
 * Quick tap feedback that shrinks a Frame to 85% and springs it back; the method is async void, so
 * callers cannot await it.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DRARERIA.Animations
{
    public static class FrameAnimations
    {
        public static async void AnimateActionButtonTapped (Frame f)
        {
            await f.ScaleTo(0.85, 40, Easing.SpringOut);
            await Task.Delay(20);
            await f.ScaleTo(1, 40, Easing.SpringOut);
        }
    }
}
