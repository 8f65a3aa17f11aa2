#region Usings

using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Fendarel.App.Pwa.v2.Client.Pages.Stay.Dialog;
using Fendarel.App.Pwa.v2.Client.Utils;
using Fendarel.App.Pwa.v2.Shared.Classes;
using Fendarel.App.Pwa.v2.Shared.Classes.Base;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.Documents;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.Documents.AuthorizedViewers;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.EventLogs;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.Map;
using Fendarel.App.Pwa.v2.Shared.Classes.Params;
using Fendarel.App.Pwa.v2.Shared.Classes.ServiceBus;
using Fendarel.App.Pwa.v2.Shared.Classes.Stay;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Fendarel.App.Pwa.v2.Shared.Utils;
using PSC.Blazor.Components.BrowserDetect;
using JsonSerializer = System.Text.Json.JsonSerializer;

#endregion


namespace Fendarel.App.Pwa.v2.Client.Pages.Gallery;

public class FendarelGalleryClass : ComponentBase
{
    #region Private Injections

    [Inject] private HttpClient _httpClient { get; set; }

    [Inject] private IJSRuntime _jsRuntime { get; set; }

    [Inject] private NavigationManager _navManager { get; set; }

    [Inject] private IDialogService DialogService { get; set; }

    #endregion

    #region Parameters

    [Parameter] public string DocumentId { get; set; }

    [Parameter] public string ViewerName { get; set; }

    [Parameter] public string PreviewCode { get; set; }

    [Parameter] public string ViewerEmail { get; set; }

    [Parameter] public string ChapterId { get; set; }

    [Parameter] public string PageId { get; set; }

    #endregion

    #region Protected Variables

    protected PublicDocumentDto Document { get; set; }

    protected PublishedDocumentPage SelectedPage { get; set; }

    protected GalleryMenu SectionToDisplay { get; set; }

    private IPInfoDto IPInfo { get; set; }

    protected Guid AuthorizedViewerId { get; set; }

    protected Guid GalleryToDisplay { get; set; }

    protected bool IsLoading { get; set; }

    protected bool FailedToLoad { get; set; }

    protected bool ChallengeVisible { get; set; }

    #region Screen Variables

    protected bool isExtraSmall { get; set; }

    protected bool isSmall { get; set; }

    protected bool isMedium { get; set; }

    protected bool isLarge { get; set; }

    protected bool isExtraLarge { get; set; }

    protected bool IsOnline { get; set; }

    #endregion

    #region Url Informations

    protected string DocumentProfileUrl { get; private set; }

    protected string InfoProfileUrl { get; private set; }

    #endregion

    #region Navigation Objects

    protected bool DrawerExpanded { get; set; } = true;

    protected IEnumerable<object> SelectedItems { get; set; } = new List<object>();

    #endregion

    #region Dynamic Features

    protected string PersonalizedName { get; set; } = string.Empty;

    protected string PersonalizedEmail { get; set; } = string.Empty;

    #endregion

    #region Layout Variables

    protected string IconColor { get; set; } =
        string.Format("color: {0}; padding-left: {1}; padding-right: {2}", "#594ae2ff", "20px", "20px");

    protected string IconHoverColor { get; set; } =
        string.Format("color: {0}; padding-left: {1}; padding-right: {2}", "#594ae2ff", "20px", "20px");

    protected string FooterBackgroundColor { get; set; } = string.Format("background: {0}", "#4d4d4f");

    protected string FooterIconColor { get; set; } = "color: whitesmoke;";

    #endregion

    #region Browser Info

    protected string ClientBrowser { get; set; }

    #endregion

    #region Security

    protected bool SecurityVerified { get; set; }

    protected bool ChallengeVerified { get; set; }

    protected string PinCode { get; set; }

    protected bool RequestingEmail { get; set; } = true;

    protected string EmailAddress { get; set; }

    protected bool EmailRequestSend { get; set; }

    protected string ChallengeCode { get; set; }

    protected string ChallengeCodeLabel { get; set; }

    protected string WindowHeight { get; set; } = "350px";

    protected bool RequirePinCode { get; set; } = true;

    #endregion

    #endregion

    #region Component Methods

