using quareTo.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.Dependency(typeof(quareTo.Droid.Dependencies.RendererGetter))]

namespace quareTo.Droid.Dependencies
{
    public class RendererGetter : IRendererGetter
    {
        /// <summary>
        /// Returns null when the element's renderer is not an IVisualElementRenderer.
        /// </summary>
        object IRendererGetter.GetRenderer(VisualElement element)
        {
            var renderer = Platform.GetRenderer(element) as IVisualElementRenderer;

            return renderer;
        }
    }
}
