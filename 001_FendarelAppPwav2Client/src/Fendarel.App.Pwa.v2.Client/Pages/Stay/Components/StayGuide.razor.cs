/*
 * Shows a published document's guide, a list of chapters, for a brand at three route shapes that
 * end in "/g". The page relies on shared AppData holding the loaded document. When no document is
 * loaded, or the last read is older than 30 minutes, it stores the requested chapter and content
 * path in AppData.NavigationURI and redirects to the document's root route. Otherwise it builds
 * the chapter list, selects a page, logs an open event and translates chapter titles when the
 * user's language has changed. It subscribes to AppData.OnChange to rebuild and re-translate the
 * list, and Dispose removes that subscription.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Newtonsoft.Json;
using Fendarel.App.Pwa.v2.Client.Pages.Stay.Components.Sub_Components;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Client.Shared;
using Fendarel.App.Pwa.v2.Shared.Classes;
using Fendarel.App.Pwa.v2.Shared.Classes.Base;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.EventLogs;
using Fendarel.App.Pwa.v2.Shared.Classes.ServiceBus;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Fendarel.App.Pwa.v2.Shared.Utils;
using PSC.Blazor.Components.BrowserDetect;
using System.Net;
using System.Net.Http.Json;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Components
{
	[Layout(typeof(FendarelStayLayout))]
	[AllowAnonymous]
	[Route("/{BrandId}/{DocumentId}/g")]
	[Route("/{BrandId}/{DocumentId}/{ChapterId}/g")]
	[Route("/{BrandId}/{DocumentId}/{ChapterId}/{ContentId}/g")]
	public class StayGuide : ComponentBase, IDisposable
	{
		[Inject]
		private HttpClient _httpClient { get; set; }

		[Inject]
		private IDialogService DialogService { get; set; }

		[Inject]
		private IJSRuntime _jsRuntime { get; set; }

		[Inject]
		private ISnackbar Snackbar { get; set; }

		[Inject]
		private AppData AppData { get; set; }

		[Inject]
		private NavData NavData { get; set; }

		[Inject]
		public NavigationManager NavigationManager { get; set; }

		[Parameter]
		public string BrandId { get; set; }

		[Parameter]
		public string DocumentId { get; set; }

		[Parameter]
		public string ChapterId { get; set; }

		[Parameter]
		public string ContentId { get; set; }

		[Parameter]
		public bool IsDevice { get; set; }

		[Parameter]
		public EventCallback<SwipeDirection> OnUserSwipe { get; set; }

		protected string SearchText { get; set; } = string.Empty;

		/// <summary>
		/// Guid.Empty is sent to the event log as null rather than as an empty id.
		/// </summary>
		protected Guid AuthorizedViewerId { get; set; }

		/// <summary>
		/// Language that titles were last translated into. It starts null, so the first non-English
		/// language triggers a translation, and repeated parameter sets in the same language do not
		/// translate again.
		/// </summary>
		private string setLanguage { get; set; }

		protected MudTheme Theme = new MudTheme();
		private IEnumerable<object> SelectedItems { get; set; } = new List<object>();

		private PublishedDocumentPage SelectedPage { get; set; }

		private IList<PublishedDocumentPage> ChildPages { get; set; }

		/// <summary>
		/// Passed to the desktop or mobile screen. LoadChaptersAsync mostly replaces the list with
		/// a new one rather than filling it, so the child receives a new reference.
		/// </summary>
		private List<PublishedDocumentPage> DocumentChapters { get; set; } = new List<PublishedDocumentPage>();

		protected MudListItem<PublishedDocumentPage> SelectedChapter { get; set; }

		protected bool DrawerExpanded { get; set; } = true;

		protected bool IsLoading { get; set; } = true;

		private string WallpaperColor { get; set; } = "#ffffff";

		private int GuideVersion { get; set; } = 2;

		protected bool HideAppBar { get; set; } = false;

		/// <summary>
		/// BrowserDetect is always rendered first so its callback can fill AppData.BrowserInfo. A
		/// loaded document gets the title, style, screen and search button, then returns early;
		/// otherwise only the loader is rendered.
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenComponent<BrowserDetect>(0);
			builder.AddComponentParameter(1, "BrowserInfo", AppData.BrowserInfo);
			builder.AddComponentParameter(2, "BrowserInfoChanged", EventCallback.Factory.Create<BrowserInfo>(this, (BrowserInfo value) => { AppData.BrowserInfo = value; }));
			builder.CloseComponent();

			if (AppData.IsDocumentLoaded)
			{
				builder.OpenComponent<PageTitle>(3);
				builder.AddAttribute(4, "ChildContent", (RenderFragment)(title => title.AddContent(5, AppData.PublicDocumentDto.Name)));
				builder.CloseComponent();

				builder.AddMarkupContent(6,
					"<style>\n" +
					"        .float-bottom-right {\n" +
					"            position: fixed;\n" +
					"            bottom: 75px;\n" +
					"            right: 5px;\n" +
					"            opacity: 0.6;\n" +
					"            color: #FFF;\n" +
					"            text-align: center;\n" +
					"            box-shadow: 2px 2px 3px #999;\n" +
					"        }\n" +
					"    </style>");

				// A null IsDesktop, for example before detection has reported, falls through to
				// the mobile screen.
				if (AppData.BrowserInfo.IsDesktop.GetValueOrDefault())
				{
					builder.OpenComponent<DesktopScreen>(7);
					builder.AddComponentParameter(8, "DocumentChapters", DocumentChapters);
					builder.CloseComponent();
				}
				else
				{
					builder.OpenComponent<MobileScreen>(9);
					builder.AddComponentParameter(10, "DocumentChapters", DocumentChapters);
					builder.CloseComponent();
				}

				builder.OpenComponent<MudFab>(11);
				builder.AddComponentParameter(12, "Class", "float-bottom-right");
				// Color and icon mirror the filter state: warning and close while filtered,
				// success and search otherwise. A click toggles the filter through SearchContent.
				builder.AddComponentParameter(13, "Color", AppData.GuideIsFiltered ? Color.Warning : Color.Success);
				builder.AddComponentParameter(14, "StartIcon", AppData.GuideIsFiltered ? Icons.Material.Filled.Close : Icons.Material.Filled.Search);
				builder.AddComponentParameter(15, "Size", Size.Medium);
				builder.AddComponentParameter(16, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SearchContent));
				builder.CloseComponent();
				return;
			}

			builder.OpenElement(17, "main");
			builder.AddAttribute(18, "class", "content");
			builder.OpenComponent<MudLayout>(19);
			builder.AddAttribute(20, "ChildContent", (RenderFragment)(layout =>
			{
				layout.OpenComponent<MudMainContent>(21);
				layout.AddAttribute(22, "ChildContent", (RenderFragment)(mainContent =>
				{
					mainContent.OpenComponent<InlineLoader>(23);
					mainContent.AddComponentParameter(24, "IsLoading", IsLoading);
					mainContent.AddComponentParameter(25, "Message", "An amazing shopping experience is loading...");
					mainContent.CloseComponent();
				}));
				layout.CloseComponent();
			}));
			builder.CloseComponent();
			builder.CloseElement();
		}

		/// <summary>
		/// The OnChange subscription must stay paired with the removal in Dispose. Navigation data
		/// is cleared before the client address is fetched through the JS function
		/// "GetClientAddress".
		/// </summary>
		protected override async Task OnInitializedAsync()
		{
			DrawerExpanded = true;
			AppData.ShowingContent = false;
			AppData.OnChange += UpdateHandler;
			NavData.PublishedDocuments = null;
			NavData.NavigateTo = null;
			try
			{
				AppData.IPInfo = await _jsRuntime.InvokeAsync<IPInfoDto>("GetClientAddress");
			}
			catch (Exception ex)
			{
				PwaExceptionMessage exp = new PwaExceptionMessage()
				{
					Location = "StayPmsGuestPreLoadBooking.razor",
					Message = ex.InnerException == null ? ex.Message : ex.InnerException.Message,
					IPInfoDto = AppData.IPInfo,
					ClientBrowser = await _jsRuntime.InvokeAsync<string>("DetectBrowser")
				};
				// The message is serialized to a string before PostAsJsonAsync, so the request
				// body is a JSON-encoded string.
				await _httpClient.PostAsJsonAsync("api/ErrorLogging",
					System.Text.Json.JsonSerializer.Serialize(exp));
			}
			await InvokeAsync(StateHasChanged);
		}

		protected override async Task OnParametersSetAsync()
		{
			// As long as we have a document loaded, and the current content grid has not expired, we can skip the reloading of the main section and Left Grid, and display the selected content (and sub-content) section on the right.
			if (!AppData.IsDocumentLoaded || (!AppData.LastReadTime.HasValue || AppData.LastReadTime.Value.AddMinutes(30) < DateTimeOffset.Now))
			{
				// Example: read at 10:00 and now 10:31 gives 10:30 < 10:31, so the document counts
				// as expired and this branch runs.
				AppData.RedirectToPage = true;
				AppData.StayMenu = StayMenu.Guide;
				// If the chapter is not "null" then save the navigation URI properties to allow the system to load the content automatically once the document data is loaded.
				if (!string.IsNullOrEmpty(ChapterId))
				{
					// Format indexes are swapped, so {1} is BrandId. Brand b, document d, chapter
					// c and content x give "/b/d/c/x/g".
					AppData.NavigationURI = string.Format("/{1}/{0}", DocumentId, BrandId);
					AppData.NavigationURI += string.Format("/{0}", ChapterId);
					if (!string.IsNullOrEmpty(ContentId))
					{
						AppData.NavigationURI += string.Format("/{0}", ContentId);
					}
					AppData.NavigationURI += "/g";
				}
				// The redirect never carries the chapter. When ChapterId is empty, NavigationURI
				// keeps whatever value it had before.
				NavigationManager.NavigateTo(string.Format("/{1}/{0}", DocumentId, BrandId));
			}
			else
			{
				await LoadChaptersAsync();
				// LoadChaptersAsync has already run. Without a document, the loader is hidden and
				// nothing else is done.
				if (AppData.PublicDocumentDto == null)
				{
					IsLoading = false;
					await InvokeAsync(StateHasChanged);
					return;
				}

				if (!string.IsNullOrEmpty(AppData.PublicDocumentDto.GuidePaperColor))
				{
					WallpaperColor = AppData.PublicDocumentDto.GuidePaperColor;
				}

				if (AppData.BrowserInfo.IsDesktop != null)
				{
					if ((bool)AppData.BrowserInfo.IsDesktop)
					{
						if (string.IsNullOrEmpty(ChapterId))
						{
							// With no chapter in the route, the first top-level page by Sequence
							// is selected.
							SelectedPage = AppData.PublicDocumentDto.Pages.OrderBy(x => x.Sequence).Where(x => x.ParentId == null).FirstOrDefault();
						}
						else
						{
							// Guid.Parse throws a FormatException when ChapterId is not a GUID.
							SelectedPage = AppData.PublicDocumentDto.Pages.OrderBy(x => x.Sequence).Where(x => x.Id == Guid.Parse(ChapterId)).FirstOrDefault();
							await OnSelectPageAsync(SelectedPage).ConfigureAwait(false);
						}
						SelectedItems = new List<object>() { SelectedPage };
					}
				}
				// The loader is cleared before the mobile branch below navigates away.
				IsLoading = false;
				await InvokeAsync(StateHasChanged);
				// If we are on smaller device, then we can select the chapter based on the selected chapter id.
				if (AppData.BrowserInfo.IsDesktop != null)
				{
					if (AppData.BrowserInfo.IsDesktop == false)
					{
						if (!string.IsNullOrEmpty(ChapterId))
						{
							// On mobile, a chapter in the route is shown by navigating to its "/v"
							// route instead of selecting it in place.
							await DisplayChapter(Guid.Parse(ChapterId));
						}
					}
				}

				if (AppData.PublicDocumentDto.SecurityType == SecurityType.Anonymous)
				{
					await LogEventAsync("", DocsEventTrackingType.OpenBookLink);
				}
				// translate language 
				if ((AppData.UserLanguage != null && string.Compare(AppData.UserLanguage, setLanguage) != 0) && AppData.UserLanguage != "en")
				{
					var message = await TranslationService.TranslateStayText(AppData.UserLanguage, "We are busy translating the content for you.").ConfigureAwait(true);
					Snackbar.Add(message, MudBlazor.Severity.Info, config =>
					{
						config.VisibleStateDuration = 3000;
					});
					setLanguage = AppData.UserLanguage;

					await ResolveContentText();
				}
			}
		}

		/// <summary>
		/// Runs on every AppData.OnChange. Translation happens only online, and the re-render goes
		/// through InvokeAsync because the event can be raised outside this component's render
		/// flow.
		/// </summary>
		private async void UpdateHandler()
		{
			await LoadChaptersAsync();
			if (AppData.IsOnline)
			{
				await ResolveContentText();
			}
			await InvokeAsync(StateHasChanged);
		}

		public void Dispose()
		{
			AppData.OnChange -= UpdateHandler;
		}

		/// <summary>
		/// Returns silently without an IP address, a document or a connection. OpenChapter events
		/// also need a selected page. Any failure while posting is swallowed, so logging cannot
		/// interrupt the page.
		/// </summary>
		protected async Task LogEventAsync(string message, DocsEventTrackingType eventType)
		{
			if (AppData.IPInfo == null)
			{
				return;
			}

			if (AppData.PublicDocumentDto == null)
			{
				return;
			}

			if (!AppData.IsOnline)
			{
				return;
			}

			if (eventType == DocsEventTrackingType.OpenChapter && SelectedPage == null)
			{
				return;
			}

			try
			{
				DocsEventTrackingServiceBusBody item = new DocsEventTrackingServiceBusBody()
				{
					DocumentId = AppData.PublicDocumentDto.Id,
					ChapterId = SelectedPage == null ? Guid.Empty : SelectedPage.Id,
					EventDate = DateTime.Now,
					EventType = eventType,
					Message = message,
					SqlCacheId = AppData.PublicDocumentDto.SqlCacheId,
					AuthorizedViewerId = AuthorizedViewerId == Guid.Empty ? null : AuthorizedViewerId,
					TrackingInfo = System.Text.Json.JsonSerializer.Serialize(AppData.IPInfo)
				};
				await _httpClient.PostAsJsonAsync("api/DocsEventLogs", JsonConvert.SerializeObject(item));
			}
			catch (Exception)
			{ }
		}

		/// <summary>
		/// A null page is ignored. Otherwise two renders follow: the loader, then the newly
		/// selected page, after which an OpenChapter event is logged.
		/// </summary>
		protected async Task OnSelectPageAsync(PublishedDocumentPage page)
		{
			if (page == null) return;

			IsLoading = true;
			await InvokeAsync(StateHasChanged);

			SelectedPage = page;
			IsLoading = false;
			await InvokeAsync(StateHasChanged);
			await LogEventAsync("", DocsEventTrackingType.OpenChapter);
		}

		/// <summary>
		/// Document 5, chapter 7 and brand b give a previous URI of "/b/5/g" and a current URI of
		/// "/b/5/7/v". The id comes from the loaded document, not from the route's DocumentId.
		/// </summary>
		protected async Task DisplayChapter(Guid chapterId)
		{
			AppData.PreviousURI = string.Format("/{1}/{0}/g", AppData.PublicDocumentDto.Id, BrandId);
			AppData.CurrentURI = string.Format("/{2}/{0}/{1}/v", AppData.PublicDocumentDto.Id, chapterId, BrandId);
			NavigationManager.NavigateTo(AppData.CurrentURI);
		}

		/// <summary>
		/// When filtered, every page is searched, not only top-level ones. The match is effectively
		/// case-insensitive because FilterString is lowercased in SearchContent. English searches
		/// Title and Content; other languages search the translated fields.
		/// </summary>
		protected async Task LoadChaptersAsync()
		{
			if (DocumentChapters == null) DocumentChapters = new List<PublishedDocumentPage>();

			if (AppData.GuideIsFiltered)
			{
				DocumentChapters.Clear();
				if (AppData.UserLanguage == "en")
				{
					DocumentChapters = AppData.PublicDocumentDto.Pages.Where(x => x.Title.ToLower().Contains(AppData.FilterString) || x.Content.ToLower().Contains(AppData.FilterString)).OrderBy(y => y.Sequence).ToList();
				}
				else
				{
					DocumentChapters = AppData.PublicDocumentDto.Pages.Where(x => x.TranslatedTitle.ToLower().Contains(AppData.FilterString) || x.TranslatedContent.ToLower().Contains(AppData.FilterString)).OrderBy(y => y.Sequence).ToList();
				}
			}
			else if (AppData.PublicDocumentDto != null)
			{
				// Unfiltered, the list holds only top-level pages ordered by Sequence.
				DocumentChapters = AppData.PublicDocumentDto.Pages.Where(x => x.ParentId == null).OrderBy(y => y.Sequence).ToList();
			}
			else
			{
				DocumentChapters.Clear();
			}
		}

		/// <summary>
		/// Only titles are set here, one awaited translation per chapter in list order. English, or
		/// being offline, copies the original title unchanged.
		/// </summary>
		private async Task ResolveContentText()
		{
			foreach (var item in DocumentChapters)
			{
				if (AppData.UserLanguage == "en")
				{
					item.TranslatedTitle = item.Title;
				}
				else if (AppData.IsOnline)
				{
					item.TranslatedTitle = await TranslationService.TranslateStayText(AppData.UserLanguage, item.Title).ConfigureAwait(true);
				}
				else
				{
					item.TranslatedTitle = item.Title;
				}
			}
		}

		/// <summary>
		/// Sends a synchronous HEAD request and returns true only for 200 OK. Any exception is
		/// posted to the error log and yields false.
		/// </summary>
		protected async Task<bool> CheckUrlStatus(string Website)
		{
			try
			{
				// Should check if response is 200/OK
				HttpWebRequest request = WebRequest.Create(Website) as HttpWebRequest;
				request.Method = "HEAD";
				using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
				{
					return response.StatusCode == HttpStatusCode.OK;
				}
			}
			catch (Exception ex)
			{
				PwaExceptionMessage exp = new PwaExceptionMessage()
				{
					Location = "StayPmsGuestPreLoadBooking.razor",
					Message = ex.InnerException == null ? ex.Message : ex.InnerException.Message,
					IPInfoDto = AppData.IPInfo,
					ClientBrowser = await _jsRuntime.InvokeAsync<string>("DetectBrowser")
				};
				await _httpClient.PostAsJsonAsync("api/ErrorLogging",
					System.Text.Json.JsonSerializer.Serialize(exp));
				return false;
			}
		}

		/// <summary>
		/// Acts as a toggle. Clearing the filter only resets the flag and keeps FilterString.
		/// Setting it needs a dialog result that is not cancelled, not null and not empty.
		/// </summary>
		protected async Task SearchContent()
		{
			// check filter status
			if (AppData.GuideIsFiltered)
			{
				AppData.GuideIsFiltered = false;
			}
			else
			{
				var launchOptions = new DialogOptions
				{
					CloseButton = false,
					MaxWidth = MaxWidth.Large,
					CloseOnEscapeKey = true,
					NoHeader = true,
					Position = DialogPosition.Center,
					BackdropClick = false
				};
				var result = await DialogService.Show<Client.Pages.Stay.Dialog.SearchDialog>("Search", launchOptions).Result;
				if (!result.Canceled && result.Data != null && !string.IsNullOrEmpty(result.Data.ToString()))
				{
					// Stored lowercased so that LoadChaptersAsync can compare it against
					// lowercased titles and content.
					AppData.FilterString = result.Data.ToString().ToLower();
					AppData.GuideIsFiltered = true;
				}
			}

			await InvokeAsync(StateHasChanged);
		}
	}
}
