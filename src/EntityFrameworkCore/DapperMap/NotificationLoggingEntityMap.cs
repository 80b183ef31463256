/*
 * Maps the NotificationLogging entity for DapperExtensions to the fixed table
 * "NotificationLogging", with AutoMap deriving the columns from the entity's properties.
 */
using DapperExtensions.Mapper;
using Mirero.UserManagerment.Users.UserNotifications;

namespace EntityFrameworkCore.DapperMap
{
    internal class NotificationLoggingEntityMap : ClassMapper<NotificationLogging>
    {
        public NotificationLoggingEntityMap() {
            this.Table("NotificationLogging");
            AutoMap();

        }
    }
}
