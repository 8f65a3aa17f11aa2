/*
 * Shows the images of one published gallery page for an anonymous visitor and opens them in a
 * full-screen StayShowcaseImage dialog. When parameters arrive, it either sends the visitor to the
 * document's root route (no document loaded yet) or picks the gallery by parsing GalleryId as a
 * Guid. The resolved GalleryToView is later handed to the dialog, so it must be set before an
 * image is opened.
 */
#nullable disable
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Client.Shared;
using Fendarel.App.Pwa.v2.Shared.Classes.Base;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using Fendarel.App.Pwa.v2.Shared.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Fendarel.App.Pwa.v2.Client.Pages.Documents.Showcase;

[AllowAnonymous]
[Layout(typeof(FendarelStayLayout))]
[Route("/{BrandId}/{DocumentId}/{GalleryId}/s")]
public partial class StayShowcaseInfo
{
    /// <summary>
    /// CarouselWidth checks Small first, then Medium, then Large; with none of them set the width
    /// is 40.
    /// </summary>
    bool XSmall, Small, Medium, Large;

    [Inject]
    protected IDialogService DialogService { get; set; } = default!;

    [Inject]
    private AppData AppData { get; set; } = default!;
    [Inject]
    public NavigationManager NavigationManager { get; set; } = default!;

    [Parameter]
    public string BrandId { get; set; } = default!;
    [Parameter]
    public string DocumentId { get; set; } = default!;
    [Parameter]
    public string GalleryId { get; set; } = default!;

    private bool IsLoading { get; set; } = true;

    private IEnumerable<PublishedGalleryImage> GalleryToView { get; set; } = [];

    #region Private methods

    protected override async Task OnParametersSetAsync()
    {
        AppData.ShowingContent = true;

        // Without a loaded document the visitor goes to the document's root route with StayMenu
        // reset to Home, and GalleryToView stays empty.
        if (!AppData.IsDocumentLoaded)
        {
            AppData.RedirectToPage = true;
            AppData.StayMenu = StayMenu.Home;
            NavigationManager.NavigateTo($"/{BrandId}/{DocumentId}", false);
        }
        else if (GalleryId != null)
        {
            // A GalleryId that is not a Guid, or matches no published gallery page, yields an
            // empty sequence rather than null, so later enumeration needs no null check.
            GalleryToView = Guid.TryParse(GalleryId, out var galleryId)
                ? AppData.PublicDocumentDto.PublishedGalleryPages.FirstOrDefault(x => x.Id == galleryId)?.PublishedGalleryImages ?? Enumerable.Empty<PublishedGalleryImage>()
                : Enumerable.Empty<PublishedGalleryImage>();
        }

        // IsLoading is cleared on every path, including the redirect.
        IsLoading = false;
        await InvokeAsync(StateHasChanged);
    }
    /// <summary>
    /// For example, Small true gives 80 whatever the other flags are; only Large set, or no flag
    /// set, gives 40.
    /// </summary>
    protected int CarouselWidth => Small ? 80 : Medium ? 60 : Large ? 40 : 40;


    /// <summary>
    /// For example, "Beachfront" with maxLength 5 gives "Beach…"; a null value compares false
    /// through ?. and is returned as null.
    /// </summary>
    protected string Truncate(string value, int maxLength, string truncationSuffix = "…") =>
        value?.Length > maxLength
            ? value.Substring(0, maxLength) + truncationSuffix
            : value;

    /// <summary>
    /// Opens a single image: the header becomes the dialog title, and the dialog keeps its header
    /// and close button.
    /// </summary>
    protected async Task OnDisplayImage(string imageHeader, string imageDescription, string imageUri)
    {
        var parameters = new DialogParameters();
        parameters.Add("ImageUri", imageUri);
        parameters.Add("ImageDescription", imageDescription);

        var options = new DialogOptions
        {
            CloseButton = true,
            CloseOnEscapeKey = true,
            FullScreen = true,
            FullWidth = true,
            Position = DialogPosition.Center,
            NoHeader = false
        };

        DialogService.Show<StayShowcaseImage>(imageHeader, parameters, options);
    }

    /// <summary>
    /// Passes the whole gallery plus the chosen image's Id, so the dialog can move between images;
    /// it shows no header or close button, leaving Escape to close it.
    /// </summary>
    protected async Task OnDisplayImage(Guid imageId)
    {
        var parameters = new DialogParameters();
        parameters.Add("GalleryToView", GalleryToView);
        parameters.Add("ImageToView", imageId);

        var options = new DialogOptions
        {
            CloseButton = false,
            CloseOnEscapeKey = true,
            FullScreen = true,
            FullWidth = true,
            Position = DialogPosition.Center,
            NoHeader = true
        };

        DialogService.Show<StayShowcaseImage>("Image View", parameters, options);
    }

    protected async Task OnSwipe(SwipeEventArgs args, Guid imageId)
    {
        // Only a right-to-left swipe opens the viewer; a left-to-right swipe and other directions
        // do nothing.
        switch (args.SwipeDirection)
        {
            case SwipeDirection.LeftToRight:
                break;
            case SwipeDirection.RightToLeft:
                await OnDisplayImage(imageId);
                break;

        }
    }
    #endregion
}
