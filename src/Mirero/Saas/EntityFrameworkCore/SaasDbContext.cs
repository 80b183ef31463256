/*
 * Maps the user, role, user-role and permission entities, plus FlowLinkForestEntity, onto fixed
 * table names for EF Core. Program.cs resolves it to seed the host admin and to join user roles
 * with role names.
 */
using Abp.Authorization;
using Abp.Authorization.Roles;
using Abp.Authorization.Users;
using Microsoft.EntityFrameworkCore;
using Mirero.Framework.BillsForest;
using Mirero.Saas.Authorization.Roles;
using Mirero.Saas.Authorization.Users;

namespace Mirero.Saas.EntityFrameworkCore
{
    /// <summary>
    /// The EF Core context of the users, roles and permissions, and of the bill forest links.
    /// </summary>
    public class SaasDbContext : DbContext
    {
        /// <summary>
        /// Receives the single DbContextOptions instance that SaasEntityFrameworkCoreModule
        /// registers.
        /// </summary>
        public SaasDbContext(DbContextOptions<SaasDbContext> options)
            : base(options)
        {
        }

        public DbSet<Role> Roles { get; set; }

        public DbSet<User> Users { get; set; }

        public DbSet<UserRole> UserRoles { get; set; }

        public DbSet<PermissionSetting> Permissions { get; set; }

        public DbSet<FlowLinkForestEntity> FlowLinkForests { get; set; }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<Role>().ToTable("AbpRoles");
            modelBuilder.Entity<User>().ToTable("AbpUsers");
            modelBuilder.Entity<UserRole>().ToTable("AbpUserRoles");
            modelBuilder.Entity<PermissionSetting>().ToTable("AbpPermissions");
            // Gets no table of its own: as a subclass of PermissionSetting it shares
            // AbpPermissions under EF Core's default table-per-hierarchy mapping. A discriminator
            // column tells role rows apart from plain ones.
            modelBuilder.Entity<RolePermissionSetting>();
            modelBuilder.Entity<FlowLinkForestEntity>().ToTable("GV_FlowLinkForest");
        }
    }
}