    protected override async Task OnInitializedAsync()
    {
        IsLoading = true;
        FailedToLoad = false;
        DrawerExpanded = true;
        AuthorizedViewerId = Guid.Empty;
        await InvokeAsync(StateHasChanged);

        await DefineFendarelHelperAsync();
        await GetClientAddressAsync();
        await GetClientBrowserAsync();

        await InvokeAsync(StateHasChanged);
        
        if (string.IsNullOrEmpty(DocumentId))
        {
            FailedToLoad = true;
            IsLoading = false;
            await InvokeAsync(StateHasChanged);
            return;
        }

        if (IsOnline)
        {
            if (string.IsNullOrEmpty(PreviewCode))
                await GetPublishedDocumentAsync();
            else
                await GetPublishedPreviewDocumentAsync();

            await StorePublishedDocumentLocallyAsync();
        }
        else
        {
            await GetPublishedDocumentLocallyAsync();
        }
        
        if (Document == null)
        {
            FailedToLoad = true;
            SecurityVerified = false;
            IsLoading = false;
            await InvokeAsync(StateHasChanged);
            return;
        }
        
        //Personalized Experience
        if (!string.IsNullOrEmpty(ViewerName))
            PersonalizedName = EncryptionUtils.ConvertHexToString(ViewerName, Encoding.Unicode);

        if (!string.IsNullOrEmpty(ViewerEmail))
            PersonalizedEmail = EncryptionUtils.ConvertHexToString(ViewerEmail, Encoding.Unicode);

        GuideInfoDto guideInfoDto = Utils.GalleryInfoUtils.GetGalleryInfoUrls(_navManager.BaseUri, DocumentId,
            Document.PreviewCode, Document.InPreview);

        if (guideInfoDto != null)
        {
            DocumentProfileUrl = guideInfoDto.DocumentProfileUrl;
            InfoProfileUrl = guideInfoDto.InfoProfileUrl;
        }

        //Security

        switch (Document.SecurityType)
        {
            case SecurityType.None:
                SecurityVerified = true;
                ChallengeVerified = true;
                break;
            case SecurityType.NoAuth:
                WindowHeight = "200px";
                ChallengeVerified = true;
                ChallengeVisible = !SecurityVerified;
                break;
            case SecurityType.Email:
                WindowHeight = "400px";
                if (SecurityVerified && ChallengeVerified)
                    ChallengeVisible = false;
                else
                    ChallengeVisible = true;
                    
                ChallengeCodeLabel =
                    "You will shortly receive an email. This email contains a challenge code which you need to enter exactly as shown below.";
                break;
            case SecurityType.AuthorizedEmail:
                WindowHeight = "400px";
                if (SecurityVerified && ChallengeVerified)
                    ChallengeVisible = false;
                else
                    ChallengeVisible = true;
                    
                ChallengeCodeLabel =
                    "Provided you are on the authorized user list, you will shortly receive an email. This email contains a challenge code which you need to enter exactly as shown below.";
                break;
        }
        
        //Init
        if (string.IsNullOrEmpty(ChapterId))
            SelectedPage =
                Document.Pages.OrderBy(x => x.Sequence).FirstOrDefault(x => !x.ParentId.HasValue);
        else
        {
            SelectedPage = Document.Pages.OrderBy(x => x.Sequence)
                .FirstOrDefault(x => x.Id == Guid.Parse(ChapterId));

            await OnSelectPageAsync(SelectedPage).ConfigureAwait(false);
        }

        SelectedItems = new List<PublishedDocumentPage> { SelectedPage };
        
        try
        {
            IPInfo = await _jsRuntime.InvokeAsync<IPInfoDto>("GetClientAddress");
        }
        catch (Exception e)
        {
            //ignored
        }

        await GenerateDynamicManifestAsync();
        
        IsLoading = false;
        await InvokeAsync(StateHasChanged);

        if (Document.SecurityType == SecurityType.None)
            await LogEventAsync(string.Empty, DocsEventTrackingType.BrowserIP);
    }

    protected override async Task OnParametersSetAsync()
    {
        if (Document != null && (!SecurityVerified || !ChallengeVerified))
            await OpenChallengeDialog();

        if (string.IsNullOrEmpty(PageId))
            PageId = "home";
    }

