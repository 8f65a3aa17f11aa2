/*
 * Thirty-two cuisine filters run from All at 0 to None at 31. All is therefore the default value,
 * not None. Each member carries a Description, and for several members that text differs from the
 * member name, so reading the name or the attribute gives different strings. Some descriptions
 * join two terms with a comma.
 */
using System.ComponentModel;

namespace Fendarel.App.Pwa.v2.Shared.Collections;

public enum YelpCuisine
{
    [Description("All Cuisines")]
    All,
    [Description("Chinese")]
    Chinese,
    [Description("Japanese")]
    Japanese,
    [Description("Sushi")]
    Sushi,
    [Description("Breakfast, Brunch, Cafes")]
    BreakfastBrunch,
    [Description("Coffee, Tea")]
    CoffeeTea,
    [Description("Pizza")]
    Pizza,
    [Description("Italian")]
    Italian,
    [Description("Desserts")]
    Desserts,
    [Description("Seafood")]
    Seafood,
    [Description("Vietnamese")]
    Vietnamese,
    [Description("Asian Fusion")]
    AsianFusion,
    /// <summary>
    /// Member American has "Tradamerican" as its Description, so name-based and description-based
    /// lookups disagree here.
    /// </summary>
    [Description("Tradamerican")]
    American,
    [Description("Gastropubs")]
    Pubs,
    [Description("Sportsbars, Bars")]
    SportsBars,
    [Description("Middle Eastern")]
    MiddleEastern,
    [Description("Mediterranean")]
    Mediterranean,
    [Description("Vegetarian")]
    Vegetarian,
    [Description("Cuban")]
    Cuban,
    [Description("Mexican")]
    Mexican,
    [Description("Diners")]
    Diners,
    [Description("Burgers")]
    Burgers,
    [Description("Icecream")]
    IceCream,
    [Description("Steak")]
    Steakhouses,
    /// <summary>
    /// This label and the one on ChickenShop keep an underscore, "Wine_bars" and "Chicken_wings",
    /// unlike the spaced labels elsewhere.
    /// </summary>
    [Description("Wine_bars")]
    WineBars,
    [Description("Bakeries")]
    Bakeries,
    /// <summary>
    /// FastFood's label pairs two terms, "Hotdogs" and "Foodtrucks", separated by a comma.
    /// </summary>
    [Description("Hotdogs, Foodtrucks")]
    FastFood,
    [Description("Chicken_wings")]
    ChickenShop,
    [Description("Salad")]
    Salad,
    [Description("Thai")]
    Thai,
    [Description("Sandwiches")]
    Sandwiches,
    [Description("None")]
    None,
}
