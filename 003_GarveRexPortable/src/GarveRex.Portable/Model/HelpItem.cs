/*
 * A help entry: a title and its explanation text, both settable.
 */
namespace GarveRex.Portable.Model
{
    public class HelpItem
    {
        public string Title { get; set; }
        public string Explanation { get; set; }
    }
}