    protected async Task LogEventAsync(string message, DocsEventTrackingType eventType)
    {
        if (IPInfo == null || Document == null)
            return;

        if (eventType == DocsEventTrackingType.PageView && SelectedPage == null)
            return;

        try
        {
            DocsEventTrackingServiceBusBody body = new DocsEventTrackingServiceBusBody()
            {
                DocumentId = Document.Id,
                ChapterId = SelectedPage == null ? Guid.Empty : SelectedPage.Id,
                EventDate = DateTime.Now,
                EventType = eventType,
                Message = message,
                AuthorizedViewerId = AuthorizedViewerId == Guid.Empty ? null : AuthorizedViewerId,
                SqlCacheId = Document.SqlCacheId,
                TrackingInfo = JsonSerializer.Serialize(IPInfo)
            };
            
            await _httpClient.PostAsJsonAsync("api/DocsEventLogs", JsonConvert.SerializeObject(body));
        }
        catch (Exception e)
        {
            await LogExceptionAsync(e, "Fendarel.App.Client.Pages.Gallery.MainClass.LogEventAsync");
        }
    }

    protected async Task OnSelectPageAsync(PublishedDocumentPage page)
    {
        if (page == null)
            return;

        IsLoading = true;
        await InvokeAsync(StateHasChanged);

        SelectedPage = page;

        IsLoading = false;
        await InvokeAsync(StateHasChanged);

        await LogEventAsync("", DocsEventTrackingType.PageView);
    }

    protected string DetermineWindowClassFromScreenSize()
    {
        if (this.isExtraSmall || this.isSmall) return "300px";
        if (this.isMedium) return "400px";
        if (this.isLarge || this.isExtraLarge) return "500px";
        return "450px";
    }

    protected string DetermineDrawerWidthFromScreenSize()
    {
        if (this.isExtraSmall || this.isSmall) return "500px";
        if (this.isMedium) return "400px";
        if (this.isLarge || this.isExtraLarge) return "450px";
        return "450px";
    }
    
    protected string DetermineTextClassFromScreenSize()
    {
        if (this.isExtraSmall || this.isSmall) return "font-size:2vw; padding-top:5px;";
        if (this.isMedium) return "font-size:1.5vw; padding-top:5px;";
        if (this.isLarge || this.isExtraLarge) return "font-size:1.25vw; padding-top:5px;";
        return "450px";
    }
    
    protected string DetermineButtonSizeFromScreenSize()
    {
        if (this.isExtraSmall || this.isSmall) return "small-button";
        if (this.isMedium) return "medium-button";
        if (this.isLarge || this.isExtraLarge) return "large-button";
        return "medium-button";
    }

    #endregion

    #region Main Methods

    private async Task LogExceptionAsync(string errorMessage)
    {
        try
        {
            PwaExceptionMessage log = new PwaExceptionMessage()
            {
                Location = "Client Console",
                Message = errorMessage,
                IPInfoDto = IPInfo,
                ClientBrowser = ClientBrowser
            };

            await _httpClient.PostAsJsonAsync("api/ErrorLogging", JsonSerializer.Serialize(log));
        }
        catch (Exception e)
        {
            //ignored
        }
    }

    private async Task GenerateDynamicManifestAsync()
    {
        if (Document == null)
            return;

        try
        {
            SiteManifestInfoDto body = new SiteManifestInfoDto()
            {
                SiteName = Document.Name,
                ShortName = Document.Name,
                StartUrl =
                    $"{_navManager.BaseUri}gallery/showcase/{Document.Id}",
                BrandLogo = Document.BrandingLogo,
                BaseUrl = _navManager.BaseUri.Replace("/", "")
            };

            HttpResponseMessage response =
                await _httpClient.PostAsJsonAsync("api/Public/SiteManifest", JsonConvert.SerializeObject(body));

            if (response?.Content == null)
                return;

            string manifest = await response.Content.ReadAsStringAsync();

            if (string.IsNullOrEmpty(manifest))
                return;

            await _jsRuntime.InvokeVoidAsync("RegisterManifest", manifest, string.Empty);
        }
        catch (Exception e)
        {
            await LogExceptionAsync(e, "Fendarel.App.Client.Pages.Gallery.MainClass.GenerateDynamicManifestAsync");
        }
    }

