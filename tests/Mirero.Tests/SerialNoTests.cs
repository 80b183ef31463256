/*
 * Checks the serial number rules and counters through two repositories. The constructor clears
 * both tables for tenants 9041 and 9042, and gives each tenant an Order rule with its own code.
 * ISerialNoRepository takes the tenant as an argument. ISerialNoDapperRepository takes the tenant
 * from the session and throws without one.
 */
using Mirero.BillSerialNo;
using Saas.SerialNo.Service;
using Saas.SerialNo.Service.Repositories;
using Xunit;

namespace Mirero.Tests
{
    [Collection("module")]
    public class SerialNoTests
    {
        private readonly ModuleFixture _module;

        public SerialNoTests(ModuleFixture module)
        {
            _module = module;
            _module.Sql("DELETE FROM `MGF_BillSerial` WHERE `TenantId` IN (9041, 9042)");
            _module.Sql("DELETE FROM `MGF_BillSerialEntity` WHERE `TenantId` IN (9041, 9042)");
            _module.Sql("INSERT INTO `MGF_BillSerial` (`TenantId`, `BillType`, `Code`) VALUES (9041, 'Order', 'OR41'), (9042, 'Order', 'OR42')");
        }

        [Fact]
        public async Task SerialNoRepository_FindsTheTenantsRule_CreatesReadsAndAdvancesItsCounter()
        {
            using (_module.UnitOfWork.Begin())
            {
                var repository = _module.Resolve<ISerialNoRepository>();

                Assert.Equal("OR42", (await repository.GetNoGenerateGroupAsync("Order", 9042)).Code);
                // The counter is created for 9042, starting at 5.
                var counter = await repository.InitSerialAsync(new MgfBillSerialSniEntity { Group = "OR42", YearMoth = 202612, Serial = 5 }, 9042);
                Assert.True(counter.Id > 0);
                await repository.UpNextSerialNumberAsync(counter.Id, 9042);
                // Advancing with tenant 9041 leaves 9042's counter alone, so it goes from 5 to 6,
                // not 7.
                await repository.UpNextSerialNumberAsync(counter.Id, 9041);

                Assert.Equal(6, (await repository.GetSerialNumberAsync("OR42", 202612, 9042)).Serial);
                // The counter belongs to 9042, so a read for 9041 finds nothing.
                Assert.Null(await repository.GetSerialNumberAsync("OR42", 202612, 9041));
            }
        }

        [Fact]
        public void SerialNoDapperRepository_UsesTheSessionTenant_AndThrowsWithoutOne()
        {
            var repository = _module.Resolve<ISerialNoDapperRepository>();
            using (_module.Session.Use(9041, null))
            using (_module.UnitOfWork.Begin())
            {
                Assert.Equal("OR41", repository.GetSerialNoGroup("Order").Code);
                Assert.Equal("Order", repository.GetSerialNoGroupByCode("OR41").BillType);
                // OR42 is tenant 9042's code, so under the 9041 session it is not found.
                Assert.Null(repository.GetSerialNoGroupByCode("OR42"));
                // Created without a Serial, so one advance reads back 1.
                var counter = repository.CreateNodeSerialNo(new MgfBillSerialSniEntity { Group = "OR41", YearMoth = 202612 });
                Assert.True(counter.Id > 0);
                repository.UpNextSerialNo(counter);
                Assert.Equal(1, repository.GetSerialNo("OR41", 202612).Serial);
            }

            // No session tenant is set, so both the rule read and the counter creation throw.
            using (_module.UnitOfWork.Begin())
            {
                Assert.ThrowsAny<Exception>(() => repository.GetSerialNoGroup("Order"));
                Assert.ThrowsAny<Exception>(() => repository.CreateNodeSerialNo(new MgfBillSerialSniEntity { Group = "OR41", YearMoth = 202612 }));
            }
        }
    }
}
