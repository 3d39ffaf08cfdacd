/*
 * Plain data for a new-game menu entry: title, descriptive text and board size.
 */
namespace ZalveRo.Models
{
    public class MNewGameMenuItem
    {
        public string Title { get; set; }
        public string Information { get; set; }
        public int BoardSize { get; set; }
    }
}
