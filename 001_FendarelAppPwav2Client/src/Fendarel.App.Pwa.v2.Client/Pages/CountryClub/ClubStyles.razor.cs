/*
 * Emits one fixed, global stylesheet for the club pages as raw markup. It covers the page frame
 * classes (header, content, footer) and the sizes of the map container ids that ClubPlaces
 * renders.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Fendarel.App.Pwa.v2.Client.Pages.CountryClub
{
    public class ClubStyles : ComponentBase
    {
        /// <summary>
        /// These rules are global, not scoped. #container gives the map area a fixed 500px height
        /// with flex layout, and #map grows to fill it; both match ids that ClubPlaces emits.
        /// .content caps the main area at 85vh. ClubPlaces adds its own .outer-wrapper background
        /// rules, while this sheet sets only its size.
        /// </summary>
        private const string StyleMarkup = @"<style>
    * {
        margin: 0;
        padding: 0;
    }

    .outer-wrapper {
        width: 100%;
        min-height: 100%;
    }

    .wrapper {
        margin: 0 auto;
        max-width: 1280px;
        height: 100vh;
    }

    .scroll-wrap {
        top: 5px;
        bottom: 0;
    }

    /*-------------------------------HEADER*/
    .header-main {
        height: 2px;
        display: block;
        position: fixed;
        top: 0px;
        right: 0px;
        left: 0;
        z-index: 9999;
    }

    /*------------------------------CONTENT*/
    .content {
        padding-bottom: 10%;
        line-height: 1.5rem;
        padding-top: 1rem;
        color: #424242;
        width: 100%;
        min-height: 85vh;
        max-height: 85vh;
    }

    /*------------------------------CONTENT*/
    .viewcontent {
        /* padding-bottom: 10%; */
        /* line-height: 1.5rem; */
        /* padding-top: 1rem; */
        /* margin-top: 10px!important; */
        color: #424242;
        border: solid;
        min-height: 85vh;
        max-width: 100vw;
        margin: 0.25rem;
        border-color: #e13c27;
        border-radius: 25px;
        border-width: 1px;
        max-height: 85vh;
        overflow-y: scroll;
        -ms-overflow-style: none;
        scrollbar-width: none;
        overflow-x: hidden;
    }

    /*-------------------------------FOOTER*/
    .main-footer {
        /*background-color: #4d4d4f;*/
        background-size: auto 100%;
        position: fixed;
        bottom: 0px;
        left: 0;
        right: 0;
        height: 70px;
        padding-top: 10px;
    }

    html,
    body {
        height: 100%;
        margin: 0;
        padding: 0;
        max-width: 100%;
        overflow-x: hidden;
    }

    #container {
        height: 500px;
        width: 100%;
        display: flex;
    }

    #map {
        flex-basis: 0;
        flex-grow: 4;
        height: 100%;
    }

    h2 {
        font-size: 1.5rem;
        margin: 0 0 5px 0;
        flex-grow: 0;
    }

    .mud-expand-panel-content ul {
        padding-left: 20px!important;
    }

    ul {
        list-style: disc;
    }

    .mud-expand-panel-content iframe {
        height: 70vh !important;
    }

    .mud-grid-item img {
        width: 100%;
    }
</style>";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // AddMarkupContent inserts the string as raw HTML without escaping. Because the string
            // is a constant, every render produces the same single frame, so a re-render changes
            // nothing.
            builder.AddMarkupContent(0, StyleMarkup);
        }
    }
}
