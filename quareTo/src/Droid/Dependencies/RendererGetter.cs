using quareTo.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.Dependency(typeof(quareTo.Droid.Dependencies.RendererGetter))]

namespace quareTo.Droid.Dependencies
{
    public class RendererGetter : IRendererGetter
    {
        /// <summary>
        /// Returns null when the element has no renderer.
        /// </summary>
        object IRendererGetter.GetRenderer(VisualElement element)
        {
            return Platform.GetRenderer(element);
        }
    }
}
