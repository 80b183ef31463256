/*
 * Holds the binding of a user to a chat-app account. The read-only Dapper repository contract
 * returns all bindings, those matching a predicate, or one by its int Id.
 */
using System.Linq.Expressions;
using Abp.Domain.Entities;

namespace Mirero.Framework.WeixinBindDatas
{
    /// <summary>
    /// The binding of a user to a chat-app account, in MGF_WeixinBindData.
    /// </summary>
    public class WeixinBindData : Entity<int>
    {
        public int? TenantId { get; set; }

        public long UserId { get; set; }

        public string OpenId { get; set; }
    }
}

namespace Mirero.Framework.WeixinBindDatas.Repositories
{
    public interface IWeixinBindDataDapperRepository
    {
        Task<IEnumerable<WeixinBindData>> GetAllAsync();

        Task<IEnumerable<WeixinBindData>> GetAllAsync(Expression<Func<WeixinBindData, bool>> predicate);

        Task<WeixinBindData> GetAsync(int id);
    }
}
