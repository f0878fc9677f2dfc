namespace DallaTo.Helpers
{
    public static class StringExtensions
    {
        // "NORTHBOUND".Translate(): the text of a key of AppResources in the user's language.
        public static string Translate(this string key)
        {
            return TranslateExtension.Translate(key);
        }
    }
}
