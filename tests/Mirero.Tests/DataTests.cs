/*
 * Checks Dapper repositories for tenant file sizes, configurations, flow links, chat app data and
 * class-mapped tables against seeded rows. Each test deletes and reinserts its own rows, keyed by
 * test-only tenant ids or name prefixes, so leftover rows don't change its counts. The tenant
 * comes from Session.Use where a read depends on it. Every repository call runs inside
 * UnitOfWork.Begin().
 */
using Abp.Dapper.Repositories;
using Mirero.Framework.BillsForest.Repositories;
using Mirero.Framework.InnerData.Repositories;
using Mirero.Framework.WeixinBindDatas.Repositories;
using Mirero.Framework.WeixinTicketDatas.Repositories;
using Mirero.Saas.TenantFile;
using Mirero.SaasCore.SameIdentitys;
using Mirero.SaasCore.Share.MgfDbTables;
using Xunit;

namespace Mirero.Tests
{
    [Collection("module")]
    public class DataTests
    {
        private readonly ModuleFixture _module;

        public DataTests(ModuleFixture module)
        {
            _module = module;
        }

        [Fact]
        public async Task TenantFiles_SumTheFileSizesOfTheTenant_OrOfTheHost()
        {
            _module.Sql("DELETE FROM `GV_BillRelatinFile` WHERE `TenantId` IN (9071, 9072)");
            // Tenant 9071 holds 100 + 23 = 123 bytes; 9072 holds 5.
            _module.Sql("INSERT INTO `GV_BillRelatinFile` (`TenantId`, `FileSize`) VALUES (9071, 100), (9071, 23), (9072, 5)");
            var repository = _module.Resolve<ITenantFileDapperRepository>();
            long host;
            // Without a session tenant, the host total is read first as a baseline. Earlier runs
            // may have left NULL-tenant rows behind, because the row inserted next is never
            // deleted.
            using (_module.UnitOfWork.Begin())
            {
                host = await repository.GetTenantFilesUseSizeAsync();
            }
            _module.Sql("INSERT INTO `GV_BillRelatinFile` (`TenantId`, `FileSize`) VALUES (NULL, 40)");

            using (_module.UnitOfWork.Begin())
            {
                Assert.Equal(host + 40, await repository.GetTenantFilesUseSizeAsync());
            }
            using (_module.Session.Use(9071, null))
            using (_module.UnitOfWork.Begin())
            {
                // Only 9071's rows are summed: 123, not 128 with 9072's 5 added.
                Assert.Equal(123, await repository.GetTenantFilesUseSizeAsync());
            }
            using (_module.Session.Use(9073, null))
            using (_module.UnitOfWork.Begin())
            {
                // A tenant with no rows gets 0, not null and not an exception.
                Assert.Equal(0, await repository.GetTenantFilesUseSizeAsync());
            }
        }

        [Fact]
        public async Task LinksAndConfigurations_AreReadCountedAndPaged()
        {
            _module.Sql("DELETE FROM `MGF_MgConfigure` WHERE `TenantId` = 9074");
            // Inserted out of name order, so the sort shows in the paged result.
            _module.Sql("INSERT INTO `MGF_MgConfigure` (`TenantId`, `Name`, `Value`) VALUES (9074, 'b', '2'), (9074, 'a', '1'), (9074, 'c', '3')");
            _module.Sql("DELETE FROM `GV_FlowLinkForest` WHERE `LastBillName` = 'TestPaged'");
            _module.Sql("INSERT INTO `GV_FlowLinkForest` (`LastBillId`, `LastBillName`) VALUES ('2', 'TestPaged'), ('1', 'TestPaged'), ('3', 'TestPaged')");
            using (_module.Session.Use(9074, null))
            using (_module.UnitOfWork.Begin())
            {
                var configurations = _module.Resolve<IMgConfDapperRepository>();
                Assert.Equal(3, await configurations.CountAsync(c => c.TenantId == 9074));
                // Asks for page 1 of size 2, sorted by Name descending. The order is c, b, a. Page
                // 0 holds c and b, so page 1 holds only a, whose Value is "1".
                var last = Assert.Single(await configurations.GetAllPagedAsync(c => c.TenantId == 9074, 1, 2, "Name", false));
                Assert.Equal("1", (await configurations.GetAsync(last.Id)).Value);

                var links = _module.Resolve<IFlowLinkForestDapperRepository>();
                Assert.Equal(3, await links.CountAsync(l => l.LastBillName == "TestPaged"));
                // Page 0 of size 2, in ascending LastBillId order, gives "1" then "2".
                var page = await links.GetAllPagedAsync(l => l.LastBillName == "TestPaged", 0, 2, "LastBillId");
                Assert.Equal(new[] { "1", "2" }, page.Select(l => l.LastBillId));
            }
        }

