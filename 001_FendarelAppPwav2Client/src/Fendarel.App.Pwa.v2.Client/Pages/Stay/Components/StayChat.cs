#pragma warning disable 1591
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using Fendarel.App.Pwa.v2.Shared.Classes.SignalR;
using Fendarel.App.Pwa.v2.Shared.Collections;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Components
{
    [global::Microsoft.AspNetCore.Authorization.AllowAnonymous]
    [Microsoft.AspNetCore.Components.LayoutAttribute(typeof(Fendarel.App.Pwa.v2.Client.Shared.FendarelStayLayout))]
    [Microsoft.AspNetCore.Components.RouteAttribute("/{BrandId}/{DocumentId}/chat")]
    public class StayChat : Microsoft.AspNetCore.Components.ComponentBase, IDisposable
    {
        #pragma warning disable 1998
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "style");
            __builder.AddMarkupContent(1, "\r\n    .outer-wrapper {\r\n        width: 100%;\r\n        min-height: 100%;\r\n        background-image: none!important;\r\n        background-color: ");
            __builder.AddContent(2, WallpaperColor);
            __builder.AddMarkupContent(3, "!important;\r\n        background-repeat: no-repeat;\r\n        background-size: cover;\r\n        background-position: center;\r\n    }\r\n");
            __builder.CloseElement();
            __builder.AddMarkupContent(4, "\r\n\r\n");
            __builder.OpenElement(5, "div");
            __builder.AddAttribute(6, "class", "d-flex flex-grow-1 flex-row");
            __builder.OpenComponent<global::MudBlazor.MudPaper>(7);
            __builder.AddAttribute(8, "Elevation", 25);
            __builder.AddAttribute(9, "Class", "py-4 flex-grow-1");
            __builder.AddAttribute(10, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenComponent<global::MudBlazor.MudToolBar>(11);
                __builder2.AddAttribute(12, "Dense", true);
                __builder2.AddAttribute(13, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    if (AppData.BookingInfoDto == null || string.IsNullOrEmpty(AppData.BookingInfoDto.EmailAddress))
                    {
                        __builder3.OpenComponent<global::MudBlazor.MudIcon>(14);
                        __builder3.AddAttribute(15, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M12 6c1.1 0 2 .9 2 2s-.9 2-2 2-2-.9-2-2 .9-2 2-2m0 10c2.7 0 5.8 1.29 6 2H6c.23-.72 3.31-2 6-2m0-12C9.79 4 8 5.79 8 8s1.79 4 4 4 4-1.79 4-4-1.79-4-4-4zm0 10c-2.67 0-8 1.34-8 4v2h16v-2c0-2.66-5.33-4-8-4z\"/>");
                        __builder3.AddAttribute(16, "Style", "margin-right:10px");
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(17, "\r\n                    ");
                        __builder3.OpenComponent<global::MudBlazor.MudText>(18);
                        __builder3.AddAttribute(19, "Typo", global::MudBlazor.Typo.h6);
                        __builder3.AddAttribute(20, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.AddContent(21, "chat");
                        }
                        ));
                        __builder3.CloseComponent();
                    }
                    else
                    {
                        __builder3.OpenComponent<global::MudBlazor.MudIcon>(22);
                        __builder3.AddAttribute(23, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M20 2H4c-1.1 0-2 .9-2 2v18l4-4h14c1.1 0 2-.9 2-2V4c0-1.1-.9-2-2-2z\"/>");
                        __builder3.AddAttribute(24, "Style", "margin-right:10px");
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(25, "\r\n                    ");
                        __builder3.OpenComponent<global::MudBlazor.MudText>(26);
                        __builder3.AddAttribute(27, "Typo", global::MudBlazor.Typo.h6);
                        __builder3.AddAttribute(28, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.AddContent(29, AppData.BookingInfoDto.EmailAddress);
                        }
                        ));
                        __builder3.CloseComponent();
                    }
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(30, "\r\n        ");
                __builder2.OpenElement(31, "div");
                __builder2.AddAttribute(32, "class", "d-flex flex-column px-4");
                __builder2.AddAttribute(33, "style", "max-height:65vh;min-height:65vh; overflow:scroll;");
                __builder2.AddAttribute(34, "id", "chatContainer");
                foreach (var message in Messages.OrderBy(x=>x.CreatedDate))
                {
                    if (message.CommunicationDirection == Fendarel.App.Pwa.v2.Shared.Collections.CommunicationDirection.FromClientToSender)
                    {
                        __builder2.OpenElement(35, "div");
                        __builder2.AddAttribute(36, "class", "d-flex flex-row my-4");
                        __builder2.OpenElement(37, "div");
                        __builder2.AddAttribute(38, "class", "mr-4");
                        __builder2.OpenComponent<global::MudBlazor.MudAvatar>(39);
                        __builder2.AddAttribute(40, "Color", global::MudBlazor.Color.Secondary);
                        __builder2.AddAttribute(41, "Style", "height:50px; width:50px;");
                        __builder2.AddAttribute(42, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                            __builder3.AddContent(43, "G");
                        }
                        ));
                        __builder2.CloseComponent();
                        __builder2.CloseElement();
                        __builder2.AddMarkupContent(44, "\r\n                        ");
                        __builder2.OpenElement(45, "div");
                        __builder2.OpenComponent<global::MudBlazor.MudText>(46);
                        __builder2.AddAttribute(47, "Typo", global::MudBlazor.Typo.body1);
                        __builder2.AddAttribute(48, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                            __builder3.AddContent(49, message.UserInfo);
                        }
                        ));
                        __builder2.CloseComponent();
                        __builder2.AddMarkupContent(50, "\r\n                            ");
                        __builder2.OpenComponent<global::MudBlazor.MudText>(51);
                        __builder2.AddAttribute(52, "Typo", global::MudBlazor.Typo.caption);
                        __builder2.AddAttribute(53, "Style", "font-size: xx-small!important;");
                        __builder2.AddAttribute(54, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                            __builder3.AddContent(55, message.CreatedDate.ToString("dd MMM, yyyy hh:mm tt"));
                        }
                        ));
                        __builder2.CloseComponent();
                        __builder2.AddMarkupContent(56, "\r\n                            ");
                        __builder2.OpenComponent<global::MudBlazor.MudText>(57);
                        __builder2.AddAttribute(58, "Typo", global::MudBlazor.Typo.body2);
                        __builder2.AddAttribute(59, "Style", " padding: 15px;background-color: var(--mud-palette-background-grey);border-radius: 5px;margin-top:5px");
                        __builder2.AddAttribute(60, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                            __builder3.AddContent(61, message.Message);
                        }
                        ));
                        __builder2.CloseComponent();
                        __builder2.CloseElement();
                        __builder2.CloseElement();
                    }
                    else
                    {
                        __builder2.OpenElement(62, "div");
                        __builder2.AddAttribute(63, "class", "d-flex flex-row my-4");
                        __builder2.OpenElement(64, "div");
                        __builder2.AddAttribute(65, "class", "mr-4");
                        __builder2.OpenComponent<global::MudBlazor.MudAvatar>(66);
                        __builder2.AddAttribute(67, "Color", global::MudBlazor.Color.Primary);
                        __builder2.AddAttribute(68, "Style", "height:50px; width:50px;");
                        __builder2.AddAttribute(69, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                            __builder3.AddContent(70, "H");
                        }
                        ));
                        __builder2.CloseComponent();
                        __builder2.CloseElement();
                        __builder2.AddMarkupContent(71, "\r\n                        ");
                        __builder2.OpenElement(72, "div");
                        __builder2.OpenComponent<global::MudBlazor.MudText>(73);
                        __builder2.AddAttribute(74, "Typo", global::MudBlazor.Typo.body1);
                        __builder2.AddAttribute(75, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                            __builder3.AddContent(76, message.UserInfo);
                        }
                        ));
                        __builder2.CloseComponent();
                        __builder2.AddMarkupContent(77, "\r\n                            ");
                        __builder2.OpenComponent<global::MudBlazor.MudText>(78);
                        __builder2.AddAttribute(79, "Typo", global::MudBlazor.Typo.caption);
                        __builder2.AddAttribute(80, "Style", "font-size: xx-small!important;");
                        __builder2.AddAttribute(81, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                            __builder3.AddContent(82, message.CreatedDate.ToString("dd MMM, yyyy hh:mm tt"));
                        }
                        ));
                        __builder2.CloseComponent();
                        __builder2.AddMarkupContent(83, "\r\n                            ");
                        __builder2.OpenComponent<global::MudBlazor.MudText>(84);
                        __builder2.AddAttribute(85, "Typo", global::MudBlazor.Typo.body2);
                        __builder2.AddAttribute(86, "Style", " padding: 15px;background-color: var(--mud-palette-background-blue);border-radius: 5px;margin-top:5px");
                        __builder2.AddAttribute(87, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                            __builder3.AddContent(88, message.Message);
                        }
                        ));
                        __builder2.CloseComponent();
                        __builder2.CloseElement();
                        __builder2.CloseElement();
                    }
                    
                }
                __builder2.CloseElement();
                __builder2.AddMarkupContent(89, "\r\n        ");
                __builder2.OpenComponent<global::MudBlazor.MudPaper>(90);
                __builder2.AddAttribute(91, "Elevation", 25);
                __builder2.AddAttribute(92, "Class", "d-flex flex-row px-2 mx-4");
                __builder2.AddAttribute(93, "Style", "");
                __builder2.AddAttribute(94, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<global::MudBlazor.MudTextField<string>>(95);
                    __builder3.AddAttribute(96, "Placeholder", "Enter your message...");
                    __builder3.AddAttribute(97, "Underline", false);
                    __builder3.AddAttribute(98, "Class", "mt-n2 mx-4");
                    __builder3.AddAttribute(99, "For", (global::System.Linq.Expressions.Expression<global::System.Func<global::System.String>>)(() => CurrentMessage));
                    __builder3.AddAttribute(100, "Value", CurrentMessage);
                    __builder3.AddAttribute(101, "ValueChanged", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => CurrentMessage = __value, CurrentMessage)));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(102, "\r\n            ");
                    __builder3.OpenComponent<global::MudBlazor.MudButton>(103);
                    __builder3.AddAttribute(104, "OnClick", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, SubmitAsync));
                    __builder3.AddAttribute(105, "StartIcon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M4.01 6.03l7.51 3.22-7.52-1 .01-2.22m7.5 8.72L4 17.97v-2.22l7.51-1M2.01 3L2 10l15 2-15 2 .01 7L23 12 2.01 3z\"/>");
                    __builder3.AddAttribute(106, "Color", global::MudBlazor.Color.Secondary);
                    __builder3.AddAttribute(107, "ButtonType", global::MudBlazor.ButtonType.Button);
                    __builder3.AddAttribute(108, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.AddContent(109, "Send");
                    }
                    ));
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
            __builder.CloseElement();
        }
        #pragma warning restore 1998
