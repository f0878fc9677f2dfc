// Stand-in for Xamarin.Forms: AutomationProperties (attached).
namespace Xamarin.Forms
{
    public partial class AutomationProperties
    {
        /// <summary>
        /// Declares four attached accessibility properties, all defaulting to null, with static
        /// getters and setters that read and write them on any bindable object through GetValue and
        /// SetValue.
        /// </summary>
        public static readonly BindableProperty HelpTextProperty = BindableProperty.CreateAttached("HelpText", typeof(string), typeof(AutomationProperties), null);
        public static readonly BindableProperty IsInAccessibleTreeProperty = BindableProperty.CreateAttached("IsInAccessibleTree", typeof(bool?), typeof(AutomationProperties), null);
        public static readonly BindableProperty NameProperty = BindableProperty.CreateAttached("Name", typeof(string), typeof(AutomationProperties), null);
        public static readonly BindableProperty LabeledByProperty = BindableProperty.CreateAttached("LabeledBy", typeof(VisualElement), typeof(AutomationProperties), null);

        public static string GetHelpText(BindableObject bindable) => (string)bindable.GetValue(HelpTextProperty);
        public static void SetHelpText(BindableObject bindable, string value) => bindable.SetValue(HelpTextProperty, value);
        public static bool? GetIsInAccessibleTree(BindableObject bindable) => (bool?)bindable.GetValue(IsInAccessibleTreeProperty);
        public static void SetIsInAccessibleTree(BindableObject bindable, bool? value) => bindable.SetValue(IsInAccessibleTreeProperty, value);
        public static string GetName(BindableObject bindable) => (string)bindable.GetValue(NameProperty);
        public static void SetName(BindableObject bindable, string value) => bindable.SetValue(NameProperty, value);
        public static VisualElement GetLabeledBy(BindableObject bindable) => (VisualElement)bindable.GetValue(LabeledByProperty);
        public static void SetLabeledBy(BindableObject bindable, VisualElement value) => bindable.SetValue(LabeledByProperty, value);
    }
}
