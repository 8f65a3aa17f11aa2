/*
 * Pairs an integer value with the text displayed for it.
 */
namespace Fendarel.App.Pwa.v2.Shared.Classes.Places
{
    public class ListItem
    {
        public int Value { get; set; }
        public string DisplayText { get; set; }
    }
}