        [Fact]
        public async Task ChatAppData_IsReadForEveryTenantAndTheHost()
        {
            _module.Sql("DELETE FROM `MGF_WeixinBindData` WHERE `OpenId` LIKE 'test%'");
            _module.Sql("INSERT INTO `MGF_WeixinBindData` (`TenantId`, `UserId`, `OpenId`) VALUES (9075, 1, 'test-a'), (NULL, 2, 'test-host'), (9076, 3, 'test-b')");
            _module.Sql("DELETE FROM `MGF_WeixinTicketData` WHERE `AppId` LIKE 'test%'");
            _module.Sql("INSERT INTO `MGF_WeixinTicketData` (`TenantId`, `AppId`, `Ticket`) VALUES (9075, 'test-a', 'ta'), (NULL, 'test-host', 'th'), (9076, 'test-b', 'tb')");
            using (_module.Session.Use(9075, null))
            using (_module.UnitOfWork.Begin())
            {
                var binds = _module.Resolve<IWeixinBindDataDapperRepository>();
                // The session tenant is 9075, yet all three rows come back, including the host row
                // and 9076's. The "test" prefix filter drops unrelated rows.
                var allBinds = (await binds.GetAllAsync()).Where(b => b.OpenId?.StartsWith("test") == true).ToList();
                Assert.Equal(3, allBinds.Count);
                Assert.Equal(2, Assert.Single(await binds.GetAllAsync(b => b.TenantId == null && b.OpenId == "test-host")).UserId);
                // Reads another tenant's row by its id under the 9075 session.
                Assert.Equal("test-b", (await binds.GetAsync(allBinds.Single(b => b.TenantId == 9076).Id)).OpenId);

                var tickets = _module.Resolve<IWeixinTicketDataDapperRepository>();
                var allTickets = (await tickets.GetAllAsync()).Where(t => t.AppId?.StartsWith("test") == true).ToList();
                Assert.Equal(3, allTickets.Count);
                Assert.Equal("th", Assert.Single(await tickets.GetAllAsync(t => t.TenantId == null && t.AppId == "test-host")).Ticket);
                Assert.Equal("tb", (await tickets.GetAsync(allTickets.Single(t => t.TenantId == 9076).Id)).Ticket);
            }
        }

        [Fact]
        public async Task ClassMaps_ReadTheNamedTables_WithoutTheIgnoredNavigations()
        {
            foreach (var table in new[] { "MGF_SameIdentityTenantUser", "MGF_DbTable", "MGF_DbTableFKey" })
            {
                // INSERT IGNORE leaves an existing 9077 row in place, so reruns don't fail on the
                // duplicate key.
                _module.Sql($"INSERT IGNORE INTO `{table}` (`Id`) VALUES (9077)");
            }
            using (_module.UnitOfWork.Begin())
            {
                // A found row shows that each class map names an existing table and selects only
                // columns present there, so the ignored navigation properties aren't queried.
                Assert.NotNull(await _module.Resolve<IDapperRepository<MgfSameIdentityAccountEntity, int>>().GetAsync(9077));
                Assert.NotNull(await _module.Resolve<IDapperRepository<MgfDbTableEntity, int>>().GetAsync(9077));
                Assert.NotNull(await _module.Resolve<IDapperRepository<MgfDbTableFKeyEntity, int>>().GetAsync(9077));
            }
        }
    }
}
