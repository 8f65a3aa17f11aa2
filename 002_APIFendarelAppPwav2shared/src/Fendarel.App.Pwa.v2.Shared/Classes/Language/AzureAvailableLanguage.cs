/*
 * Maps language keys to details, each holding a name, a native name and a direction string.
 */
using System.Collections.Generic;

namespace Fendarel.App.Pwa.v2.Shared.Classes.Language;

public class AzureAvailableLanguage
{
    public Dictionary<string, AzureLanguageDetails> Translation { get; set; }
}

public class AzureLanguageDetails
{
    public string Name { get; set; }
    public string NativeName { get; set; }
    public string Dir { get; set; }
}
