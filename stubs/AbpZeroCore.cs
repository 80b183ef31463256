// Stand-in for Abp.ZeroCore, which no registry here serves: the user, user-role, role and
// permission entities with the members the host seed and NotificationRepository use.
using Abp.Domain.Entities;

namespace Abp.Authorization.Users
{
    /// <summary>
    /// In this stub the user derives from Entity&lt;long&gt; alone. In Abp.ZeroCore it is a full
    /// audited entity implementing IMayHaveTenant, so audit columns and tenant filtering are absent
    /// here.
    /// </summary>
    public abstract class AbpUserBase : Entity<long>
    {
        public const string AdminUserName = "admin";

        public int? TenantId { get; set; }

        public string UserName { get; set; }

        public string NormalizedUserName { get; set; }

        public string Name { get; set; }

        public string Surname { get; set; }

        public string EmailAddress { get; set; }

        public string NormalizedEmailAddress { get; set; }

        public bool IsEmailConfirmed { get; set; }

        public string PhoneNumber { get; set; }

        public string Password { get; set; }

        public bool IsActive { get; set; }

        public void SetNormalizedNames()
        {
            NormalizedUserName = UserName.ToUpperInvariant();
            NormalizedEmailAddress = EmailAddress?.ToUpperInvariant();
        }
    }

    public class UserRole : Entity<long>
    {
        public UserRole(int? tenantId, long userId, int roleId)
        {
            TenantId = tenantId;
            UserId = userId;
            RoleId = roleId;
        }

        public int? TenantId { get; set; }

        public long UserId { get; set; }

        public int RoleId { get; set; }
    }
}

namespace Abp.Authorization.Roles
{
    public abstract class AbpRoleBase : Entity<int>
    {
        public int? TenantId { get; set; }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public bool IsStatic { get; set; }

        public bool IsDefault { get; set; }
    }

    public class RolePermissionSetting : PermissionSetting
    {
        public int RoleId { get; set; }
    }
}

namespace Abp.Authorization
{
    public abstract class PermissionSetting : Entity<long>
    {
        public int? TenantId { get; set; }

        public string Name { get; set; }

        public bool IsGranted { get; set; }
    }
}
