/*
 * Carries one guest form submission: the subsidiary, form and booking Guids, a GuestFormType,
 * guest contact and arrival details, a signature, terms acceptance, three source strings and a
 * device fingerprint. It holds no logic, so nothing here checks any field. GuestArrival is a plain
 * string rather than a date type, so any date format in it has to be parsed by whoever reads it.
 */
namespace Fendarel.App.Pwa.v2.Shared.Classes.Form;

using Fendarel.App.Pwa.v2.Shared.Collections;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

public class GuestFormManageDto
{
    public Guid SubsidiaryId { get; set; }
    
    public Guid FormId { get; set; }
    
    /// <summary>
    /// Determine what type of form it is.
    /// </summary>
    public GuestFormType FormType { get; set; }
    
    public Guid BookingId { get; set; }
    
    public string Name { get; set; }                

    public string Mobile { get; set; }              

    public string Email { get; set; }               

    /// <summary>
    /// GuestCount is a short, so it holds -32,768 to 32,767 and nothing here rejects zero or
    /// negative counts.
    /// </summary>
    public short GuestCount { get; set; }           

    public string GuestArrival { get; set; }        

    public string ArrivalMode { get; set; }         

    public string FlightNumber { get; set; }        

    /// <summary>
    /// The signature is raw bytes; if this object is serialized with System.Text.Json, the array is
    /// written as a Base64 string.
    /// </summary>
    public byte[] Signature { get; set; }           

    public bool AcceptTerms { get; set; }           

    public string CardSource { get; set; }     // card_content         

    public string IdSource { get; set; }            // id_content           
    
    public string SelfieSource { get; set; }        // selfie_content       

    public string DeviceFingerprint { get; set; }   // device_ID      
}
