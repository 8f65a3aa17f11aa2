/*
 * Small lowercase-named types that make up a places search result: coordinates, categories,
 * localized names, a viewport and entry points.
 */
namespace Fendarel.App.Pwa.v2.Shared.Classes.Places
{
    public class Geobias
    {
        /// <summary>
        /// A float holds about seven significant digits, so 51.5073509 is kept as roughly 51.50735.
        /// </summary>
        public float lat { get; set; }
        public float lon { get; set; }
    }

    public class Categoryset
    {
        public int id { get; set; }
    }

    public class Classification
    {
        public string code { get; set; }
        public Name[] names { get; set; }
    }

    public class Name
    {
        public string nameLocale { get; set; }
        public string name { get; set; }
    }

    public class Position
    {
        public float lat { get; set; }
        public float lon { get; set; }
    }

    /// <summary>
    /// The two corner types share the lat/lon shape of Position but are separate classes, so values
    /// must be copied field by field between them.
    /// </summary>
    public class Viewport
    {
        public Topleftpoint topLeftPoint { get; set; }
        public Btmrightpoint btmRightPoint { get; set; }
    }

    public class Topleftpoint
    {
        public float lat { get; set; }
        public float lon { get; set; }
    }

    public class Btmrightpoint
    {
        public float lat { get; set; }
        public float lon { get; set; }
    }

    public class Entrypoint
    {
        public string type { get; set; }
        public EntrypointPosition position { get; set; }
    }

    public class EntrypointPosition
    {
        public float lat { get; set; }
        public float lon { get; set; }
    }

}
