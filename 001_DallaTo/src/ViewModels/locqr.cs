/*
 * Holds two string properties, g and s, with no behavior of its own.
 */
namespace DallaTo.ViewModels
{
    public class finalqr
    {
        public string g { get; set; }
        public string s { get;set; }
    }
}
