using System.ComponentModel.DataAnnotations.Schema;
using System.Linq.Expressions;
using Abp.Domain.Entities;

namespace Mirero.Saas.Core.Share
{
    /// <summary>
    /// The subject of the notifications of a bill type, for a tenant or the host (TenantId null).
    /// </summary>
    [Table("MGF_NotificationSubject")]
    public class NotificationSubject : Entity<int>
    {
        public int? TenantId { get; set; }

        public string BusinessBillNumber { get; set; }

        public string Subject { get; set; }
    }

    public interface INotificationSubjectDapperRepository
    {
        Task<IEnumerable<NotificationSubject>> GetAllAsync();

        Task<IEnumerable<NotificationSubject>> GetAllAsync(Expression<Func<NotificationSubject, bool>> predicate);

        Task<NotificationSubject> GetAsync(int id);

        Task<List<NotificationSubject>> GetNotificationSubjectByBillTypeAsync(string billType);
    }
}
