/*
 * A code with its lock names held as one string; snake_case names are kept as written.
 */
namespace Fendarel.App.Pwa.v2.Shared.Classes.Stay
{
    public class OwnerRezDoorCodes
    {
        public string code { get; set; }
        public string lock_names { get; set; }
    }
}
