// Stand-in for Xamarin.Forms: NameScopeExtensions, used by the generated InitializeComponent to fill the x:Name fields.
namespace Xamarin.Forms
{
    public static partial class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name)
        {
            return (T)element.FindByName(name);
        }
    }
}
