using Fendarel.App.Pwa.v2.Shared.Classes.Places;

namespace Fendarel.App.Pwa.v2.Shared.Utils;

public static class EnumUtils
{
    /// <summary>
    /// One list item per value of the enum: its number and its name.
    /// </summary>
    public static IEnumerable<ListItem> GetConvertedEnumValuesToListItem<T>() where T : struct, Enum
    {
        return Enum.GetValues<T>().Select(x => new ListItem { Value = Convert.ToInt32(x), DisplayText = x.ToString() }).ToList();
    }
}