    private async Task GetPublishedDocumentAsync()
    {
        try
        {
            HttpResponseMessage sqlCache =
                await _httpClient.PostAsJsonAsync("api/SqlCache/ById", $"PublishedDocument_{DocumentId}");

            if (sqlCache == null)
            {
                Document = null;
            }
            else
            {
                string sqlCacheValue = await sqlCache.Content.ReadAsStringAsync();
                if (string.IsNullOrEmpty(sqlCacheValue))
                    Document = null;
                else
                    Document = JsonConvert.DeserializeObject<PublicDocumentDto>(sqlCacheValue);
            }

            if (Document == null)
                return;

            if (!string.IsNullOrEmpty(Document.IconColor))
                IconColor = string.Format("color: {0}", Document.IconColor);

            if (!string.IsNullOrEmpty(Document.IconHoverColor))
                IconHoverColor = string.Format("color: {0}", Document.IconHoverColor);

            if (!string.IsNullOrEmpty(Document.BarColor))
                FooterBackgroundColor = string.Format("background: {0}", Document.BarColor);

            if (!string.IsNullOrEmpty(Document.BarIconColor))
                FooterIconColor = string.Format("color: {0}", Document.BarIconColor);

            if (Document.PublicInteraction == null)
                Document.PublicInteraction = new PublicInteractionDto()
                {
                    Id = Guid.NewGuid(),
                    HasInteractions = false,
                    Interactions = new List<DocumentInteractionReadDto>()
                };
        }
        catch (Exception ex)
        {
            await LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.MainClass.GetPublishedDocumentAsync");

            FailedToLoad = true;
            IsLoading = false;
            SecurityVerified = false;
            await InvokeAsync(StateHasChanged);
        }
    }
    
    private async Task GetPublishedPreviewDocumentAsync()
    {
        try
        {
            HttpResponseMessage sqlCache =
                await _httpClient.PostAsJsonAsync("api/SqlCache/ById", $"PublishedDocument_{DocumentId}_{PreviewCode}");

            if (sqlCache == null)
            {
                Document = null;
                return;
            }

            string sqlCacheValue = await sqlCache.Content.ReadAsStringAsync();
            if (string.IsNullOrEmpty(sqlCacheValue))
            {
                Document = null;
                return;
            }

            Document = JsonConvert.DeserializeObject<PublicDocumentDto>(sqlCacheValue);
        }
        catch (Exception ex)
        {
            await LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.MainClass.GetPublishedPreviewDocumentAsync");

            FailedToLoad = true;
            IsLoading = false;
            SecurityVerified = false;
            await InvokeAsync(StateHasChanged);
        }
    }

    private async Task<AuthorizedViewerTokenDto> GetViewTokenAsync()
    {
        try
        {
            HttpResponseMessage sqlCache =
                await _httpClient.PostAsJsonAsync("api/SqlCache/ById",
                    $"DocumentToken_{Document.Id}_{EmailAddress}");

            if (sqlCache == null)
                return null;

            string sqlCacheValue = await sqlCache.Content.ReadAsStringAsync();

            if (string.IsNullOrEmpty(sqlCacheValue))
                return null;

            return JsonConvert.DeserializeObject<AuthorizedViewerTokenDto>(sqlCacheValue);
        }
        catch (Exception e)
        {
            await LogExceptionAsync(e, "Fendarel.App.Client.Pages.Gallery.MainClass.GetViewTokenAsync");
            return null;
        }
    }

    private async Task LogExceptionAsync(Exception ex, string location)
    {
        try
        {
            PwaExceptionMessage log = new PwaExceptionMessage()
            {
                Location = location,
                Message = ex.InnerException == null ? ex.Message : ex.InnerException.Message
            };

            await _httpClient.PostAsJsonAsync("api/ErrorLogging", JsonSerializer.Serialize(log));
        }
        catch (Exception e)
        {
            //ignored
        }
    }

    #region Dialog Methods

