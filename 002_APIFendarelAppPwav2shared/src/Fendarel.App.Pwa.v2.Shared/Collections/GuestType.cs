/*
 * Guest roles; Unknown is 0, so it is the enum's default value.
 */
namespace Fendarel.App.Pwa.v2.Shared.Collections
{
    public enum GuestType
    {
        Unknown, //0
        MainGuest, //1
        GuestInvite, //2
    }
}
