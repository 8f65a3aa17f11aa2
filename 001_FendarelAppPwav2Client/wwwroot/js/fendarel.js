// Browser-side functions that the C# invokes by name (JS interop).
