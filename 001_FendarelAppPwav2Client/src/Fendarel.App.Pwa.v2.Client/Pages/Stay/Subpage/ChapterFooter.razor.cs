/*
 * Code-behind for a footer component of a stay chapter page. It keeps the footer tooltips and
 * booking-link texts translated into the user's language, and it routes footer clicks to menu
 * navigation, a link dialog or stepping between content pages. The component subscribes to
 * AppData.OnChange and NavData.OnNavigation when it initializes and unsubscribes in Dispose, so
 * those two lines must stay paired. Translation runs again when OnParametersSetAsync sees a new
 * language or when an AppData change arrives while online. Menu clicks save the route through JS,
 * navigate, then post a tracking event when online.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using Fendarel.App.Pwa.v2.Client.Pages.Stay.Components;
using Fendarel.App.Pwa.v2.Client.Pages.Stay.Dialog;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.EventLogs;
using Fendarel.App.Pwa.v2.Shared.Classes.ServiceBus;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Fendarel.App.Pwa.v2.Shared.Utils;
using PSC.Blazor.Components.BrowserDetect;
using System.Net.Http.Json;
using System.Text.Json;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Subpage {

	public partial class ChapterFooter : IDisposable {
		[Inject] private HttpClient _httpClient { get; set; }
		[Inject] private IJSRuntime _jsRuntime { get; set; }
		[Inject] public NavigationManager NavigationManager { get; set; }
		[Inject] private AppData AppData { get; set; }
		[Inject] private NavData NavData { get; set; }
		[Inject] private IDialogService DialogService { get; set; }

		/// <summary>
		/// Last language the texts were translated for; OnParametersSetAsync compares against it so
		/// repeated parameter sets with an unchanged language don't translate again.
		/// </summary>
		private string setLanguage { get; set; }
		/// <summary>
		/// These defaults show until ResolveScreenLanguage replaces them.
		/// </summary>
		private string homeTooltip { get; set; } = "Back";
		private string prevTooltip { get; set; } = "Prev";
		private string nextTooltip { get; set; } = "Next";
		private string linkTooltip { get; set; } = "Book";
		private string guideTooltip { get; set; } = "Guide";

		protected override async Task OnInitializedAsync() {
			AppData.OnChange += UpdateHandler;
			NavData.OnNavigation += NavigationHandler;
		}

		/// <summary>
		/// Translation only runs while online, but the re-render always happens; InvokeAsync is
		/// needed because the event can be raised outside the renderer's context.
		/// </summary>
		private async void UpdateHandler() {
			if (AppData.IsOnline) {
				await ResolveScreenLanguage();
				await ResolveBookingText();
			}
			await InvokeAsync(StateHasChanged);
		}

		private async void NavigationHandler() {
			await InvokeAsync(StateHasChanged);
		}

		protected override async Task OnParametersSetAsync() {
			// string.Compare returns 0 only for equal strings. On first render setLanguage is
			// null, so a UserLanguage of "en" gives non-zero, translates once and stores "en", and
			// later calls with "en" skip the work. A null UserLanguage skips it entirely.
			if (AppData.UserLanguage != null && string.Compare(AppData.UserLanguage, setLanguage) != 0) {
				setLanguage = AppData.UserLanguage;
				await ResolveScreenLanguage();
				await ResolveBookingText();
			}
		}

		/// <summary>
		/// Blazor calls this when the component is removed; without unsubscribing, the shared
		/// services would keep calling StateHasChanged on a disposed instance.
		/// </summary>
		void IDisposable.Dispose() {
			AppData.OnChange -= UpdateHandler;
			NavData.OnNavigation -= NavigationHandler;
		}

		private async Task ResolveScreenLanguage() {
			// Each tooltip picks its source text the same way: the IconText of the first brand
			// icon with the matching IconType, if brand icons are enabled and one matches,
			// otherwise a literal fallback. That text is then translated. Any is checked before
			// First, so First always finds an element here. The home fallback is "Return", not the
			// initial "Back".
			homeTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage, AppData.HasBrandIcons && AppData.BrandIcons.Any(x => x.IconType == IconType.NavigateBack) ? AppData.BrandIcons.First(x => x.IconType == IconType.NavigateBack).IconText : "Return").ConfigureAwait(false);
			linkTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage, AppData.HasBrandIcons && AppData.BrandIcons.Any(x => x.IconType == IconType.GuideBooking) ? AppData.BrandIcons.First(x => x.IconType == IconType.GuideBooking).IconText : "Book").ConfigureAwait(false);
			guideTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage, AppData.HasBrandIcons && AppData.BrandIcons.Any(x => x.IconType == IconType.Guide) ? AppData.BrandIcons.First(x => x.IconType == IconType.Guide).IconText : "Guide").ConfigureAwait(false);
			prevTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage, AppData.HasBrandIcons && AppData.BrandIcons.Any(x => x.IconType == IconType.PrevContent) ? AppData.BrandIcons.First(x => x.IconType == IconType.PrevContent).IconText : "Prev").ConfigureAwait(false);
			nextTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage, AppData.HasBrandIcons && AppData.BrandIcons.Any(x => x.IconType == IconType.NextContent) ? AppData.BrandIcons.First(x => x.IconType == IconType.NextContent).IconText : "Next").ConfigureAwait(false);
		}

		/// <summary>
		/// Sets LinkTranslation on every public link in place, awaiting one translation per link in
		/// order; for "en" it copies LinkText without calling the translation service.
		/// </summary>
		private async Task ResolveBookingText() {
			// Update Book Now Text
			if (AppData.PublicDocumentDto.PublicLink?.Links == null)
				return;
			foreach (var link in AppData.PublicDocumentDto.PublicLink.Links) {
				if (AppData.UserLanguage == "en")
					link.LinkTranslation = link.LinkText;
				else
					link.LinkTranslation = await TranslationService.TranslateStayText(AppData.UserLanguage, link.LinkText);
			}
		}

		/// <summary>
		/// Dispatches a footer click by type; a type with no case does nothing.
		/// </summary>
		private async Task LogUserInteraction(StayInteractionType type, string target, Guid id, StayMenu mainMenu) {
			switch (type) {
				case StayInteractionType.DeviceNavigationClick:
					await SwitchUserMenu(mainMenu);
					break;
				case StayInteractionType.MobileNavigationClick:
					// Clears any pending content step first, then goes back to PreviousURI if one
					// exists, otherwise behaves like a device click.
					NavData.NavigateTo = null;
					if (string.IsNullOrEmpty(AppData.PreviousURI))
						await SwitchUserMenu(mainMenu);
					else
						NavigationManager.NavigateTo(AppData.PreviousURI, false);
					break;
				case StayInteractionType.LinkNavigationClick:
					await OpenLinkDialog();
					break;
			};
		}

		/// <summary>
		/// Opens the URL through the browser's window.open with the given target, then records a
		/// booking-link click with linkText as TrackingUrl. Device is the OS name on desktop,
		/// otherwise the device type; a null IsDesktop counts as not desktop.
		/// </summary>
		private async Task OpenPublicLink(string target, string url, string linkText) {
			await _jsRuntime.InvokeVoidAsync("open", url, target);

			if (AppData.IsOnline)
				await _httpClient.PostAsJsonAsync("api/StayUserInteraction", JsonSerializer.Serialize(new StayUserInteractionServiceBusBody() { DocumentId = AppData.PublicDocumentDto.Id, EventDate = DateTime.Now, EventType = DocsEventTrackingType.StayBookingLinkClick, SqlCacheId = AppData.PublicDocumentDto.SqlCacheId, TrackingUrl = linkText, TrackingInfo = JsonSerializer.Serialize(AppData.IPInfo), Device = AppData.BrowserInfo.IsDesktop ?? false ? AppData.BrowserInfo.OSName : AppData.BrowserInfo.DeviceType, Browser = AppData.BrowserInfo.BrowserName, TimeZone = AppData.BrowserInfo.TimeZone }));
		}

		/// <summary>
		/// Every case builds "/{BrandId}/{DocumentId}/suffix", since format index 1 comes first;
		/// e.g. BrandId "b1", DocumentId "d9" and Guide give "/b1/d9/g". The route is saved before
		/// navigating. A menu value with no case navigates nowhere but is still tracked below.
		/// </summary>
		private async Task SwitchUserMenu(StayMenu mainMenu) {
			switch (mainMenu) {
				case StayMenu.Home:
					await StoreLastUsedUserMenu(string.Format("/{1}/{0}/h", AppData.DocumentId, AppData.BrandId));
					NavigationManager.NavigateTo(string.Format("/{1}/{0}/h", AppData.DocumentId, AppData.BrandId), false);
					break;
				case StayMenu.Guide:
					await StoreLastUsedUserMenu(string.Format("/{1}/{0}/g", AppData.DocumentId, AppData.BrandId));
					NavigationManager.NavigateTo(string.Format("/{1}/{0}/g", AppData.DocumentId, AppData.BrandId), false);
					break;
				case StayMenu.Weather:
					await StoreLastUsedUserMenu(string.Format("/{1}/{0}/w", AppData.DocumentId, AppData.BrandId));
					NavigationManager.NavigateTo(string.Format("/{1}/{0}/w", AppData.DocumentId, AppData.BrandId), false);
					break;
				case StayMenu.Public:
					await StoreLastUsedUserMenu(string.Format("/{1}/{0}/p", AppData.DocumentId, AppData.BrandId));
					NavigationManager.NavigateTo(string.Format("/{1}/{0}/p", AppData.DocumentId, AppData.BrandId), false);
					break;
				case StayMenu.Surroundings:
					await StoreLastUsedUserMenu(string.Format("/{1}/{0}/s", AppData.DocumentId, AppData.BrandId));
					NavigationManager.NavigateTo(string.Format("/{1}/{0}/s", AppData.DocumentId, AppData.BrandId), false);
					break;
				case StayMenu.Shop:
					await StoreLastUsedUserMenu(string.Format("/{1}/{0}/shop", AppData.DocumentId, AppData.BrandId));
					NavigationManager.NavigateTo(string.Format("/{1}/{0}/shop", AppData.DocumentId, AppData.BrandId), false);
					break;
				case StayMenu.Cart:
					await StoreLastUsedUserMenu(string.Format("/{1}/{0}/cart", AppData.DocumentId, AppData.BrandId));
					NavigationManager.NavigateTo(string.Format("/{1}/{0}/cart", AppData.DocumentId, AppData.BrandId), false);
					break;
				case StayMenu.Chat:
					await StoreLastUsedUserMenu(string.Format("/{1}/{0}/chat", AppData.DocumentId, AppData.BrandId));
					NavigationManager.NavigateTo(string.Format("/{1}/{0}/chat", AppData.DocumentId, AppData.BrandId), false);
					break;
				case StayMenu.Concierge:
					await StoreLastUsedUserMenu(string.Format("/{1}/{0}/concierge", AppData.DocumentId, AppData.BrandId));
					NavigationManager.NavigateTo(string.Format("/{1}/{0}/concierge", AppData.DocumentId, AppData.BrandId), false);
					break;
				case StayMenu.StripeSuccess:
					// The success route also carries the cart id, e.g. "/b1/d9/cart/success/42".
					await StoreLastUsedUserMenu(string.Format("/{1}/{0}/cart/success/{2}", AppData.DocumentId, AppData.BrandId, AppData.ShoppingCartSuccessCartId));
					NavigationManager.NavigateTo(string.Format("/{1}/{0}/cart/success/{2}", AppData.DocumentId, AppData.BrandId, AppData.ShoppingCartSuccessCartId), false);
					break;
				case StayMenu.StayReviews:
					// Reviews also switch the layout theme before navigating.
					AppData.ThemeLayoutPageMode = StayLayoutPageStatus.PublicLight;
					await StoreLastUsedUserMenu(string.Format("/{1}/{0}/reviewpending", AppData.DocumentId, AppData.BrandId));
					NavigationManager.NavigateTo(string.Format("/{1}/{0}/reviewpending", AppData.DocumentId, AppData.BrandId), false);
					break;
				case StayMenu.Emergency:
					await StoreLastUsedUserMenu(string.Format("/{1}/{0}/e", AppData.DocumentId, AppData.BrandId));
					NavigationManager.NavigateTo(string.Format("/{1}/{0}/e", AppData.DocumentId, AppData.BrandId), false);
					break;
				case StayMenu.InPractice:
					await StoreLastUsedUserMenu(string.Format("/{1}/{0}/iprac", AppData.DocumentId, AppData.BrandId));
					NavigationManager.NavigateTo(string.Format("/{1}/{0}/iprac", AppData.DocumentId, AppData.BrandId), false);
					break;
			}

			// The body is serialized to a string first, so PostAsJsonAsync sends it as a JSON
			// string value holding the event JSON; the menu name is the TrackingUrl.
			if (AppData.IsOnline)
				await _httpClient.PostAsJsonAsync("api/StayUserInteraction", JsonSerializer.Serialize(new StayUserInteractionServiceBusBody() { DocumentId = AppData.PublicDocumentDto.Id, EventDate = DateTime.Now, EventType = DocsEventTrackingType.StayUserMenuClick, SqlCacheId = AppData.PublicDocumentDto.SqlCacheId, TrackingUrl = mainMenu.ToString(), TrackingInfo = JsonSerializer.Serialize(AppData.IPInfo), Device = AppData.BrowserInfo.IsDesktop ?? false ? AppData.BrowserInfo.OSName : AppData.BrowserInfo.DeviceType, Browser = AppData.BrowserInfo.BrowserName, TimeZone = AppData.BrowserInfo.TimeZone }));
		}

		/// <summary>
		/// The storage key holds the document id and is lowercased, so each document keeps one
		/// last-used route. Any JS failure is swallowed, so navigation still goes ahead.
		/// </summary>
		private async Task StoreLastUsedUserMenu(string MenuUri) {
			try {
				await _jsRuntime.InvokeVoidAsync("SaveLastUsedUserMenu", $"FendarelStayUserMenu_{AppData.PublicDocumentDto.Id}".ToLower(), MenuUri);
			}
			catch (System.Exception) {
			}
		}

		/// <summary>
		/// Shows LinkDialog with the document's links and waits for it to close. A confirmed result
		/// is cast to PublicLinksDto and opened.
		/// </summary>
		private async Task OpenLinkDialog() {
			var parameters = new DialogParameters { ["Links"] = AppData.PublicDocumentDto.PublicLink.Links };
			// With BackdropClick false, clicking outside does not close the dialog; only the close
			// button or Escape does.
			var options = new DialogOptions { CloseButton = true, MaxWidth = MaxWidth.Medium, CloseOnEscapeKey = true, NoHeader = true, Position = DialogPosition.Center, BackdropClick = false };
			var dialog = DialogService.Show<LinkDialog>("Links", parameters, options);
			var result = await dialog.Result;
			if (!result.Canceled && result.Data != null) {
				var _pLink = (PublicLinksDto)result.Data;
				await OpenPublicLink(_pLink.LinkTarget, _pLink.LinkUrl, _pLink.LinkText);
			}

			// Posted whether or not a link was chosen and without a TrackingUrl, so choosing a
			// link records two booking-link events, the other from OpenPublicLink.
			if (AppData.IsOnline)
				await _httpClient.PostAsJsonAsync("api/StayUserInteraction", JsonSerializer.Serialize(new StayUserInteractionServiceBusBody() { DocumentId = AppData.PublicDocumentDto.Id, EventDate = DateTime.Now, EventType = DocsEventTrackingType.StayBookingLinkClick, SqlCacheId = AppData.PublicDocumentDto.SqlCacheId, TrackingInfo = JsonSerializer.Serialize(AppData.IPInfo), Device = AppData.BrowserInfo.IsDesktop ?? false ? AppData.BrowserInfo.OSName : AppData.BrowserInfo.DeviceType, Browser = AppData.BrowserInfo.BrowserName, TimeZone = AppData.BrowserInfo.TimeZone }));
		}

		/// <summary>
		/// Stores the target page in NavData and re-renders; a mobile navigation click clears it
		/// again.
		/// </summary>
		private async Task NavigateBetweenContent(PublishedDocumentPage Page) {
			NavData.NavigateTo = Page;
			await InvokeAsync(StateHasChanged);
		}
	}
}
