/*
 * Transfer shapes for a concierge booking. The booking holds arrival and departure times, a code,
 * an ID and a list of guest activity bookings, and a separate class names a cache, a booking and a
 * guest guide for publishing. The list has no initializer, so it stays null on a new booking until
 * it is assigned.
 */
using Fendarel.App.Pwa.v2.Shared.Classes.Base;

namespace Fendarel.App.Pwa.v2.Shared.Classes.Concierge
{
    public class ConciergeBookingDto
    {
        public DateTime ArrivalDateTime { get; set; }
        public DateTime DepartureDateTime { get; set; }

        public string BookingCode { get; set; }
        public Guid BookingId { get; set; }

        public List<GuestBookingDto> ConciergeGuestBookings { get; set; }
    }

    public class GuestBookingDto
    {
        public Guid Id { get; set; }
        public Guid GuestBookingConciergeId { get; set; }
        public Guid InventoryItemId { get; set; }
        public string? ItineraryShortName { get; set; }
        public DateTime BookingDate { get; set; }
        public DateTime ActivityDateTimeStart { get; set; }
        public DateTime ActivityDateTimeEnd { get; set; }
        public DateTime? ActivityArriveBy { get; set; }
        /// <summary>
        /// ActivityDuration is a nullable DateTime rather than a TimeSpan, so it holds a point in
        /// time and not a length of time.
        /// </summary>
        public DateTime? ActivityDuration { get; set; }
        public string? SpecialInstructions { get; set; }
        public string? WhatToBring { get; set; }
        public string? ContactName { get; set; }
        public string? ContactPhone { get; set; }
        public string? ContactEmail { get; set; }
        public string ActivityAddress { get; set; }
        public string? ActivityLatitude { get; set; }
        public string? ActivityLongitude { get; set; }
        /// <summary>
        /// Base cost and invoice price each keep incl-tax, excl-tax and tax as separate doubles;
        /// nothing here keeps incl equal to excl plus tax, e.g. 110 = 100 + 10.
        /// </summary>
        public double BaseCostInclTax { get; set; }
        public double BaseCostExclTax { get; set; }
        public double BaseCostTax { get; set; }
        public double InvoicePriceInclTax { get; set; }
        public double InvoicePriceExclTax { get; set; }
        public double InvoicePriceTax { get; set; }
        public string? InvoiceNumber { get; set; }
        public bool IsPaid { get; set; }
        public double PaymentAmount { get; set; }
        public double PaymentFees { get; set; }
    }

    public class ConciergePublishDto
    {
        public Guid CacheId { get; set; }
        public Guid BookingId { get; set; }
        public Guid GuestGuideId { get; set; }
    }
}
