/*
 * Rating input checked by data annotations: the comment may be null, and every other field is
 * marked Required.
 */
using System.ComponentModel.DataAnnotations;

namespace Fendarel.App.Pwa.v2.Shared.Classes.Feedback
{
    public class GuestRatingManageDto
    {
        [Required] public Guid ProjectId { get; set; }

        [Required] public DateTime RatingDate { get; set; }

        /// <summary>
        /// Required on a non-nullable int always passes, because 0 counts as a value; the range is
        /// not checked here.
        /// </summary>
        [Required] public int Rating { get; set; }

        public string? RatingComment { get; set; }

        [Required] public string RatingUserJson { get; set; }
    }
}
