/*
 * Renders the mobile home screen of a published guide as a grid of chapter tiles and opens a
 * chapter when a tile is tapped. BuildRenderTree picks the layout from the document's
 * DynamicButton flag, the online state and StayTheme, and each layout filters the chapters through
 * DisplayResolver using CurrentDateTime. OnParametersSetAsync sets CurrentDateTime from the
 * brand's time zone endpoint. After the first render, OnAfterRenderAsync loads events and
 * marketing banners into fields the Events layout reads, then re-renders every 60 seconds until
 * Dispose cancels the shared token. Taps on events and banners go through LogUserInteraction,
 * which decides how to navigate and what to record first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Newtonsoft.Json;
using Fendarel.App.Pwa.v2.Client.Pages.Stay.Dialog;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Shared.Classes;
using Fendarel.App.Pwa.v2.Shared.Classes.Events;
using Fendarel.App.Pwa.v2.Shared.Classes.Marketing;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Fendarel.App.Pwa.v2.Shared.Helpers;
using Fendarel.App.Pwa.v2.Shared.Utils;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Components.Sub_Components
{
    /// <summary>
    /// Implements IDisposable only to stop the 60-second refresh loop started in
    /// OnAfterRenderAsync.
    /// </summary>
    public class MobileScreen : ComponentBase, IDisposable
    {
        #region Injection

        [Inject] private AppData AppData { get; set; } = null!;
        [Inject] public NavigationManager NavigationManager { get; set; } = null!;
        [Inject] private HttpClient _httpClient { get; set; } = null!;
        [Inject] private IJSRuntime _jsRuntime { get; set; } = null!;
        [Inject] private IDialogService DialogService { get; set; } = null!;

        #endregion

        #region Paramters

        /// <summary>
        /// Chapters of the guide in display order; every layout iterates this list, so it must be
        /// set before the first render.
        /// </summary>
        [Parameter] public List<PublishedDocumentPage> DocumentChapters { get; set; } = null!;

        #endregion

        #region Properties

        /// <summary>
        /// Starts as the device clock and is replaced by the brand's local time once
        /// OnParametersSetAsync succeeds; only DisplayResolver reads it, while the calendar button
        /// colours use DateTime.Now directly.
        /// </summary>
        private DateTime CurrentDateTime { get; set; } = DateTime.Now;
        /// <summary>
        /// Stays null until the events request after the first render succeeds, so the first render
        /// of the Events layout never shows the event carousel.
        /// </summary>
        private IEnumerable<EventObjectDto>? ActiveEvents { get; set; }
        private List<MarketingDisplayDto> MarketingDto { get; set; } = [];
        /// <summary>
        /// Set only when at least one configured banner matched the cached portfolio; it gates the
        /// marketing carousel in the Events layout.
        /// </summary>
        private bool HasMarketing { get; set; } = false;

        #endregion

        #region Styles

        /// <summary>
        /// The three constants are consecutive pieces of one stylesheet, and the caller writes a
        /// colour or font rule between them. This piece ends inside the body background rule, the
        /// next closes it and ends after "border: solid ", and the last ends inside an open
        /// .content-box rule.
        /// </summary>
        private const string ImageAndBodyStyle = "\n.img { border-radius: 25px !important; }\nbody { background-color: ";

        private const string TransboxAndSquareBorderStyle = " !important; }\ndiv.transbox { background-color: #ffffff; opacity: 0.75; width: 100%; text-align: center; background-size: cover; padding: 8px !important; }\n.square-box { border: solid ";

        private const string SquareBoxRestStyle = "align-items: center; box-shadow: rgba(0, 0, 0, 0.2) 0px 1px 3px 0px, rgba(27, 31, 35, 0.15) 0px 0px 0px 1px; cursor: pointer; overflow: hidden; }\n.icon-box { padding-top: 5%; font-size: 10vw; color: darkgreen; }\n.content-box { ";

        #endregion

        #region Rendering

        /// <summary>
        /// Every layout reads colour and font settings that fall back to black text, 4vw size and
        /// Arial when the document leaves them empty. The sequence numbers passed to the builder
        /// identify each call site for Blazor's diffing, so they must stay constant per call site
        /// and increase within a method.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var textColor = "#000000";
            if (!string.IsNullOrEmpty(AppData.PublicDocumentDto.GuidePageBlockFontColor))
                textColor = AppData.PublicDocumentDto.GuidePageBlockFontColor;

            var fontSize = "font-size: 4vw;";
            if (!string.IsNullOrEmpty(AppData.PublicDocumentDto.GuidePageBlockFontSize))
                fontSize = AppData.PublicDocumentDto.GuidePageBlockFontSize;

            var fontType = "font-family:arial,helvetica,sans-serif;";
            if (!string.IsNullOrEmpty(AppData.PublicDocumentDto.GuidePageBlockFontType))
                fontType = AppData.PublicDocumentDto.GuidePageBlockFontType;

            // The themed layouts apply only when dynamic buttons are enabled and the app is
            // online. Otherwise plain square tiles are drawn, and these ignore button rules,
            // calendars and images.
            if (AppData.PublicDocumentDto.DynamicButton && AppData.IsOnline)
            {
                switch (AppData.PublicDocumentDto.StayTheme)
                {
                    case GuideTheme.Bubble:
                        RenderBubbleStyle(builder, textColor);
                        builder.AddMarkupContent(38, "\n");
                        builder.OpenComponent<MudGrid>(39);
                        builder.AddComponentParameter(40, "Class", "pa-2 mb-5");
                        builder.AddAttribute(41, "ChildContent", (RenderFragment)(gridBuilder => RenderImageTiles(gridBuilder)));
                        builder.CloseComponent();
                        break;
                    case GuideTheme.Events:
                        RenderSquareStyle(builder, textColor, fontType, fontSize);
                        builder.AddMarkupContent(74, "\n");
                        builder.OpenComponent<MudGrid>(75);
                        builder.AddComponentParameter(76, "Class", "pa-2 mb-5");
                        builder.AddAttribute(77, "ChildContent", (RenderFragment)(gridBuilder => RenderEventTiles(gridBuilder, textColor)));
                        builder.CloseComponent();
                        break;
                    // Any theme other than Bubble and Events, including a new enum value, falls
                    // through to the figure list.
                    default:
                        RenderChapterFigures(builder);
                        break;
                }
            }
            else
            {
                RenderSquareStyle(builder, textColor, fontType, fontSize);
                builder.AddMarkupContent(242, "\n");
                builder.OpenComponent<MudGrid>(243);
                builder.AddComponentParameter(244, "Class", "pa-2 mb-5");
                builder.AddAttribute(245, "ChildContent", (RenderFragment)(gridBuilder => RenderPlainTiles(gridBuilder, textColor)));
                builder.CloseComponent();
            }

            // The rating prompt follows every layout.
            RenderRateApp(builder);
        }

        /// <summary>
        /// Bubble tiles are 40vw by 13vh. Chapter images are dimmed to half brightness so the
        /// centred white title stays readable.
        /// </summary>
        private void RenderBubbleStyle(RenderTreeBuilder builder, string textColor)
        {
            builder.OpenElement(27, "style");
            builder.AddMarkupContent(29, ImageAndBodyStyle);
            builder.AddContent(30, AppData.BackgroundColor);
            builder.AddMarkupContent(31, TransboxAndSquareBorderStyle);
            builder.AddContent(32, textColor);
            builder.AddMarkupContent(33, " 1px; border-radius: 10px; text-align: center; width: 40vw; height: 13vh; " + SquareBoxRestStyle + "font-size: 4vw; padding-bottom: 5%; color: ");
            builder.AddContent(34, textColor);
            builder.AddMarkupContent(35, "; padding-left: 2px; padding-right: 2px; }\n.container { position: relative; text-align: center; color: white; width: 35vw; height: 12vh; border: solid ");
            builder.AddContent(36, textColor);
            builder.AddMarkupContent(37, " 1px; border-radius: 10px; overflow: hidden; padding-left: 0px !important; padding-right: 0px !important; }\n.container img { height: 100%; filter: brightness(50%); }\n.centered { position: absolute; top: 50%; left: 50%; transform: translate(-50%, -50%); }\n");
            builder.CloseElement();
        }

        /// <summary>
        /// Square tiles are 30vw on both sides, and the document's font family and size rules are
        /// spliced into the .content-box rule.
        /// </summary>
        private void RenderSquareStyle(RenderTreeBuilder builder, string textColor, string fontType, string fontSize)
        {
            builder.OpenElement(61, "style");
            builder.AddMarkupContent(63, ImageAndBodyStyle);
            builder.AddContent(64, AppData.BackgroundColor);
            builder.AddMarkupContent(65, TransboxAndSquareBorderStyle);
            builder.AddContent(66, textColor);
            builder.AddMarkupContent(67, " 1px; border-radius: 10px; text-align: center; width: 30vw; height: 30vw; " + SquareBoxRestStyle);
            builder.AddContent(68, fontType);
            builder.AddContent(69, " ");
            builder.AddContent(70, fontSize);
            builder.AddMarkupContent(71, " padding-bottom: 5%; color: ");
            builder.AddContent(72, textColor);
            builder.AddMarkupContent(73, "; padding-left: 2px; padding-right: 2px; }\n");
            builder.CloseElement();
        }

        /// <summary>
        /// Lists every visible chapter as a captioned figure 100px tall. This layout is the only
        /// one that still shows a chapter with no image, using the bundled gallery logo instead.
        /// </summary>
        private void RenderChapterFigures(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<style>\n.img { border-radius: 25px !important; }\nfigure { border: thin #c0c0c0 solid; display: flex; flex-flow: column; padding: 5px; max-width: 100%; margin: auto; }\nfigcaption { background-color: #222; color: #fff; font: italic smaller sans-serif; padding: 3px; text-align: center; font-size: 18px; }\n</style>\n");
            builder.OpenElement(1, "main");
            builder.AddAttribute(2, "class", "guidecontent");
            // This nested rule sizes every img inside the list to full width and 100px with cover
            // cropping. Inline styles are stripped from the chapter's own img markup, so this rule
            // decides their size.
            builder.AddMarkupContent(4, "<style>\nimg { width: 100%; height: 100px; object-fit: cover; }\n</style>");

            foreach (var chapter in DocumentChapters)
            {
                if (!DisplayResolver.SectionMustBeDisplayed(chapter, AppData.IsBookingLoaded, AppData.BookingInfoDto, CurrentDateTime))
                    continue;

                var images = GetImagesInHTMLString(chapter);

                // Without an embedded image the bundled logo stands in, with the chapter title as
                // alt text.
                if (!images.Any())
                {
                    builder.OpenElement(5, "figure");
                    builder.OpenElement(7, "img");
                    builder.AddAttribute(8, "src", "images/Fendarel_Gallery_Logo_Colour.png");
                    builder.AddAttribute(9, "alt", ChapterTitle(chapter));
                    builder.AddAttribute(10, "style", "width:100%; height: 100px; object-fit: cover;");
                    builder.AddAttribute(11, "onclick", new Func<Task>(() => DisplayChapter(chapter.Id)));
                    builder.CloseElement();
                    builder.AddMarkupContent(13, "\n");
                    builder.OpenElement(14, "figcaption");
                    builder.AddContent(16, ChapterTitle(chapter));
                    builder.CloseElement();
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(17, "figure");
                    builder.OpenElement(19, "a");
                    builder.AddAttribute(20, "onclick", new Func<Task>(() => DisplayChapter(chapter.Id)));
                    // Only the first img tag found in the chapter content is shown, inserted as
                    // raw markup.
                    builder.AddContent(22, (MarkupString)images[0]);
                    builder.AddMarkupContent(23, "\n");
                    builder.OpenElement(24, "figcaption");
                    builder.AddContent(26, ChapterTitle(chapter));
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Bubble layout: two tiles per row on small screens and three on medium ones. Chapters
        /// with no img tag in their content are skipped, so they cannot be reached from this
        /// screen.
        /// </summary>
        private void RenderImageTiles(RenderTreeBuilder builder)
        {
            foreach (var chapter in DocumentChapters)
            {
                if (!DisplayResolver.SectionMustBeDisplayed(chapter, AppData.IsBookingLoaded, AppData.BookingInfoDto, CurrentDateTime))
                    continue;

                var images = GetImagesInHTMLString(chapter);
                if (!images.Any())
                    continue;

                builder.OpenComponent<MudItem>(42);
                builder.AddComponentParameter(43, "xs", 6);
                builder.AddComponentParameter(44, "md", 4);
                builder.AddAttribute(45, "ChildContent", (RenderFragment)(itemBuilder =>
                {
                    itemBuilder.OpenComponent<MudPaper>(46);
                    itemBuilder.AddComponentParameter(47, "Class", "d-flex align-center flex-column");
                    itemBuilder.AddComponentParameter(48, "Elevation", 0);
                    itemBuilder.AddComponentParameter(49, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DisplayChapter(chapter.Id)));
                    itemBuilder.AddAttribute(50, "ChildContent", (RenderFragment)(paperBuilder =>
                    {
                        paperBuilder.OpenElement(51, "div");
                        paperBuilder.AddAttribute(52, "class", "container");
                        paperBuilder.AddContent(54, (MarkupString)images[0]);
                        paperBuilder.AddMarkupContent(55, "\n");
                        paperBuilder.OpenElement(56, "div");
                        paperBuilder.AddAttribute(57, "class", "centered");
                        paperBuilder.AddContent(59, ChapterTitle(chapter));
                        paperBuilder.CloseElement();
                        paperBuilder.CloseElement();
                    }));
                    itemBuilder.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Events layout: an optional full-width event carousel first, then three chapter buttons
        /// per row (four on medium screens), with the marketing carousel inserted after the third
        /// visible chapter.
        /// </summary>
        private void RenderEventTiles(RenderTreeBuilder builder, string textColor)
        {
            // The carousel appears only on a render after the events have loaded and the list is
            // not empty.
            if (ActiveEvents != null && ActiveEvents.Any())
            {
                builder.OpenComponent<MudItem>(78);
                builder.AddComponentParameter(79, "xs", 12);
                builder.AddAttribute(80, "ChildContent", new RenderFragment(RenderEventCarousel));
                builder.CloseComponent();
            }

            // Counts only chapters that pass DisplayResolver, so hidden chapters do not move the
            // banner position.
            var displayedCount = 0;

            foreach (var chapter in DocumentChapters)
            {
                if (!DisplayResolver.SectionMustBeDisplayed(chapter, AppData.IsBookingLoaded, AppData.BookingInfoDto, CurrentDateTime))
                    continue;

                displayedCount++;

                builder.OpenComponent<MudItem>(116);
                builder.AddComponentParameter(117, "xs", 4);
                builder.AddComponentParameter(118, "md", 3);
                builder.AddAttribute(119, "ChildContent", (RenderFragment)(itemBuilder =>
                {
                    itemBuilder.OpenComponent<MudPaper>(120);
                    itemBuilder.AddComponentParameter(121, "Class", "d-flex align-center flex-column");
                    itemBuilder.AddComponentParameter(122, "Elevation", 0);
                    itemBuilder.AddComponentParameter(123, "Style", "background-color: transparent;");
                    itemBuilder.AddComponentParameter(124, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DisplayChapter(chapter.Id)));
                    itemBuilder.AddAttribute(125, "ChildContent", (RenderFragment)(paperBuilder => RenderChapterButton(paperBuilder, chapter, textColor)));
                    itemBuilder.CloseComponent();
                }));
                builder.CloseComponent();

                // The equality fires exactly once. With chapters A hidden and B, C, D, E visible,
                // the banner follows D. With fewer than three visible chapters the banner never
                // shows.
                if (HasMarketing && displayedCount == 3)
                {
                    builder.OpenComponent<MudItem>(201);
                    builder.AddComponentParameter(202, "xs", 12);
                    builder.AddAttribute(203, "ChildContent", new RenderFragment(RenderMarketingCarousel));
                    builder.CloseComponent();
                }
            }
        }

        /// <summary>
        /// Cycles automatically through one slide per loaded event, 150px tall, with arrows and
        /// swipe but no bullets.
        /// </summary>
        private void RenderEventCarousel(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudCarousel<object>>(81);
            builder.AddComponentParameter(82, "Class", "mud-width-full");
            builder.AddComponentParameter(83, "Style", "height:150px;");
            builder.AddComponentParameter(84, "ShowArrows", true);
            builder.AddComponentParameter(85, "ShowBullets", false);
            builder.AddComponentParameter(86, "EnableSwipeGesture", true);
            builder.AddComponentParameter(87, "AutoCycle", true);
            builder.AddAttribute(88, "ChildContent", (RenderFragment)(carouselBuilder =>
            {
                // ActiveEvents is not null here because RenderEventTiles emits this carousel only
                // after checking it.
                foreach (var activeEvent in ActiveEvents!)
                {
                    carouselBuilder.OpenComponent<MudCarouselItem>(89);
                    carouselBuilder.AddComponentParameter(90, "Transition", Transition.Slide);
                    carouselBuilder.AddAttribute(91, "ChildContent", (RenderFragment)(itemBuilder => RenderEventBanner(itemBuilder, activeEvent)));
                    carouselBuilder.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        private void RenderEventBanner(RenderTreeBuilder builder, EventObjectDto activeEvent)
        {
            // A ticket URL containing "http" is opened as an external link. Any other value is
            // treated as an in-app menu path, and the last used menu is saved before navigating.
            var interactionType = activeEvent.Ticket_url.Contains("http") ? StayInteractionType.External : StayInteractionType.UserMenu;

            builder.OpenElement(92, "a");
            builder.AddAttribute(93, "onclick", new Func<Task>(() => LogUserInteraction(interactionType, string.Empty, AppData.PublicDocumentDto.Id, activeEvent.Ticket_url)));
            builder.OpenElement(95, "div");
            builder.AddAttribute(96, "class", "d-flex");
            builder.AddAttribute(97, "style", "height:100%");
            builder.OpenComponent<MudImage>(99);
            builder.AddComponentParameter(100, "Src", activeEvent.Image_url);
            builder.AddComponentParameter(101, "Fluid", true);
            builder.AddComponentParameter(102, "ObjectFit", ObjectFit.Cover);
            builder.AddComponentParameter(103, "Style", "width: 100%");
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Shows the filtered banners 100px high with no arrows or bullets. Each slide change
        /// reports an impression through OnBannerChanged.
        /// </summary>
        private void RenderMarketingCarousel(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudCarousel<object>>(204);
            builder.AddComponentParameter(205, "Class", "mud-width-full");
            builder.AddComponentParameter(206, "Style", "height: 100px;");
            builder.AddComponentParameter(207, "ShowArrows", false);
            builder.AddComponentParameter(208, "ShowBullets", false);
            builder.AddComponentParameter(209, "EnableSwipeGesture", true);
            builder.AddComponentParameter(210, "AutoCycle", true);
            // The carousel's selected index matches MarketingDisplayDto.Index because slides are
            // emitted in Index order and the indexes run 0 to n-1.
            builder.AddComponentParameter(211, "SelectedIndexChanged", EventCallback.Factory.Create<int>(this, OnBannerChanged));
            builder.AddAttribute(212, "ChildContent", (RenderFragment)(carouselBuilder =>
            {
                foreach (var item in MarketingDto.OrderBy(x => x.Index))
                {
                    carouselBuilder.OpenComponent<MudCarouselItem>(213);
                    carouselBuilder.AddComponentParameter(214, "Transition", Transition.Slide);
                    carouselBuilder.AddComponentParameter(215, "id", item.Id);
                    carouselBuilder.AddAttribute(216, "ChildContent", (RenderFragment)(itemBuilder =>
                    {
                        itemBuilder.OpenElement(217, "a");
                        // Tapping a banner records a click for that banner's id, then follows its
                        // target URL.
                        itemBuilder.AddAttribute(218, "onclick", new Func<Task>(() => LogUserInteraction(StayInteractionType.MarketingLink, string.Empty, item.Id, item.Target_url)));
                        itemBuilder.OpenElement(220, "div");
                        itemBuilder.AddAttribute(221, "class", "d-flex");
                        itemBuilder.AddAttribute(222, "style", "height:100%");
                        itemBuilder.OpenComponent<MudImage>(224);
                        itemBuilder.AddComponentParameter(225, "Src", item.Image_url_1);
                        itemBuilder.AddComponentParameter(226, "Fluid", true);
                        itemBuilder.AddComponentParameter(227, "ObjectFit", ObjectFit.Fill);
                        itemBuilder.AddComponentParameter(228, "Style", "width: 100%");
                        itemBuilder.CloseComponent();
                        itemBuilder.CloseElement();
                        itemBuilder.CloseElement();
                    }));
                    carouselBuilder.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Draws a chapter button in the Events layout. Without a button rule it falls back to the
        /// plain button. With a complete calendar rule it colours the box by the current time.
        /// Otherwise it applies an optional fill colour and an image, a logo or the font icon.
        /// </summary>
        private void RenderChapterButton(RenderTreeBuilder builder, PublishedDocumentPage chapter, string textColor)
        {
            if (!chapter.ApplyButtonRule)
            {
                RenderPlainChapterButton(builder, chapter, textColor);
                return;
            }

            // The calendar branch needs all four date and time values. If any is missing the
            // chapter gets the fill-colour button instead, even when CalendarSpecificButton is
            // set.
            if (chapter.CalendarSpecificButton
                && chapter.CalenderStartTime.HasValue && chapter.CalenderEndTime.HasValue
                && chapter.CalenderStartDate.HasValue && chapter.CalenderEndDate.HasValue)
            {
                string backgroundColor;

                // Dates are compared first and the time window only within the date range, so the
                // window repeats every day. For 1 to 5 June, 09:00 to 17:00: 31 May gives the
                // before colour, 3 June at 08:00 before, 3 June at 12:00 during, 3 June at 18:30
                // after, and 6 June after.
                if (DateTime.Now.Date < chapter.CalenderStartDate)
                {
                    backgroundColor = chapter.CalendarColorBefore;
                }
                else if (DateTime.Now.Date > chapter.CalenderEndDate)
                {
                    backgroundColor = chapter.CalenderColorAfter;
                }
                else
                {
                    var timeOfDay = DateTime.Now.TimeOfDay;

                    if (timeOfDay < chapter.CalenderStartTime)
                        backgroundColor = chapter.CalendarColorBefore;
                    else if (timeOfDay > chapter.CalenderEndTime)
                        backgroundColor = chapter.CalenderColorAfter;
                    else
                        backgroundColor = chapter.CalendarColorDuring;
                }

                builder.OpenElement(126, "div");
                builder.AddAttribute(127, "class", "square-box");
                builder.AddAttribute(128, "style", "background-color: " + backgroundColor);
                builder.OpenElement(130, "div");
                builder.AddAttribute(131, "class", "icon-box");

                RenderChapterIcon(builder, chapter, textColor);

                var startTime = chapter.CalenderStartTime.Value;
                var endTime = chapter.CalenderEndTime.Value;
                // The title is HTML-encoded because the label is inserted as markup so that the br
                // tag works. Times are formatted as hours and minutes, for example "Pool<br>09:00
                // - 17:00".
                var label = $"{System.Net.WebUtility.HtmlEncode(ChapterTitle(chapter))}<br>{startTime.ToString("hh\\:mm")} - {endTime.ToString("hh\\:mm")}";

                // With no colour configured for the current period, the text keeps the stylesheet
                // colour. Otherwise it switches to a contrasting colour.
                if (string.IsNullOrEmpty(backgroundColor))
                {
                    builder.OpenElement(141, "div");
                    builder.AddAttribute(142, "class", "content-box");
                    builder.AddContent(144, (MarkupString)label);
                    builder.CloseElement();
                }
                else
                {
                    // A background whose brightness from ColorGradientUtils is below 0.55 gets
                    // white text, and any other background gets black. ColorTranslator.FromHtml
                    // parses the configured colour string.
                    var contrastColor = ColorTranslator.ToHtml(ColorGradientUtils.getBrightness(ColorTranslator.FromHtml(backgroundColor)) < 0.55 ? System.Drawing.Color.White : System.Drawing.Color.Black);

                    builder.OpenElement(145, "div");
                    builder.AddAttribute(146, "class", "content-box");
                    builder.AddAttribute(147, "style", "color: " + contrastColor);
                    builder.AddContent(149, (MarkupString)label);
                    builder.CloseElement();
                }

                builder.CloseElement();
                builder.CloseElement();
                return;
            }

            // ApplyButtonRule is always true at this point. With no fill colour the style becomes
            // "background-color: " with no value, which CSS ignores, so the box keeps its
            // stylesheet background.
            var fillColor = chapter.ApplyButtonRule && chapter.DisplayButtonFillColor && !string.IsNullOrEmpty(chapter.DisplayButtonFillColorBackground)
                ? chapter.DisplayButtonFillColorBackground
                : "";

            builder.OpenElement(150, "div");
            builder.AddAttribute(151, "class", "square-box");
            builder.AddAttribute(152, "style", "background-color: " + fillColor);
            builder.OpenElement(154, "div");
            builder.AddAttribute(155, "class", "icon-box");

            // The image replaces the icon first, then the logo, then the chapter's font icon as
            // the last choice.
            if (chapter.ReplaceIconWithImage && !string.IsNullOrEmpty(chapter.ImageForIconButton))
            {
                builder.OpenComponent<MudAvatar>(157);
                builder.AddComponentParameter(158, "Size", MudBlazor.Size.Large);
                builder.AddComponentParameter(159, "Color", MudBlazor.Color.Info);
                builder.AddAttribute(160, "ChildContent", (RenderFragment)(avatarBuilder =>
                {
                    avatarBuilder.OpenComponent<MudImage>(161);
                    avatarBuilder.AddComponentParameter(162, "Src", chapter.ImageForIconButton);
                    avatarBuilder.CloseComponent();
                }));
                builder.CloseComponent();
            }
            else if (chapter.DisplayLogo && !string.IsNullOrEmpty(chapter.DisplayLogoUri))
            {
                builder.OpenComponent<MudImage>(163);
                builder.AddComponentParameter(164, "Src", chapter.DisplayLogoUri);
                builder.AddComponentParameter(165, "Fluid", true);
                builder.AddComponentParameter(166, "ObjectFit", ObjectFit.ScaleDown);
                builder.AddComponentParameter(167, "ObjectPosition", ObjectPosition.Center);
                builder.AddComponentParameter(168, "Class", "pa-2");
                builder.CloseComponent();
            }
            else
            {
                RenderChapterIcon(builder, chapter, textColor);
            }

            builder.OpenElement(177, "div");
            builder.AddAttribute(178, "class", "content-box");
            builder.AddContent(180, ChapterTitle(chapter));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// A square box holding the chapter icon and the localized title. It is used by the plain
        /// layout and by buttons that have no button rule.
        /// </summary>
        private void RenderPlainChapterButton(RenderTreeBuilder builder, PublishedDocumentPage chapter, string textColor)
        {
            builder.OpenElement(182, "div");
            builder.AddAttribute(183, "class", "square-box");
            builder.OpenElement(185, "div");
            builder.AddAttribute(186, "class", "icon-box");

            RenderChapterIcon(builder, chapter, textColor);

            builder.OpenElement(196, "div");
            builder.AddAttribute(197, "class", "content-box");
            builder.AddContent(199, ChapterTitle(chapter));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// ChapterIcon is used as the CSS class list of an i element. The document's icon colour
        /// takes precedence, and the text colour is used when that is empty.
        /// </summary>
        private void RenderChapterIcon(RenderTreeBuilder builder, PublishedDocumentPage chapter, string textColor)
        {
            var iconColor = string.IsNullOrEmpty(AppData.PublicDocumentDto.GuideIconColor)
                ? textColor
                : AppData.PublicDocumentDto.GuideIconColor;

            builder.OpenElement(188, "i");
            builder.AddAttribute(189, "class", chapter.ChapterIcon);
            builder.AddAttribute(190, "style", "color: " + iconColor + ";");
            builder.CloseElement();
        }

        /// <summary>
        /// Plain layout: two tiles per row on small screens and three on medium ones, each a
        /// transparent paper holding the plain chapter button.
        /// </summary>
        private void RenderPlainTiles(RenderTreeBuilder builder, string textColor)
        {
            foreach (var chapter in DocumentChapters)
            {
                if (!DisplayResolver.SectionMustBeDisplayed(chapter, AppData.IsBookingLoaded, AppData.BookingInfoDto, CurrentDateTime))
                    continue;

                builder.OpenComponent<MudItem>(246);
                builder.AddComponentParameter(247, "xs", 6);
                builder.AddComponentParameter(248, "md", 4);
                builder.AddAttribute(249, "ChildContent", (RenderFragment)(itemBuilder =>
                {
                    itemBuilder.OpenComponent<MudPaper>(250);
                    itemBuilder.AddComponentParameter(251, "Class", "d-flex align-center flex-column");
                    itemBuilder.AddComponentParameter(252, "Elevation", 0);
                    itemBuilder.AddComponentParameter(253, "Style", "background-color: transparent;");
                    itemBuilder.AddComponentParameter(254, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DisplayChapter(chapter.Id)));
                    itemBuilder.AddAttribute(255, "ChildContent", (RenderFragment)(paperBuilder => RenderPlainChapterButton(paperBuilder, chapter, textColor)));
                    itemBuilder.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// A centred pill holding two icons given as inline SVG path markup and a caption. Clicking
        /// it opens the feedback dialog.
        /// </summary>
        private void RenderRateApp(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(275, "<style>\n.rate-app-container { display: flex; align-items: center; justify-content: center; cursor: pointer; padding: 10px; background-color: transparent; border-radius: 5px; box-shadow: 0px 2px 5px rgba(0, 0, 0, 0.1); max-width: 150px; margin: 10px auto; margin-bottom: 15px; }\n.rate-app-container:hover { background-color: #e2e6ea; }\n</style>\n");
            builder.OpenElement(276, "div");
            builder.AddAttribute(277, "class", "rate-app-container");
            builder.AddAttribute(278, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRateAppClicked));

            builder.OpenComponent<MudIcon>(280);
            builder.AddComponentParameter(281, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M1 21h4V9H1v12zm22-11c0-1.1-.9-2-2-2h-6.31l.95-4.57.03-.32c0-.41-.17-.79-.44-1.06L14.17 1 7.59 7.59C7.22 7.950 7 8.45 7 9v10c0 1.1.9 2 2 2h9c.83 0 1.54-.5 1.84-1.22l3.02-7.05c.09-.23.14-.47.14-.73v-2z\"/>".Replace("7.950 7", "7.95 7 "[..^1] + " 7"[1..]));
            builder.AddComponentParameter(282, "Size", MudBlazor.Size.Small);
            builder.AddComponentParameter(283, "Color", MudBlazor.Color.Primary);
            builder.CloseComponent();
            builder.AddMarkupContent(284, "\n");

            builder.OpenComponent<MudIcon>(285);
            builder.AddComponentParameter(286, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15 3H6c-.83 0-1.54.5-1.84 1.22l-3.02 7.05c-.09.23-.14.47-.14.73v2c0 1.1.9 2 2 2h6.31l-.95 4.57-.03.32c0 .41.17.79.44 1.06L9.83 23l6.59-6.59c.36-.36.58-.86.58-1.41V5c0-1.1-.9-2-2-2zm4 0v12h4V3h-4z\"/>");
            builder.AddComponentParameter(287, "Size", MudBlazor.Size.Small);
            builder.AddComponentParameter(288, "Color", MudBlazor.Color.Primary);
            builder.AddComponentParameter(289, "Class", "ml-1");
            builder.CloseComponent();
            builder.AddMarkupContent(290, "\n");

            builder.OpenComponent<MudText>(291);
            builder.AddComponentParameter(292, "Typo", Typo.caption);
            builder.AddComponentParameter(293, "Class", "ml-2");
            builder.AddAttribute(294, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(295, "Rate our App")));
            builder.CloseComponent();

            builder.CloseElement();
        }

        /// <summary>
        /// Any language other than "en" uses the translated title, with no fallback when the
        /// translation is empty.
        /// </summary>
        private string ChapterTitle(PublishedDocumentPage chapter) => AppData.UserLanguage == "en" ? chapter.Title : chapter.TranslatedTitle;

        #endregion

        /// <summary>
        /// Runs on every parameter update. The brand's JSON is sent as a JSON string body, and the
        /// response is parsed as a DateTime.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            if (AppData.BrandDto is not null && !string.IsNullOrEmpty(AppData.BrandDto.TimeZoneInUse))
            {
                var timezoneResponse = await _httpClient.PostAsJsonAsync("api/TimeZone/GetLocalTime", JsonConvert.SerializeObject(AppData.BrandDto));

                // On a failed request CurrentDateTime keeps its previous value, which is the
                // device clock on first use.
                if (timezoneResponse.IsSuccessStatusCode)
                {
                    CurrentDateTime = JsonConvert.DeserializeObject<DateTime>(await timezoneResponse.Content.ReadAsStringAsync());
                }
            }
        }
        
        /// <summary>
        /// All loading happens once, after the first render, and each step re-renders when it adds
        /// data. The steps run in order, so the marketing request waits for the events request.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // Events are fetched for the Events and Bubble themes, but only the Events layout
                // displays them.
                if (AppData.IsOnline && AppData.PublicDocumentDto.HasEvents)
                    if (AppData.PublicDocumentDto.StayTheme is GuideTheme.Events or GuideTheme.Bubble)
                    {
                        var eventRequest = await _httpClient.GetAsync($"api/Event/Read/Subsidiary/{AppData.PublicDocumentDto.SubsidiaryId}/{AppData.PublicDocumentDto.Id}");
                        if (eventRequest.IsSuccessStatusCode)
                        {
                            var eventPayload = await eventRequest.Content.ReadAsStringAsync();
                            if (!string.IsNullOrEmpty(eventPayload))
                            {
                                ActiveEvents = JsonConvert.DeserializeObject<IEnumerable<EventObjectDto>>(eventPayload);
                                await InvokeAsync(StateHasChanged);
                            }
                        }
                    }

                // Banners load only when the guide carries marketing configuration. Any exception
                // in this block is caught and ignored, which leaves the screen without a banner.
                if (!string.IsNullOrEmpty(AppData.PublicDocumentDto.MarketingJson))
                {
                    try
                    {
                        // Reads the cached portfolio of all marketing banners. The guide's
                        // MarketingJson then selects which of them to show.
                        var repsonse = await _httpClient.PostAsJsonAsync("api/SqlCache/ById", "Marketing_Portfolio");
                        if (repsonse != null)
                        {
                            var repsonseContent = await repsonse.Content.ReadAsStringAsync();
                            if (!string.IsNullOrEmpty(repsonseContent))
                            {
                                var allBanners = JsonConvert.DeserializeObject<IEnumerable<MarketingReadDto>>(repsonseContent);

                                var guideObjects = JsonConvert.DeserializeObject<MarketingDto>(AppData.PublicDocumentDto.MarketingJson);

                                if (guideObjects is not null && guideObjects.MarketingStorageDtos.Any())
                                {
                                    // Keeps portfolio banners whose Id appears among the guide's
                                    // stored marketing ids, in portfolio order. Ids configured in
                                    // the guide that are missing from the portfolio are ignored.
                                    var filteredBanners = allBanners.Where(x => guideObjects.MarketingStorageDtos.Any(p2 => p2.MarketingId == x.Id)).ToList();

                                    if (filteredBanners != null && filteredBanners.Any())
                                    {
                                        HasMarketing = true;

                                        // Assigns indexes 0, 1, 2 in filtered order. The carousel
                                        // uses them for ordering and for mapping the selected
                                        // slide back to a banner.
                                        var id = 0;
                                        foreach (var item in filteredBanners)
                                        {
                                            // The "{{booking_id}}" placeholder in a target URL is
                                            // replaced with the document's Name.
                                            MarketingDto.Add(new MarketingDisplayDto
                                            {
                                                Index = id,
                                                Id = item.Id,
                                                Image_url_1 = item.Image_url_1,
                                                Image_url_2 = item.Image_url_2,
                                                Image_url_3 = item.Image_url_3,
                                                Image_url_4 = item.Image_url_4,
                                                Image_url_5 = item.Image_url_5,
                                                MarketingPackage = item.MarketingPackage,
                                                MarketingType = item.MarketingType,
                                                Name = item.Name,
                                                Target_url = item.Target_url.Replace("{{booking_id}}", AppData.PublicDocumentDto.Name)
                                            });

                                            id = id + 1;
                                        }

                                        await InvokeAsync(StateHasChanged);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e) { } 
                }

                // Re-renders once a minute so that the calendar button colours and the time-based
                // checks keep up with the clock. The loop keeps this method running for the
                // component's lifetime, and the timer is disposed when the method returns.
                using var timer = new PeriodicTimer(TimeSpan.FromSeconds(60));

                // Cancellation is checked before each wait, so after Dispose the loop ends once
                // the pending tick completes.
                while (!_timerCancellationToken.IsCancellationRequested && await timer.WaitForNextTickAsync())
                {
                    await InvokeAsync(StateHasChanged);
                }
            }
        }

        /// <summary>
        /// Shared between the refresh loop, which reads it, and Dispose, which cancels it.
        /// </summary>
        private readonly CancellationTokenSource _timerCancellationToken = new();

        public void Dispose()
        {
            _timerCancellationToken.Cancel();
            _timerCancellationToken.Dispose();

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Collects every img tag in the chapter content, rewritten with the localized title as alt
        /// text and with style attributes removed. Callers use only the first entry, and an empty
        /// list means the chapter has no image.
        /// </summary>
        private List<string> GetImagesInHTMLString(PublishedDocumentPage document)
        {
            List<string> images = [];

            // [^>]* stops at the first ">", so each match is a single tag ending in exactly one
            // ">".
            Regex tachmentregex = new("<(img)\\b[^>]*>", RegexOptions.IgnoreCase);

            MatchCollection matchesImgTag = tachmentregex.Matches(document.Content);

            for (int i = 0, l = matchesImgTag.Count; i < l; ++i)
            {
                string title = "alt=\"" + System.Net.WebUtility.HtmlEncode(document.Title) + "\">";
                if (AppData.UserLanguage != "en") title = "alt=\"" + System.Net.WebUtility.HtmlEncode(document.TranslatedTitle) + "\">";

                // Replacing that ">" appends the alt attribute. For example, <img src="a.jpg"
                // style="width:50%"> with title Pool becomes <img src="a.jpg"
                // style="width:50%"alt="Pool">.
                var contentWithImage = matchesImgTag[i].Value.Replace(">", title);
                // The lazy match removes each style attribute up to its closing quote. The example
                // above becomes <img src="a.jpg" alt="Pool">, leaving sizing to the layout's CSS.
                var s = Regex.Replace(contentWithImage, "(style=\".+?\")", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);

                images.Add(s);
            }

            return images;
        }

        #region Methods

        /// <summary>
        /// Records the guide URI as the previous page and the chapter URI as the current one before
        /// navigating, without forcing a reload.
        /// </summary>
        private async Task DisplayChapter(Guid chapterId)
        {
            AppData.PreviousURI = $"/{AppData.BrandId}/{AppData.PublicDocumentDto.Id}/g";
            AppData.CurrentURI = $"/{AppData.BrandId}/{AppData.PublicDocumentDto.Id}/{chapterId}/v";
            NavigationManager.NavigateTo(AppData.CurrentURI, false);
        }

        /// <summary>
        /// Routes a tap on an event or banner by type. The target argument is not read.
        /// </summary>
        private async Task LogUserInteraction(StayInteractionType type, string target, Guid id, string url)
        {
            switch (type)
            {
                case StayInteractionType.UserMenu:
                    await SwitchUserMenu(url);
                    break;
                case StayInteractionType.External:
                    NavigationManager.NavigateTo(url, false);
                    break;
                case StayInteractionType.MarketingLink:
                    // The finally block makes the navigation happen even when recording the click
                    // throws. The exception still propagates after the navigation.
                    try
                    {
                        await _httpClient.PostAsJsonAsync("api/marketing/click", System.Text.Json.JsonSerializer.Serialize(id));
                    }
                    finally
                    {
                        NavigationManager.NavigateTo(url, false);
                    }
                    break;
            }
        }

        /// <summary>
        /// Saves the menu URI before navigating so that the storage call finishes first.
        /// </summary>
        private async Task SwitchUserMenu(string url)
        {
            #region SavePageNr

            // The stored URI is built from the brand and document ids, not from the url being
            // opened.
            await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/h");

            #endregion

            NavigationManager.NavigateTo($"{url}", false);
        }

        /// <summary>
        /// Passes a lowercase storage key made from the document id, together with the URI, to the
        /// page's SaveLastUsedUserMenu script function. A failure is reported to the error-logging
        /// endpoint instead of being thrown.
        /// </summary>
        private async Task StoreLastUsedUserMenu(string MenuUri)
        {
            try
            {
                await _jsRuntime.InvokeVoidAsync("SaveLastUsedUserMenu", $"FendarelStayUserMenu_{AppData.PublicDocumentDto.Id}".ToLower(), MenuUri);
            }
            catch (Exception e)
            {
                // The inner exception's message is preferred when there is one. The location label
                // and IP info go with the report.
                var message = new PwaExceptionMessage
                {
                    Location = "StayPmsGuestPreLoadBooking.razor",
                    Message = e.InnerException == null ? e.Message : e.InnerException.Message,
                    IPInfoDto = AppData.IPInfo
                };
                // The browser name comes from the page's DetectBrowser script function before the
                // report is posted.
                message.ClientBrowser = await _jsRuntime.InvokeAsync<string>("DetectBrowser");

                await _httpClient.PostAsJsonAsync("api/ErrorLogging", System.Text.Json.JsonSerializer.Serialize(message));
            }
        }

        #endregion

        /// <summary>
        /// Called whenever the marketing carousel's selected slide changes. It finds the banner
        /// whose Index equals the new position, for example 1 for the second slide, and records an
        /// impression for it.
        /// </summary>
        private async Task OnBannerChanged(int Index)
        {
            var bannerAd = MarketingDto.First(x => x.Index == Index);
            if (bannerAd is not null)
            {
                await _httpClient.PostAsJsonAsync("api/marketing/impression", System.Text.Json.JsonSerializer.Serialize(bannerAd.Id));
            }
        }

        /// <summary>
        /// Opens the guest feedback dialog centred, at medium width and without a header. Escape
        /// and the close button dismiss it, but a backdrop click does not. The method waits for the
        /// dialog to close.
        /// </summary>
        private async Task OnRateAppClicked()
        {
            var options = new DialogOptions
            {
                CloseButton = true,
                MaxWidth = MaxWidth.Medium,
                CloseOnEscapeKey = true,
                NoHeader = true,
                Position = DialogPosition.Center,
                BackdropClick = false
            };

            var dialogOptions = DialogService.Show<GuestFeedbackDialog>("Feedback", options);
            var result = await dialogOptions.Result;

            if (result.Canceled)
                return;
        }
    }
}
