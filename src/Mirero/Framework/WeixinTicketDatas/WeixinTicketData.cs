/*
 * Holds a chat-app ticket per AppId. The read-only Dapper repository contract returns all tickets,
 * those matching a predicate, or one by its int Id.
 */
using System.Linq.Expressions;
using Abp.Domain.Entities;

namespace Mirero.Framework.WeixinTicketDatas
{
    /// <summary>
    /// A chat-app ticket of an app, in MGF_WeixinTicketData.
    /// </summary>
    public class WeixinTicketData : Entity<int>
    {
        public int? TenantId { get; set; }

        public string AppId { get; set; }

        public string Ticket { get; set; }
    }
}

namespace Mirero.Framework.WeixinTicketDatas.Repositories
{
    public interface IWeixinTicketDataDapperRepository
    {
        Task<IEnumerable<WeixinTicketData>> GetAllAsync();

        Task<IEnumerable<WeixinTicketData>> GetAllAsync(Expression<Func<WeixinTicketData, bool>> predicate);

        Task<WeixinTicketData> GetAsync(int id);
    }
}
