/*
 * Kinds of guest form field, from Name (0) to Selfie (20), each with display text.
 */
using System.ComponentModel;

namespace Fendarel.App.Pwa.v2.Shared.Collections
{
    public enum FormFieldType
    {
        [Description("Name")] Name, //0
        [Description("Email")] Email, //1
        [Description("Phone")] Phone, //2
        [Description("Guest Count")] GuestCount, //3
        [Description("Arrival Time")] ArrivalTime, //4
        [Description("Arrival Mode")] ArrivalMode, //5
        [Description("Flight number")] FlightNumber, //6
        [Description("Additional Guests")] AdditionalGuests, //7
        [Description("Rental Agreement")] RentalAgreement, //8
        [Description("Terms and Conditions")] TermsAndConditions, //9
        [Description("Opt Out")] OptOut, //10
        /// <summary>
        /// ScanCard (11), ScanIdentity (12) and TakeSelfie (13) are separate values from
        /// PaymentCard (18), Identity (19) and Selfie (20), so a switch on one member of each pair
        /// does not match the other.
        /// </summary>
        [Description("Scan Card")] ScanCard, //11
        [Description("Scan Identity")] ScanIdentity, //12
        [Description("Take Selfie")] TakeSelfie, //13
        [Description("Address")] Address, //14
        [Description("Rating")] Rating, //15
        [Description("Signature")] Signature, //16
        [Description("Agreement")] Agreement, //17
        [Description("Payment Card")] PaymentCard, //18
        [Description("Identity")] Identity, //19
        [Description("Selfie")] Selfie //20
    }
}
