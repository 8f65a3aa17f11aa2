namespace Fendarel.App.Pwa.v2.Shared.Collections;

/// <summary>
/// Values are implicit and follow declaration order from zero, so inserting or reordering members
/// changes the number of every later member.
/// </summary>
public enum ProjectTreeType
{
    // ----- MainNode
    MainNode,

    // ----- Document
    Document,

    // ----- Spreadsheet
    Spreadsheet,

    // ----- Diagram
    Diagram,

    // ----- WordProcessor
    WordProcessor,

    // ----- Gallery
    Gallery,

    // ----- Inventory
    Inventory,

    // ----- TripAdvisor
    TripAdvisor,

    // ----- Yelp
    Yelp,

    // ----- FareHarbor
    FareHarbor,

    // ----- ItemUpsell
    ItemUpsell,

    Places,

    Events,

    // ----- Directory
    Directory,

    AR,

    Attractions,

    Restaurant,

    ShoppingItems
}
