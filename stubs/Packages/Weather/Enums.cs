// Stands in for the Measurement and Language enums of the package Weather.NET (not served here).
namespace Weather.NET.Enums;

public enum Measurement
{
    Metric
}

public enum Language
{
    English
}
