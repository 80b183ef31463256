/*
 * Exercises the bill link, bill entity and bill forest repositories against tables that the tests
 * set up themselves. The constructor builds the source, target and link tables, seeds one source
 * row for each of two tenants plus a target row, and registers both bill types' names and titles.
 * The link tests read and write under Session.Use, so tenant stamping and filtering show in the
 * results. Every repository call runs inside UnitOfWork.Begin(), and a last block without a
 * session tenant checks that the tenant-bound calls throw.
 */
using Saas.BillPushed.Domain;
using Saas.BillPushed.Service.Repositories;
using Saas.BillsForest.Repositories;
using Saas.BillsForest.Share;
using Xunit;

namespace Mirero.Tests
{
    /// <summary>
    /// Source bill type TestSrc (link table TestSrc_R) pushed down to target type TestTgt.
    /// </summary>
    [Collection("module")]
    public class BillLinkTests
    {
        private readonly ModuleFixture _module;

        public BillLinkTests(ModuleFixture module)
        {
            _module = module;
            // xUnit builds a new instance for each test, so this reset runs before every test. The
            // tables are created if absent and then emptied, not dropped.
            foreach (var table in new[] { "TestSrc", "TestTgt" })
            {
                _module.Sql($"CREATE TABLE IF NOT EXISTS `{table}` (`Id` INT PRIMARY KEY, `TenantId` INT, `BillNo` VARCHAR(32), `ApproveStatus` INT, `Remark` VARCHAR(32))");
                _module.Sql($"DELETE FROM `{table}`");
            }
            _module.Sql("CREATE TABLE IF NOT EXISTS `TestSrc_R` (`Id` INT AUTO_INCREMENT PRIMARY KEY, `TenantId` INT NOT NULL, `SourceId` INT, `TargetId` INT, " +
                "`TargetName` VARCHAR(64), `TargetTitle` VARCHAR(64), `TargetTableName` VARCHAR(64))");
            _module.Sql("DELETE FROM `TestSrc_R`");
            // Source 1 belongs to tenant 9061 with approve status 2, and source 2 belongs to 9062
            // with status 1. Target 5 belongs to 9061. The tenant-filtered reads below are checked
            // against this split.
            _module.Sql("INSERT INTO `TestSrc` VALUES (1, 9061, 'S-001', 2, 'r1'), (2, 9062, 'S-002', 1, 'r2')");
            _module.Sql("INSERT INTO `TestTgt` VALUES (5, 9061, 'T-005', 0, NULL)");
            // Deletes before inserting, so reruns don't duplicate the names and titles that the
            // link reads join in.
            _module.Sql("DELETE FROM `MGF_BillTableInfo` WHERE `BillType` IN ('TestSrc', 'TestTgt')");
            _module.Sql("INSERT INTO `MGF_BillTableInfo` (`BillType`, `BillName`, `BillTitle`) VALUES ('TestSrc', 'Source bill', 'Source title'), ('TestTgt', 'Target bill', 'Target title')");
        }

        /// <summary>
        /// Every link points at target 5 in TestTgt; only the source id differs.
        /// </summary>
        private static LinkDownBase Link(int sourceId)
        {
            return new LinkDownBase { SourceId = sourceId, TargetId = 5, TargetName = "Target bill", TargetTitle = "Target title", TargetTableName = "TestTgt" };
        }

        [Fact]
        public async Task PushTarget_SavesAndRemovesTheSessionTenantsLinks()
        {
            var repository = _module.Resolve<IPushTargetDapperRepository>();
            // Tenant 9062 saves a link first, so the later remove has another tenant's row on the
            // same target that it must leave alone.
            using (_module.Session.Use(9062, null))
            using (_module.UnitOfWork.Begin())
            {
                await repository.SaveLinkDownAsync("TestSrc", Link(2));
            }
            using (_module.Session.Use(9061, null))
            using (_module.UnitOfWork.Begin())
            {
                // The padded type name still resolves to the TestSrc_R link table. The saved link
                // comes back stamped with the session tenant, 9061.
                Assert.Equal(9061, ((LinkDownBase)await repository.SaveLinkDownAsync(" TestSrc ", Link(1))).TenantId);
                Assert.Equal(new[] { 9061, 9062 }, _module.Query<int>("SELECT `TenantId` FROM `TestSrc_R` WHERE `TargetId` = 5 ORDER BY `TenantId`"));

                // Removes by type and target id. Only the session tenant's row goes, so 9062's row
                // survives.
                await repository.RemoveLinkDownAsync("TestSrc", 5);
                Assert.Equal(new[] { 9062 }, _module.Query<int>("SELECT `TenantId` FROM `TestSrc_R`"));
                // A bill type with no link table makes the save fail.
                await Assert.ThrowsAnyAsync<Exception>(() => repository.SaveLinkDownAsync("TestNone", Link(1)));
            }
            // There is no Session.Use here, so the tenant is unset and the save is expected to
            // throw.
            using (_module.UnitOfWork.Begin())
            {
                await Assert.ThrowsAnyAsync<Exception>(() => repository.SaveLinkDownAsync("TestSrc", Link(1)));
            }
        }

