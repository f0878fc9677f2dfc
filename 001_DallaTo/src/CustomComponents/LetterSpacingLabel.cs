/*
 * Label with a bindable float LetterSpacing, default 0, which the arrival rows set to 0.125 or
 * 0.0625; this class only stores the value.
 */
using Xamarin.Forms;

namespace DallaTo.CustomComponents
{
    public class LetterSpacingLabel : Label
    {
        public static readonly BindableProperty LetterSpacingProperty =
            BindableProperty.Create(nameof(LetterSpacing), typeof(float), typeof(LetterSpacingLabel), 0.0f);

        public float LetterSpacing
        {
            get { return (float)GetValue(LetterSpacingProperty); }
            set { SetValue(LetterSpacingProperty, value); }
        }
    }
}
