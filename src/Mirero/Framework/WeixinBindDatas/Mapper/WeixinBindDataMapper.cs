/*
 * Maps the bind-data entity to its named table for DapperExtensions, with columns matched to
 * properties by name through AutoMap.
 */
using Abp.Domain.Entities;

namespace Mirero.Framework.WeixinBindDatas.Mapper
{
    public class WeixinBindDataMapper : DapperExtensions.Mapper.ClassMapper<WeixinBindData>
    {
        public WeixinBindDataMapper()
        {
            Table("MGF_WeixinBindData");
            AutoMap();
        }
    }
}
