/*
 * Maps NotificationSubject for DapperExtensions, taking the table name from the entity's Table
 * attribute through GetTableName and the columns from AutoMap.
 */
using DapperExtensions.Mapper;
using EntityFrameworkCore.Extensions;
using Mirero.Saas.Core.Share;

namespace EntityFrameworkCore.DapperMap
{
    internal class NotificationSubjectEntityMap : ClassMapper<NotificationSubject>
    {
        public NotificationSubjectEntityMap() {
            // If NotificationSubject had no Table attribute, GetTableName would pass an empty
            // string here.
            this.Table(this.GetTableName(typeof(NotificationSubject)));
            AutoMap();

        }
    }
}
