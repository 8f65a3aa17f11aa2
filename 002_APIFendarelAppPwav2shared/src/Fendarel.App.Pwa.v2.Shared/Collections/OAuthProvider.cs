/*
 * External services for OAuth connections, numbered 0 to 21 by position, as the comments show;
 * adding new providers only at the end keeps the existing numbers.
 */
namespace Fendarel.App.Pwa.v2.Shared.Collections
{
    public enum OAuthProvider
    {
        Slack, //0
        DropBox, //1
        Xero, //2
        Deputy, //3
        Calendly, //4
        Tanda, //5
        Intuit, //6
        Mews, //7
        Hostaway, //8
        Beds24, //9
        CloudBeds, //10
        Guesty, //11
        HomHero, //12
        OwnerRez, //13
        Goki, //14
        LodgeLovers, //15
        GetFelix, //16
        RMSCloud, //17
        Hostfully, //18
        Newbook, //19
        Direct, //20
        Resly //21
    }
}
