/*
 * Stores and queries NotificationLogging rows, which record content tied to mail or SMS sending,
 * and looks up users in AbpUsers. All of it runs as backtick-quoted SQL through ISqlExecutor.
 * CreateAsync, UpdateAsync and DeleteAsync report success only when exactly one row is affected.
 * The logging lookups filter by tenant, user and state. GetUnusedAsync and GetUnusedMailListAsync
 * also filter by transmission and content type, and they overwrite fields on the entity passed in
 * before querying. The user lookups match a name against UserName or UserChName within one tenant,
 * optionally also checking an email address or phone number.
 */
using Abp.Dependency;
using Mirero.Database;
using Mirero.UserManagerment.Users.UserNotifications;
using Mirero.UserManagerment.Users.UserNotifications.SqlConstants;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Authorization.Users;
using DapperExtensions;
using Mirero.Saas.Authorization.Users;

namespace Mirero.UserManagement.Users.UserNotifications
{
    public class NotificationRepository : INotificationRepository, ITransientDependency
    {
        /// <summary>
        /// SQL执行器
        /// </summary>
        protected readonly ISqlExecutor _sqlExecutor;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="sqlExecutor"></param>
        public NotificationRepository(ISqlExecutor sqlExecutor)
        {
            // Every method runs its SQL through this executor.
            _sqlExecutor = sqlExecutor;
        }

