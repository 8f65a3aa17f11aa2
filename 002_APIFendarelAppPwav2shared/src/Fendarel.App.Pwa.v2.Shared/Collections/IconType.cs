/*
 * Keys for icon slots on the guide and stay screens, each with a Description used as its display
 * label. Values are implicit and run from GuideMenu as 0 to StayShoppingCartIcon as 50 in declared
 * order, as the trailing comments show. Because a number comes only from position, a member
 * inserted part-way down renumbers every member after it.
 */
using System.ComponentModel;

namespace Fendarel.App.Pwa.v2.Shared.Collections
{
    public enum IconType
    {
        [Description("Guide Menu")] GuideMenu, //0
        [Description("Guide Share")] GuideShare, //1
        [Description("Guide Back")] GuideBack, //2
        [Description("Guide Language")] GuideLanguage, //3
        [Description("Guide Weather")] GuideWeather, //4
        [Description("Guide Telephone")] GuideTelephone, //5
        [Description("Guide Website")] GuideWebsite, //6
        [Description("Guide Email")] GuideEmail, //7
        [Description("Guide Cart")] GuideCart, //8
        [Description("Guide Home")] GuideHome, //9
        [Description("Guide Concierge")] GuideConcierge, //10
        [Description("Guide Wifi")] GuideWifi, //11
        [Description("Guide Gallery")] GuideGallery, //12
        [Description("Guide Shop")] GuideShop, //13
        [Description("Guide Social Media")] GuideSocialMedia, //14
        [Description("Guide Messaging")] GuideMessaging, //15
        [Description("Guide Booking")] GuideBooking, //16
        [Description("Guide Information")] GuideInformation, //17
        [Description("Guide Map")] GuideMap, //18
        [Description("Guide Events")] GuideEvents, //19
        [Description("Guide I-PRAC")] GuideIPrac, //20
        [Description("Guide Previous Chapter")] GuidePrevChapter, //21
        [Description("Guide Next Chapter")] GuideNextChapter, //22
        /// <summary>
        /// From Guide (23) to LinkIcon (42) the names drop the Guide prefix, and several cover a
        /// concept already listed under another value, e.g. GuideGallery is 12 and GalleryIcon is
        /// 38, so the two are separate keys.
        /// </summary>
        [Description("Guide")] Guide, //23
        [Description("Navigate Back")] NavigateBack, //24
        [Description("Previous Content")] PrevContent, //25
        [Description("Next Content")] NextContent, //26
        [Description("Chat")] Chat, //27
        [Description("Link")] Link, //28
        [Description("Map")] Map, //29
        [Description("Social Network")] SocialNetwork, //30
        [Description("Translation")] TranslationService, //31
        [Description("Home Icon")] HomeIcon, //32
        [Description("Lobby Kiosk Icon")] LobbyKioskIcon, //33
        [Description("I-PRAC Icon")] IPracIcon, //34
        [Description("Guide Icon")] GuideIcon, //35
        [Description("Event Icon")] EventIcon, //36
        [Description("Wifi Icon")] WifiIcon, //37
        [Description("Gallery Icon")] GalleryIcon, //38
        [Description("Shop Icon")] ShopIcon, //39
        [Description("Social Icon")] SocialIcon, //40
        [Description("Chat Icon")] ChatIcon, //41
        [Description("Link Icon")] LinkIcon, //42
        /// <summary>
        /// Members 43 to 50 use the Stay prefix. Some names mix case, such as
        /// StayWelcomelanguageex, and differ from their Descriptions, so matching by member name
        /// needs the exact spelling, while display text comes from the Description.
        /// </summary>
        [Description("Stay Main Drawer")] StayMainDrawer, //43
        [Description("Stay Welcome Language")] StayWelcomelanguageex, //44
        [Description("Stay Weather Icon")] StayWeatherIcon, //45
        [Description("Stay Welcome Map Places Icon")] StayWelcomemapPlacesIcon, //46
        [Description("Stay Welcome Telephone")] StayWelcometelephoneex, //47
        [Description("Stay Welcome Email")] StayWelcomeemailex, //48
        [Description("Stay Welcome Website")] StayWelcomewebsiteex, //49
        [Description("Stay Shopping Cart Icon")] StayShoppingCartIcon //50
    }
}
