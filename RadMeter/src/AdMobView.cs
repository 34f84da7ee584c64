/*
 * Declares an empty Xamarin.Forms View subclass with no members of its own.
 */
using Xamarin.Forms;
namespace RadMeter
{
    public class AdMobView : View
    {
        public AdMobView()
        {
        }
    }
}
