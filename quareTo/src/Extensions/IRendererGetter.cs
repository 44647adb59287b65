/*
 * Declares a lookup from a Forms visual element to its renderer object.
 */
using Xamarin.Forms;

namespace quareTo.Extensions
{
    public interface IRendererGetter
    {
        object GetRenderer(VisualElement element);
    }
}
