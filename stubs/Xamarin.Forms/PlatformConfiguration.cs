// Stand-in for Xamarin.Forms: the platform-specific configuration namespaces (nothing is platform-specific here).
using System;

namespace Xamarin.Forms
{
    public interface IPlatformElementConfiguration<out TPlatform, out TElement> where TElement : Element
    {
        TElement Element { get; }
    }

    public partial class VisualElement
    {
        public IPlatformElementConfiguration<T, VisualElement> On<T>() where T : IConfigPlatform
        {
            // Each call builds a new configuration object in this stub, whereas Xamarin.Forms
            // keeps and returns one per platform for each element.
            return new PlatformConfig<T, VisualElement>(this);
        }
    }

    internal sealed partial class PlatformConfig<TPlatform, TElement> : IPlatformElementConfiguration<TPlatform, TElement> where TElement : Element
    {
        public PlatformConfig(TElement element)
        {
            Element = element;
        }

        public TElement Element { get; }
    }

    public interface IConfigPlatform
    {
    }
}

namespace Xamarin.Forms.PlatformConfiguration
{
    public sealed partial class Android : IConfigPlatform
    {
    }

    public sealed partial class iOS : IConfigPlatform
    {
    }
}

namespace Xamarin.Forms.PlatformConfiguration.iOSSpecific
{
    public enum StatusBarHiddenMode
    {
        Default,
        True,
        False
    }

    public enum UIStatusBarAnimation
    {
        None,
        Slide,
        Fade
    }
}
