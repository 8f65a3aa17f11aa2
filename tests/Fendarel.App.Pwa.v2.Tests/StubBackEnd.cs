using Bunit;
using Fendarel.App.Pwa.v2.Client;
using Microsoft.AspNetCore.Mvc.Testing;

namespace Fendarel.App.Pwa.v2.Tests;

/// <summary>The stub back end, started in-process once for the tests of the collection.</summary>
public class StubBackEnd : WebApplicationFactory<Program>
{
}

[CollectionDefinition("stub")]
public class StubCollection : ICollectionFixture<StubBackEnd>
{
}

/// <summary>A bUnit context with the services that Program.cs registers, its HttpClient on the stub back end.</summary>
[Collection("stub")]
public abstract class ClientTest : BunitContext
{
    protected ClientTest(StubBackEnd stub)
    {
        Stub = stub;
        Services.AddFendarelClient(() => stub.CreateClient());
        JSInterop.Mode = JSRuntimeMode.Loose;
    }

    protected StubBackEnd Stub { get; }
}
