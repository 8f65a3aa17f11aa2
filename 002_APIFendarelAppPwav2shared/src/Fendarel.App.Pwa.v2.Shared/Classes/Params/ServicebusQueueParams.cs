/*
 * Common identifiers inherited by the queue message bodies. Only EmployeeId is nullable, so any
 * other Guid left unset is Guid.Empty.
 */
namespace Fendarel.App.Pwa.v2.Shared.Classes.Params
{
    public class ServicebusQueueParams
    {
        public Guid? EmployeeId { get; set; }
        public Guid UserId { get; set; }
        public Guid RecordId { get; set; }
        public Guid TenantId { get; set; }
        public Guid Subsidiary { get; set; }
        public Guid SqlCacheId { get; set; }
        public Guid ModuleId { get; set; }
    }
}
