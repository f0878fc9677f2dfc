// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init, the Forms activity, renderer export and the button renderer.
using System;
using Android.Content;
using Android.OS;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
        }
    }

    // HandlerType is the Forms view, TargetType its renderer (the phone reads them from the head's assembly).
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : Attribute
    {
        public ExportRendererAttribute(Type handler, Type target)
        {
            HandlerType = handler;
            TargetType = target;
        }

        public Type HandlerType { get; }
        public Type TargetType { get; }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        // Stand-in only: the application the activity loaded (the phone runs it).
        public static Application LoadedApplication { get; private set; }

        protected void LoadApplication(Application application)
        {
            LoadedApplication = application ?? throw new ArgumentNullException(nameof(application));
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement newElement)
        {
            NewElement = newElement;
        }

        public TElement NewElement { get; }
    }

    public class ButtonRenderer
    {
        public global::Android.Widget.Button Control { get; private set; }

        // The phone gives the renderer its view; the native button is made on the first element.
        public void SetElement(VisualElement element)
        {
            OnElementChanged(new ElementChangedEventArgs<Button>((Button)element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            if (Control == null && e.NewElement != null)
            {
                Control = new global::Android.Widget.Button(Forms.Context);
            }
        }
    }
}
