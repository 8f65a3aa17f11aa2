/*
 * Holds the content items of one club page for editing: Toolbar loads them from the supplied page,
 * and SaveContent hands control back to the parent component by asking it to reset the page.
 */
using Microsoft.AspNetCore.Components;
using Fendarel.App.Pwa.v2.Client.Pages.Components;
using Fendarel.App.Pwa.v2.Shared.Dtos;
using System.Collections.Generic;

namespace Fendarel.App.Pwa.v2.Client.Pages.CountryClub.Components
{
    public partial class ClubPageEditable
    {
        [Parameter]
        public int ContentBookId { get; set; }

        [Parameter]
        public ClubPageBaseComponent ClubPageBaseComponent { get; set; }

        [Parameter]
        public ContentPageDto ContentPageDto { get; set; }

        /// <summary>
        /// Starts as an empty list so the items are not null before Toolbar runs or when no page is
        /// supplied.
        /// </summary>
        IList<ContentItemDto> ContentItems = new List<ContentItemDto>();

        public void Toolbar()
        {
            base.OnInitializedAsync();
            if (ContentPageDto != null)
            {
                ContentItems = ContentPageDto.ContentItems;
            }
        }

        public void SaveContent()
        {
            ClubPageBaseComponent.ResetPage();
        }
    }
}
