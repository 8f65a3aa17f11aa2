// Stand-in for the Fendarel API, the back end that is not part of this code.
// It serves the Blazor WebAssembly client (the "hosted" model) and, in the files beside this one,
// the api/... endpoints and hubs that the client calls, on a small data set of its own.
var builder = WebApplication.CreateBuilder(args);

var app = builder.Build();

if (app.Environment.IsDevelopment())
{
    app.UseWebAssemblyDebugging();
}

app.UseBlazorFrameworkFiles();
app.UseStaticFiles();
app.UseRouting();
app.MapFallbackToFile("index.html");

app.Run();
