using Abp.Authorization.Users;
using Abp.Domain.Entities.Auditing;
using Mirero.UserManagerment.Users.UserNotifications.SqlConstants;

namespace Mirero.UserManagerment.Users.UserNotifications
{
    /// <summary>
    /// A mail or SMS send record of a user, in NotificationLogging.
    /// </summary>
    public class NotificationLogging : AuditedEntity<int>
    {
        public int TenantId { get; set; }

        public long UserId { get; set; }

        public string Content { get; set; }

        public string ContentType { get; set; }

        public TransmissionType TransmissionType { get; set; }

        public CodeStatus State { get; set; }
    }

    /// <summary>
    /// Send records and the user lookup for notifications.
    /// </summary>
    public interface INotificationRepository
    {
        Task<bool> CreateAsync(NotificationLogging entity);

        Task<bool> DeleteAsync(int Id);

        NotificationLogging GetAsync(NotificationLogging entity);

        List<NotificationLogging> GetUnusedMailListAsync(NotificationLogging entity);

        NotificationLogging GetUnusedAsync(NotificationLogging entity);

        Task<AbpUserBase> GetUserAsync(string userName, int tenantId, string Address, bool type = true);

        Task<AbpUserBase> GetUserAsync(string userName, int tenantId);

        Task<bool> UpdateAsync(NotificationLogging entity);
    }
}

namespace Mirero.UserManagerment.Users.UserNotifications.SqlConstants
{
    /// <summary>
    /// State of a send record.
    /// </summary>
    public enum CodeStatus
    {
        enable
    }

    /// <summary>
    /// How a send record goes out.
    /// </summary>
    public enum TransmissionType
    {
        Mail,
        SMS
    }
}
