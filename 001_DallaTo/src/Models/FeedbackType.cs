/*
 * One feedback option with its type, link, content text and an integer OrderNum.
 */
namespace DallaTo.Models
{
    public class FeedBackType
    {
        public string FeedbackType { get; set; }
        public string FeedbackLink { get; set; }
        public string FeedbackContent { get; set; }
        public int OrderNum { get; set; }
    }
}