        [Fact]
        public async Task LinkDown_ReadsDownAndUpLinksAndSourceStatus_OfTheSessionTenant()
        {
            // Link rows for both tenants on target 5, with TargetTitle left NULL.
            _module.Sql("INSERT INTO `TestSrc_R` (`TenantId`, `SourceId`, `TargetId`, `TargetName`, `TargetTableName`) VALUES (9061, 1, 5, 'Target bill', 'TestTgt'), (9062, 2, 5, 'Target bill', 'TestTgt')");
            var repository = _module.Resolve<ILinkDownDapperRepository>();
            using (_module.Session.Use(9061, null))
            using (_module.UnitOfWork.Begin())
            {
                // Tenant 9061 sees only its own row, though 9062 also links to target 5.
                Assert.Equal(5, Assert.Single(await repository.GetAllLinkDwonAsync("TestSrc", 1)).TargetId);
                var down = Assert.Single(await repository.GetAllLinkDwonAsync("TestSrc", 1, "TestTgt"));
                // The link rows hold no title, so "Target title" can only come from the
                // MGF_BillTableInfo row. The bill number comes from the TestTgt row.
                Assert.Equal(("T-005", "Target title"), (down.TargetBillNo, down.TargetTitle));
                var up = Assert.Single(await repository.GetAllLinkUpAsync("TestSrc", "TestTgt", 5));
                // The up link reads the source bill number from TestSrc, and its name and title
                // from MGF_BillTableInfo. Tenant 9062's link to the same target is filtered out.
                Assert.Equal((1, "S-001", "Source bill", "Source title"), (up.SourceId, up.SourceBillNo, up.SourceName, up.SourceTitle));
                Assert.Equal(2, (await repository.GetSourceApproveStatusAsync("TestSrc", 1)).ApproveStatus);
                // Source 2 belongs to tenant 9062, so under 9061 the status read returns null.
                Assert.Null(await repository.GetSourceApproveStatusAsync("TestSrc", 2));

                // An unknown source type throws, and so does an unknown target type.
                await Assert.ThrowsAnyAsync<Exception>(() => repository.GetAllLinkDwonAsync("TestNone", 1));
                await Assert.ThrowsAnyAsync<Exception>(() => repository.GetAllLinkDwonAsync("TestSrc", 1, "TestNone"));
            }
            using (_module.UnitOfWork.Begin())
            {
                await Assert.ThrowsAnyAsync<Exception>(() => repository.GetAllLinkDwonAsync("TestSrc", 1));
            }
        }

        /// <summary>
        /// Adds the Remark column, so the generic GetBillFullAsync is checked for reading a column
        /// beyond those of BillFullApproveWithBillNo.
        /// </summary>
        public class TestBill : BillFullApproveWithBillNo
        {
            public string Remark { get; set; }
        }

        [Fact]
        public async Task BillEntity_ReadsBillRowsByTableName_AndRejectsOtherNames()
        {
            // No session tenant is set, and row 2 belongs to 9062, yet these reads succeed by
            // table name and id alone.
            using (_module.UnitOfWork.Begin())
            {
                var repository = _module.Resolve<IBillEntityRepository>();

                // AnyAsync takes the id first and the table name second; the other calls take them
                // the other way round.
                Assert.True(await repository.AnyAsync("1", "TestSrc"));
                Assert.False(await repository.AnyAsync("9", "TestSrc"));
                Assert.Equal(2, (await repository.GetApproveStatusAsync("TestSrc", "1")).ApproveStatus);
                Assert.Equal("S-002", (await repository.GetBillFullAsync("TestSrc", "2")).BillNo);
                Assert.Equal("r1", (await repository.GetBillFullAsync<TestBill>("TestSrc", "1")).Remark);
                // A table name carrying a backtick and a statement break is rejected with exactly
                // ArgumentException.
                await Assert.ThrowsAsync<ArgumentException>(() => repository.GetBillFullAsync("TestSrc`; --", "1"));
            }
        }

        [Fact]
        public async Task BillForest_InsertsFindsUpdatesAndDeletesLinks()
        {
            // Clears rows from earlier runs, so the Single and Empty checks see only this test's
            // row.
            _module.Sql("DELETE FROM `GV_FlowLinkForest` WHERE `LastBillName` = 'TestTgt'");
            using (_module.UnitOfWork.Begin())
            {
                var repository = _module.Resolve<IBillForestRepository>();
                // The relation string chains segments with '>'. The checks below find the row by
                // any whole segment.
                var target = await repository.InsertAndGetIdAsync(new FlowLinkTarget { LastBillId = "5", LastBillName = "TestTgt", BillFullRelation = "TestSrc:1>TestTgt(A):5" });
                Assert.True(target.Id > 0);
                Assert.Equal(target.Id, Assert.Single(await repository.GetTargetOfLastAsync("5", "TestTgt")).Id);
                Assert.Contains(await repository.GetTargetRelationLinksAsync("TestSrc:1"), t => t.Id == target.Id);
                Assert.Contains(await repository.GetTargetRelationLinksAsync("TestTgt(A):5"), t => t.Id == target.Id);
                // "Src:1" is a substring of a segment and "TestSrc:" is a prefix of one. The test
                // requires that neither of them matches.
                Assert.DoesNotContain(await repository.GetTargetRelationLinksAsync("Src:1"), t => t.Id == target.Id);
                Assert.DoesNotContain(await repository.GetTargetRelationLinksAsync("TestSrc:"), t => t.Id == target.Id);

                // Updates first through the inserted object, then through a fresh object that
                // carries only Id and the last-bill fields, so the row is found by Id. Fresh
                // resolves read each result back.
                target.LastBillId = "6";
                await repository.UpdateAsync(target);
                Assert.Single(await _module.Resolve<IBillForestRepository>().GetTargetOfLastAsync("6", "TestTgt"));
                await _module.Resolve<IBillForestRepository>().UpdateAsync(new FlowLinkTarget { Id = target.Id, LastBillId = "7", LastBillName = "TestTgt" });
                Assert.Single(await _module.Resolve<IBillForestRepository>().GetTargetOfLastAsync("7", "TestTgt"));

                await repository.DeleteAsync(target.Id);
                Assert.Empty(await _module.Resolve<IBillForestRepository>().GetTargetOfLastAsync("7", "TestTgt"));
            }
        }
    }
}
