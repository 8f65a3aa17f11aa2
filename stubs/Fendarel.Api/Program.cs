// Stand-in for the Fendarel API, the back end that is not part of this code.
// It serves the Blazor WebAssembly client (the "hosted" model) and, in Endpoints/ and Hubs/,
// the api/... endpoints and hubs that the client calls, on a small data set of its own (data/).
using Fendarel.Api;
using Fendarel.Api.Endpoints;
using Fendarel.Api.Hubs;

var builder = WebApplication.CreateBuilder(args);

var store = new SqlCacheStore();

builder.Services.AddSingleton(store);
builder.Services.AddSingleton<EncryptionService>();
builder.Services.AddSingleton<Outbox>();
builder.Services.AddSingleton<Sinks>();
builder.Services.AddSingleton<ChatStore>();
builder.Services.AddHostedService<ConciergePublisher>();

// The concierge clients send keep-alives only every 10 minutes.
builder.Services.AddSignalR().AddHubOptions<ConciergeHub>(options => options.ClientTimeoutInterval = TimeSpan.FromMinutes(21));
builder.Services.AddStayData(store);

var app = builder.Build();

if (app.Environment.IsDevelopment())
{
    app.UseWebAssemblyDebugging();
}

// The stub's log shows every call the client makes to it.
app.Use(async (context, next) =>
{
    if (context.Request.Path.StartsWithSegments("/api"))
    {
        app.Logger.LogInformation("{Method} {Path}", context.Request.Method, context.Request.Path);
    }

    await next();
});

app.UseBlazorFrameworkFiles();
app.UseStaticFiles();
app.UseRouting();

app.MapSqlCacheEndpoints();
app.MapEncryptionEndpoints();
app.MapTranslationEndpoints();
app.MapTimeZoneEndpoints();
app.MapPublicEndpoints();
app.MapClientAddressEndpoints();
app.MapConciergeEndpoints();
app.MapNotificationEndpoints();
app.MapTrackingEndpoints();
app.MapHubSpotEndpoints();
app.MapGuestChatEndpoints();
app.MapHub<StayChatHub>("/StayChatHub");
app.MapHub<ConciergeHub>("/ConciergeHub");
app.MapAzureMapEndpoints();
app.MapListingEndpoints();
app.MapAtlasEndpoints();
app.MapGuideContentEndpoints();
app.MapOwnerRezEndpoints();
app.MapGuestRegistrationEndpoints();
app.MapStripeEndpoints();
app.MapGuestFormEndpoints();

app.MapFallbackToFile("index.html");

app.Run();
