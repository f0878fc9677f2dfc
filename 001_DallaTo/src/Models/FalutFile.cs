/*
 * Plain data record tying a file path and extension to a FalutId.
 */
namespace DallaTo
{
    public class FalutFile
    {
        public string Id { get; set; }

        public string FalutId { get; set; }

        public string Filepath { get; set; }

        public string Ext { get; set; }
    }
}
