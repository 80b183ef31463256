/*
 * Checks that the host seeding of the Admin role, its permissions and the admin user can be rerun.
 * The first context seeds, then deletes the Pages.Tenants permission directly in the database
 * through ExecuteDelete. A second context runs the creator twice. The assertions require exactly
 * one Admin role, one admin user with an upper-cased normalized name, one user-role link and three
 * granted permissions, so a rerun restores the missing permission without duplicating the rest.
 */
using Microsoft.EntityFrameworkCore;
using Mirero.Saas.EntityFrameworkCore;
using Mirero.Saas.EntityFrameworkCore.Seed.Host;
using Xunit;

namespace Mirero.Tests
{
    [Collection("module")]
    public class HostSeedTests
    {
        private readonly ModuleFixture _module;

        public HostSeedTests(ModuleFixture module)
        {
            _module = module;
        }

        [Fact]
        public void Create_SeedsAdminRolePermissionsAndUser_AndARerunAddsOnlyWhatIsMissing()
        {
            using (var context = _module.Resolve<SaasDbContext>())
            {
                new HostRoleAndUserCreator(context).Create();
                context.Permissions.Where(p => p.Name == "Pages.Tenants").ExecuteDelete();
            }

            using (var context = _module.Resolve<SaasDbContext>())
            {
                new HostRoleAndUserCreator(context).Create();
                new HostRoleAndUserCreator(context).Create();

                var role = context.Roles.Single(r => r.TenantId == null && r.Name == "Admin");
                var granted = context.Permissions.Where(p => p.TenantId == null && p.IsGranted).Select(p => p.Name).OrderBy(n => n).ToList();
                Assert.Equal(new[] { "Pages.Roles", "Pages.Tenants", "Pages.Users" }, granted);
                var admin = context.Users.Single(u => u.TenantId == null && u.UserName == "admin");
                Assert.Equal("ADMIN", admin.NormalizedUserName);
                Assert.Equal(role.Id, context.UserRoles.Single(ur => ur.UserId == admin.Id).RoleId);
            }
        }
    }
}
