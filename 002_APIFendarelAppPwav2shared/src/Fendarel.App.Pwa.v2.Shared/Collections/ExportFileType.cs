/*
 * Export choices: All (0), Pdf (1) or Word (2).
 */
namespace Fendarel.App.Pwa.v2.Shared.Collections
{
    public enum ExportFileType
    {
        All, //0
        Pdf, //1
        Word //2
    }
}