        /// <summary>
        /// 创建一个新记录（发送邮件或短信的参数）
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public async Task< bool> CreateAsync(NotificationLogging entity)
        {
            // Id, CreatorUserId and the modification columns are not written, and CreationTime is
            // taken from DateTime.Now below, so entity.CreationTime is ignored.
            string sql = @"INSERT INTO `NotificationLogging`
           (`TenantId`
           ,`UserId`
           ,`Content`
           ,`ContentType`
           ,`TransmissionType`
           ,`State`
           ,`CreationTime`)
     VALUES
           (@TenantId, @UserId, @Content, @ContentType, @TransmissionType, @State, @CreationTime)";
            // The affected-row count decides the result: exactly 1 gives true, anything else
            // false.
            if (await _sqlExecutor.ExecuteAsync(sql, new
            {
                TenantId = entity.TenantId,
                UserId = entity.UserId,
                Content = entity.Content,
                ContentType = entity.ContentType,
                TransmissionType = entity.TransmissionType,
                State = entity.State,
                CreationTime = DateTime.Now
            }) == 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 根据主键删除一条记录
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public async Task< bool> DeleteAsync(int Id)
        {
            string sql = "DELETE FROM `NotificationLogging` WHERE Id = @Id";
            // new { Id } takes its property name from the parameter, which is what binds @Id;
            // renaming the parameter would break the binding.
            if(await _sqlExecutor.ExecuteAsync(sql, new { Id }) == 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 根据参数查询一条记录
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public NotificationLogging GetAsync(NotificationLogging entity)
        {
            // Runs synchronously. It returns the first row matching tenant, user and state, or
            // null; with no ORDER BY, which of several matches comes first is not fixed.
            string sql = "SELECT * FROM `NotificationLogging` WHERE TenantId = @TenantId AND UserId = @UserId AND State = @State ";
           return _sqlExecutor.Query<NotificationLogging>(sql, new
            {
                TenantId = entity.TenantId,
                UserId = entity.UserId,
                State = entity.State,
            }).FirstOrDefault();
        }

        /// <summary>
        /// 根据参数查询目前可用的邮箱
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public List<NotificationLogging> GetUnusedMailListAsync(NotificationLogging entity)
        {
            // The caller's entity is modified here, so only its TenantId, UserId and ContentType
            // come from the input, and the caller sees State and TransmissionType changed
            // afterwards.
            entity.State = CodeStatus.enable;
            entity.TransmissionType = TransmissionType.Mail;
            // Newest first and capped at 10, e.g. 12 matching records give the 10 with the latest
            // CreationTime; no match gives an empty list.
            string sql = @"SELECT * FROM `NotificationLogging` 
WHERE 
TenantId = @TenantId 
AND UserId = @UserId 
AND State = @State 
AND TransmissionType = @TransmissionType 
AND ContentType = @ContentType 
ORDER BY CreationTime DESC
LIMIT 10";
            return _sqlExecutor.Query<NotificationLogging>(sql, new
            {
                TenantId = entity.TenantId,
                UserId = entity.UserId,
                ContentType = entity.ContentType,
                TransmissionType = entity.TransmissionType,
                State = entity.State,

            }).ToList();
        }

        /// <summary>
        /// 根据参数查询目前可用的短信
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public NotificationLogging GetUnusedAsync(NotificationLogging entity)
        {
            // Only State is forced on the caller's entity; TransmissionType comes from the caller,
            // so this works for any transmission type and returns the first match in no set order,
            // or null.
            entity.State = CodeStatus.enable;
            string sql = @"SELECT * FROM `NotificationLogging` 
WHERE 
TenantId = @TenantId 
AND UserId = @UserId 
AND State = @State 
AND TransmissionType = @TransmissionType 
AND ContentType = @ContentType";
            return _sqlExecutor.Query<NotificationLogging>(sql, new
            {
                TenantId = entity.TenantId,
                UserId = entity.UserId,
                ContentType = entity.ContentType,
                TransmissionType = entity.TransmissionType,
                State = entity.State,

            }).FirstOrDefault();
        }

        /// <summary>
        /// 根据用户名和租户Id查询用户
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public async Task< AbpUserBase> GetUserAsync(string userName, int tenantId, string Address, bool type = true)
        {
            string sql = "";
            // type true checks Address against EmailAddress, and false checks it against
            // PhoneNumber.
            if (type)
            {
                sql = @"SELECT * FROM `AbpUsers` WHERE (`UserName` = @userName OR `UserChName` = @userName ) AND `TenantId` = @tenantId AND `EmailAddress` = @Address";
            }
            else
            {
                sql = @"SELECT * FROM `AbpUsers` WHERE (`UserName` = @userName OR `UserChName` = @userName ) AND `TenantId` = @tenantId AND `PhoneNumber` = @Address";

            }
            // Rows map onto User and are returned as AbpUserBase. The result is null when nothing
            // matches, and the first row if the name fits several users, e.g. one user's UserName
            // and another's UserChName.
            var user = await _sqlExecutor.QueryAsync<User>(sql
                , new
                {
                    userName = userName,
                    tenantId = tenantId,
                    Address = Address
                }
            );
            return user.FirstOrDefault();
        }

        public async Task< AbpUserBase> GetUserAsync(string userName, int tenantId)
        {
            // Same name-and-tenant match as the other overload, without any address check.
            string sql = @"SELECT * FROM `AbpUsers` WHERE (`UserName` = @userName OR `UserChName` = @userName ) and `TenantId` = @tenantId";
            var user = await _sqlExecutor.QueryAsync<User>(sql
                , new
                {
                    userName = userName,
                    tenantId = tenantId
                }
            );
            return user.FirstOrDefault();
        }

        public async Task< bool> UpdateAsync(NotificationLogging entity)
        {
            // The caller's entity gets the new LastModificationTime too, so after the call it
            // holds the value that was written.
            entity.LastModificationTime = DateTime.Now;
            // Every listed column is overwritten from the entity, so a partly filled entity resets
            // the columns it leaves unset; CreationTime is written back from the entity, unlike in
            // CreateAsync.
            string sql = @"UPDATE `NotificationLogging`
   SET `TenantId` = @TenantId
      ,`UserId` = @UserId
      ,`Content` = @Content
      ,`ContentType` = @ContentType
      ,`TransmissionType` = @TransmissionType
      ,`State` = @State
      ,`CreationTime` = @CreationTime
      ,`CreatorUserId` = @CreatorUserId
      ,`LastModificationTime` = @LastModificationTime
      ,`LastModifierUserId` = @LastModifierUserId
 WHERE Id = @Id";
            var affectedRows = await _sqlExecutor.ExecuteAsync(sql, new
            {
                Id = entity.Id,
                TenantId = entity.TenantId,
                UserId = entity.UserId,
                Content = entity.Content,
                ContentType = entity.ContentType,
                TransmissionType = entity.TransmissionType,
                State = entity.State,
                CreationTime = entity.CreationTime,
                CreatorUserId = entity.CreatorUserId,
                LastModificationTime = entity.LastModificationTime,
                LastModifierUserId = entity.LastModifierUserId
            });
            
            // False when Id matches no row.
            return affectedRows == 1;
        }
    }
}
