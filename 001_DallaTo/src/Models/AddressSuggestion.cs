/*
 * Wraps a single address string offered as a suggestion.
 */
namespace DallaTo.Models
{
    public class AddressSuggestion
    {
        public string Address { get; set; }
    }
}