    protected async Task OpenChallengeDialog()
    {
        DialogParameters parameters = new DialogParameters
        {
            ["SecurityType"] = Document.SecurityType,
            ["Document"] = Document,
            ["IPInfo"] = IPInfo,
            ["SelectedPage"] = SelectedPage,
            ["AuthorizedViewerId"] = AuthorizedViewerId
        };
        
        DialogOptions options = new DialogOptions {CloseButton = true, MaxWidth = MaxWidth.ExtraSmall};

        DialogResult result = await DialogService.Show<ChallengeDialog>("Delete Server", parameters, options).Result;

        if (!result.Canceled)
        {
            Guid.TryParse(result.Data.ToString(), out Guid id);
            this.ChallengeVerified = this.SecurityVerified = true;
            await InvokeAsync(StateHasChanged);
            return;
        }
    }

    #endregion

    private async Task DefineFendarelHelperAsync()
    {
        try
        {
            var thisReference = DotNetObjectReference.Create(this);
            bool result = await _jsRuntime.InvokeAsync<bool>("SetFendarelDotnetInstance", thisReference);

            this.IsOnline = result;
        }
        catch (Exception e)
        {
            await LogExceptionAsync(e, "Fendarel.App.Client.Pages.Gallery.FendarelStayClass.DefineFendarelHelperAsync");
        }
    }

    private async Task GetClientAddressAsync()
    {
        try
        {
            this.IPInfo = await _jsRuntime.InvokeAsync<IPInfoDto>("GetClientAddress");
        }
        catch (Exception e)
        {
            await LogExceptionAsync(e, "Fendarel.App.Client.Pages.Gallery.FendarelStayClass.GetClientAddressAsync");
        }
    }

    private async Task GetClientBrowserAsync()
    {
        try
        {
            string result = await _jsRuntime.InvokeAsync<string>("DetectBrowser");

            this.ClientBrowser = result;
        }
        catch (Exception e)
        {
            await LogExceptionAsync(e, "Fendarel.App.Client.Pages.Gallery.FendarelStayClass.GetClientBrowserAsync");
            ClientBrowser = "unknown";
        }
    }

    private async Task StorePublishedDocumentLocallyAsync()
    {
        try
        {
            if (Document == null)
                return;

            await _jsRuntime.InvokeVoidAsync("SavePublishedDocument", $"PublishedDocument_{DocumentId}",
                JsonConvert.SerializeObject(Document));
        }
        catch (Exception e)
        {
            await LogExceptionAsync(e, "Fendarel.App.Client.Pages.Gallery.FendarelStayClass.StorePublishedDocumentLocallyAsync");
        }
    }

    private async Task GetPublishedDocumentLocallyAsync()
    {
        try
        {
            string localDocument = await _jsRuntime.InvokeAsync<string>("GetPublishedDocument",
                $"PublishedDocument_{DocumentId}");

            if (string.IsNullOrEmpty(localDocument))
            {
                Document = new PublicDocumentDto();
                return;
            }

            Document = JsonConvert.DeserializeObject<PublicDocumentDto>(localDocument);
            
            if (Document == null)
                Document = new PublicDocumentDto();
        }
        catch (Exception e)
        {
            await LogExceptionAsync(e, "Fendarel.App.Client.Pages.Gallery.FendarelStayClass.GetPublishedDocumentLocallyAsync");
        }
    }

    #endregion

    #region JSInterop Methods

    [JSInvokable]
    public async Task ChangeOnlineStatusAsync(bool status)
    {
        this.IsOnline = status;
        await InvokeAsync(StateHasChanged);
    }

    [JSInvokable]
    public async Task NotifyConsoleErrorsAsync(string error)
    {
        await LogExceptionAsync(error);
    }

    #endregion

    protected async Task SetSelectedMenu(GalleryMenu menu)
    {
        this.SectionToDisplay = menu;
        await InvokeAsync(StateHasChanged);
    }

    protected async Task SetSelectedGallery(Guid id)
    {
        this.SectionToDisplay = GalleryMenu.Showcase;
        this.GalleryToDisplay = id;
        await InvokeAsync(StateHasChanged);
    }

    public static class WindowBreakPoints
    {
        public static string ExtraSmall => "(max-width: 480px)";
        public static string Small => "(max-width: 767px)";
        public static string Medium => "(max-width: 1023px)";
        public static string Large => "(max-width: 1199px)";
        public static string ExtraLarge => "(min-width: 1200px)";
    }
}
