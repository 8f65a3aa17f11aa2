// Stands in for the script of PSC.Blazor.Components.BrowserDetect: the browser's user agent and IANA time zone.
export function browserInfo() {
    return [navigator.userAgent, Intl.DateTimeFormat().resolvedOptions().timeZone];
}
