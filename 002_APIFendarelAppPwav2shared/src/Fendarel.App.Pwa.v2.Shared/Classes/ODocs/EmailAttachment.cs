namespace Fendarel.App.Pwa.v2.Shared.Classes.ODocs;

/// <summary>
/// A file sent with a templated e-mail.
/// </summary>
public class EmailAttachment
{
    public string FileName { get; set; }
    public string FileType { get; set; }
    public byte[] FileBytes { get; set; }
    public string Disposition { get; set; }
    public bool IsAzureBlob { get; set; }
    public string BlobId { get; set; }
    public bool DeleteBlobOnSend { get; set; }
    public Guid? SubsidiaryId { get; set; }
}
