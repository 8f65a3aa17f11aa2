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
        [Description("Guide Next Chapter")] GuideNextChapter //22
    }
}
