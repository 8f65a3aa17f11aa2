/*
 * Adds a file path and its export file type to the shared base fields.
 */
using Fendarel.App.Pwa.v2.Shared.Classes.Base;
using Fendarel.App.Pwa.v2.Shared.Collections;

namespace Fendarel.App.Pwa.v2.Shared.Classes.ODocs
{
    public class ExportedDocumentDto : BaseDto
    {
        public string FilePath { get; set; }
        public ExportFileType ExportedFileType { get; set; }
    }
}
