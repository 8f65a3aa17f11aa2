/*
 * Read model for one interaction button on a document. It holds the button's state, ordering and
 * styling, the action it triggers with that action's content, and an optional email template link.
 */
using Fendarel.App.Pwa.v2.Shared.Collections;

namespace Fendarel.App.Pwa.v2.Shared.Classes.ODocs
{
    public class DocumentInteractionReadDto
    {
        public Guid Id { get; set; }
        public bool Active { get; set; }
        public DateTimeOffset? ExpiryDate { get; set; }
        public int SortOrder { get; set; }
        /// <summary>
        /// Colours and sizes are plain strings, so a value such as "40px" passes through unchecked.
        /// </summary>
        public string ButtonForeColor { get; set; }
        public string ButtonBackColor { get; set; }
        public string ButtonHeight { get; set; }
        public string ButtonWidth { get; set; }
        public string ButtonIcon { get; set; }
        public string ButtonFontSize { get; set; }
        public string ButtonText { get; set; }
        public string ButtonTextTranslation { get; set; }
        public InteractionButtonAction InteractionButtonAction { get; set; }
        public string ActionContent { get; set; }
        /// <summary>
        /// Null means no template is assigned.
        /// </summary>
        public Guid? AssignEmailTemplateId { get; set; }
    }
}
