/*
 * Maps the ticket-data entity to its named table for DapperExtensions, then AutoMap maps each
 * property to the same-named column.
 */
using DapperExtensions.Mapper;
using Mirero.Framework.BillsForest;

namespace Mirero.Framework.WeixinTicketDatas.Mapper
{
    public class WeixinTicketDataMapper : ClassMapper<WeixinTicketData>
    {
        public WeixinTicketDataMapper()
        {
            Table("MGF_WeixinTicketData");
            AutoMap();
        }
    }
}
