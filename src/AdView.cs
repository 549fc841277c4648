// The Forms view of the banner ad slot. The ad network's renderer belongs to the phone platform
// and is not rebuilt here: this is a plain View that stands in for it.
using Xamarin.Forms;

namespace EasyWeather
{
    public class AdView : View
    {
    }
}
