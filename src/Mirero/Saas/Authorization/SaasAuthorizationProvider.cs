/*
 * Defines the application's page permissions and the user and role entity types. ABP calls
 * SetPermissions when it builds its permission list. User adds a UserChName column to the user
 * base, and Role's constructor fills the tenant, name and display name.
 */
using Abp.Authorization;
using Abp.Authorization.Roles;
using Abp.Authorization.Users;
using Abp.MultiTenancy;

namespace Mirero.Saas.Authorization
{
    /// <summary>
    /// The permissions of the application. Pages.Tenants is a host-side permission only.
    /// </summary>
    public class SaasAuthorizationProvider : AuthorizationProvider
    {
        public override void SetPermissions(IPermissionDefinitionContext context)
        {
            context.CreatePermission("Pages.Users");
            context.CreatePermission("Pages.Roles");
            // Only the host may be granted this permission. The two permissions above give no side
            // and so take ABP's default, which covers both host and tenants.
            context.CreatePermission("Pages.Tenants", multiTenancySides: MultiTenancySides.Host);
        }
    }
}

namespace Mirero.Saas.Authorization.Users
{
    public class User : AbpUserBase
    {
        public string UserChName { get; set; }
    }
}

namespace Mirero.Saas.Authorization.Roles
{
    public class Role : AbpRoleBase
    {
        public Role(int? tenantId, string name, string displayName)
        {
            TenantId = tenantId;
            Name = name;
            DisplayName = displayName;
        }
    }
}
