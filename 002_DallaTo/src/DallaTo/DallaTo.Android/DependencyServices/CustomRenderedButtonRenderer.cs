/*
 * Android renderer for CustomRenderedButton that, once the native button exists, turns off forced
 * upper-case text and removes its minimum height.
 */
using DallaTo.CustomComponents;
using DallaTo.Droid.DependencyServices;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;


[assembly:ExportRenderer(typeof(CustomRenderedButton), typeof(CustomRenderedButtonRenderer))]
namespace DallaTo.Droid.DependencyServices
{
    public class CustomRenderedButtonRenderer : ButtonRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);

            // Control is null until the native view is created, and styling is skipped then.
            if (this.Control != null)
            {
                this.Control.SetAllCaps(false);

                this.Control.SetMinimumHeight(0);
            }
        }
    }


}
