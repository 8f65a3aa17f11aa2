using Fendarel.App.Pwa.v2.Client;
using Fendarel.App.Pwa.v2.Client.Services;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using MudBlazor.Services;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");
builder.RootComponents.Add<HeadOutlet>("head::after");

builder.Services.AddFendarelClient(() => new HttpClient { BaseAddress = new Uri(builder.HostEnvironment.BaseAddress) });

await builder.Build().RunAsync();

namespace Fendarel.App.Pwa.v2.Client
{
    public static class FendarelClientServices
    {
        /// <summary>
        /// What the components inject: one HttpClient on the app's own address (every call is a relative api/...),
        /// the state services shared by layouts and pages, and MudBlazor.
        /// </summary>
        public static IServiceCollection AddFendarelClient(this IServiceCollection services, Func<HttpClient> httpClient)
        {
            services.AddScoped(sp => httpClient());
            Fendarel.App.Pwa.v2.Shared.Utils.TranslationService.HttpClient = httpClient();
            services.AddScoped<AppData>();
            services.AddScoped<NavData>();
            services.AddMudServices();

            return services;
        }
    }
}
