/*
 * These tests exercise TranslationService.TranslateStayText against a fake handler installed as
 * the service's static HttpClient. The handler records each request's path and body and answers
 * with a fixed status and text. The cases cover English text returned without a request, a
 * translation fetched once and then served again without a second call, and a failed call
 * returning the input unchanged.
 */
using System.Net;
using Fendarel.App.Pwa.v2.Shared.Utils;
using Xunit;

namespace Fendarel.App.Pwa.v2.Tests;

/// <summary>
/// TranslationService over a back end that this test plays. In the "stub" collection because the
/// client tests set the same static HttpClient.
/// </summary>
[Collection("stub")]
public class TranslationServiceTests
{
    private sealed class BackEnd(HttpStatusCode status, string answer) : HttpMessageHandler
    {
        public List<string> Requests { get; } = new();

        /// <summary>
        /// Every request is logged as "path body" before the fixed answer is returned.
        /// </summary>
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Requests.Add($"{request.RequestUri!.AbsolutePath} {await request.Content!.ReadAsStringAsync(cancellationToken)}");
            return new HttpResponseMessage(status) { Content = new StringContent(answer) };
        }
    }

    private static BackEnd Use(HttpStatusCode status, string answer)
    {
        var backEnd = new BackEnd(status, answer);
        // Each test replaces the static client, so state from an earlier test's handler is not
        // consulted.
        TranslationService.HttpClient = new HttpClient(backEnd) { BaseAddress = new Uri("http://localhost/") };
        return backEnd;
    }

    [Fact]
    public async Task English_text_is_given_back_without_asking()
    {
        var backEnd = Use(HttpStatusCode.OK, "Willkommen");

        Assert.Equal("Welcome to the lake house", await TranslationService.TranslateStayText("en", "Welcome to the lake house"));
        Assert.Empty(backEnd.Requests);
    }

    [Fact]
    public async Task Another_language_is_asked_once_then_remembered()
    {
        var backEnd = Use(HttpStatusCode.OK, "Bienvenue au chalet");

        Assert.Equal("Bienvenue au chalet", await TranslationService.TranslateStayText("fr", "Welcome to the chalet"));
        Assert.Equal("Bienvenue au chalet", await TranslationService.TranslateStayText("fr", "Welcome to the chalet"));
        // A single request is expected, with the language in the path and the text sent as a JSON
        // string body.
        Assert.Equal(["/api/Translation/TranslateText/fr \"Welcome to the chalet\""], backEnd.Requests);
    }

    [Fact]
    public async Task A_failed_call_gives_the_text_back()
    {
        Use(HttpStatusCode.InternalServerError, "error");

        // A 500 answer yields the original text instead of the error body.
        Assert.Equal("Check-out is at ten", await TranslationService.TranslateStayText("de", "Check-out is at ten"));
    }
}