#nullable restore
       
    #pragma warning disable 8618
    [Inject] private Fendarel.App.Pwa.v2.Client.Services.AppData AppData { get; set; }
    [Inject] public NavigationManager NavigationManager { get; set; }

    [Inject] private HttpClient _httpClient { get; set; }
    [Inject] private IJSRuntime _jsRuntime { get; set; }
    [CascadingParameter] public HubConnection? hubConnection { get; set; }

    [Parameter] public string BrandId { get; set; }
    [Parameter] public string DocumentId { get; set; }
    protected bool IsLoading { get; set; } = true;
    private string WallpaperColor { get; set; } = "#ffffff";

    private string setLanguage { get; set; }

    #region FormOneProperties
    private string CurrentMessage { get; set; }
    private IEnumerable<ChatMessageDto?> Messages = new List<ChatMessageDto?>();
    private IDisposable? chatSubscription;
    #endregion



    protected override async Task OnInitializedAsync()
    {
        AppData.ShowingContent = false;

        AppData.OnChange += UpdateHandler;

        await StartSignalRAsync();
    }

    protected override async Task OnParametersSetAsync()
    {
        if (!AppData.IsDocumentLoaded)
        {
            AppData.RedirectToPage = true;
            AppData.StayMenu = StayMenu.Chat;

            NavigationManager.NavigateTo($"/{BrandId}/{DocumentId}");
        }
        else
        {
            if (!string.IsNullOrEmpty(AppData.PublicDocumentDto.GuidePaperColor))
            {
                WallpaperColor = AppData.PublicDocumentDto.GuidePaperColor;
                await InvokeAsync(StateHasChanged);
            }

            if (AppData.UserLanguage != null)
                if (string.Compare(AppData.UserLanguage, setLanguage) != 0)
                {
                    setLanguage = AppData.UserLanguage;
                }

            await ReadCurrentMessages();
            IsLoading = false;
            await InvokeAsync(StateHasChanged);
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await _jsRuntime.InvokeAsync<string>("ScrollToBottom", "chatContainer");

    }


    private async void UpdateHandler()
    {
        await InvokeAsync(StateHasChanged);
    }

    public void Dispose()
    {
        AppData.OnChange -= UpdateHandler;
        chatSubscription?.Dispose();
    }

    private async Task StartSignalRAsync()
    {
        if (hubConnection == null)
        {
            hubConnection = new HubConnectionBuilder().WithUrl(NavigationManager.ToAbsoluteUri("/StayChatHub")).Build();
        }


        if (hubConnection.State == HubConnectionState.Disconnected)
        {
            await hubConnection.StartAsync();
        }


        chatSubscription = hubConnection.On<ChatMessageDto?, Guid>("ReceiveChatMessage", async (message, bookingId) =>
        {
            if (bookingId != Guid.Empty)
            {
                if ((AppData.BookingInfoDto == null ? Guid.Parse("caa45c9e-3032-4fba-a20f-ea190393ee7f") : AppData.BookingInfoDto.BookingRecordId) == bookingId)
                {
                    await ReadCurrentMessages();
                    await InvokeAsync(StateHasChanged);
                    await _jsRuntime.InvokeAsync<string>("ScrollToBottom", "chatContainer");
                }
            }
        });
    }

    private async Task SubmitAsync()
    {
        if (!string.IsNullOrEmpty(CurrentMessage) && AppData.BookingInfoDto != null && AppData.IsOnline)
        {
            var chatHistory = new ChatMessageDto()
            {
                Message = CurrentMessage,
                CreatedDate = DateTime.Now,
                Id = Guid.NewGuid(),
                BookingId = AppData.BookingInfoDto == null ? Guid.Parse("caa45c9e-3032-4fba-a20f-ea190393ee7f") : AppData.BookingInfoDto.BookingRecordId,
                GuestId = AppData.BookingInfoDto == null ? Guid.Parse("482b6741-14c6-402e-8cfe-fa4aac809c33") : AppData.BookingInfoDto.GuestProfileId,
                GuideId = AppData.BookingInfoDto == null ? Guid.Parse("8ce90810-e7a8-486d-a8cd-01f8e3906b02") : AppData.DocumentId,
                CommunicationDirection = CommunicationDirection.FromClientToSender,
                UserInfo = AppData.BookingInfoDto == null? "Alex Example" : AppData.BookingInfoDto.FirstName + ' '+ AppData.BookingInfoDto.LastName
            };

            await _httpClient.PostAsJsonAsync("api/GuestChat", chatHistory);

            if (hubConnection == null || hubConnection.State != HubConnectionState.Connected)
            {
                hubConnection = new HubConnectionBuilder().WithUrl(NavigationManager.ToAbsoluteUri("/StayChatHub")).Build();
                await hubConnection.StartAsync();
            }

            if (hubConnection.State == HubConnectionState.Connected)
            {
                await hubConnection.SendAsync("SendChatMessageAsync", chatHistory, chatHistory.BookingId);
            }

            CurrentMessage = string.Empty;
        }
    }

    private async Task ReadCurrentMessages()
    {
        if (AppData.BookingInfoDto == null)
            return;

        var bookingId = AppData.BookingInfoDto == null ? Guid.Parse("caa45c9e-3032-4fba-a20f-ea190393ee7f") : AppData.BookingInfoDto.BookingRecordId;
        var guestId = AppData.BookingInfoDto == null ? Guid.Parse("482b6741-14c6-402e-8cfe-fa4aac809c33") : AppData.BookingInfoDto.GuestProfileId;
        var response = await _httpClient.GetAsync($"api/GuestChat/Read/{AppData.DocumentId}/{bookingId}/{guestId}");

        if (response.IsSuccessStatusCode)
        {
            var jsonResult = await response.Content.ReadAsStringAsync();

            if (!string.IsNullOrEmpty(jsonResult))
            {
                Messages = JsonConvert.DeserializeObject<IEnumerable<ChatMessageDto?>>(jsonResult);
            }
        }
    }
#nullable disable
    }
}
#pragma warning restore 1591
