/*
 * Seeds the host-level administrator, meaning the rows with a null TenantId: an Admin role, every
 * host-side permission granted to that role, and an admin user holding the role. Each step first
 * looks for existing rows with query filters switched off and adds only what is missing, so
 * calling Create again adds no duplicates. SaveChanges runs after each insert because later steps
 * need the Ids of the role and user just added.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Abp.Authorization;
using Mirero.Saas.Authorization.Roles;
using Mirero.Saas.Authorization.Users;
using Abp.Authorization.Roles;
using Abp.Authorization.Users;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Options;
using Mirero.Saas.EntityFrameworkCore;
using Mirero.Saas.Authorization;

namespace Mirero.Saas.EntityFrameworkCore.Seed.Host
{
    /// <summary>
    /// Holds no state beyond the injected context; the caller owns the SaasDbContext and its
    /// lifetime.
    /// </summary>
    public class HostRoleAndUserCreator
    {
        private readonly SaasDbContext _context;

        public HostRoleAndUserCreator(SaasDbContext context)
        {
            _context = context;
        }

        public void Create()
        {
            CreateHostRoleAndUsers();
        }

        private void CreateHostRoleAndUsers()
        {
            //Admin role for host

            var adminRoleForHost = _context.Roles.IgnoreQueryFilters().FirstOrDefault(r => r.TenantId == null && r.Name == "Admin");
            // IgnoreQueryFilters matters here: with ABP's tenant and soft-delete filters active,
            // an existing host role could be hidden and a second Admin role created.
            if (adminRoleForHost == null)
            {
                adminRoleForHost = _context.Roles.Add(new Role(null, "Admin", "Admin") { IsStatic = true, IsDefault = true }).Entity;
                // Saved at once so the role's Id is set before the permission query and the
                // UserRole below use it.
                _context.SaveChanges();
            }

            //Grant all permissions to admin role for host

            var grantedPermissions = _context.Permissions.IgnoreQueryFilters()
                .OfType<RolePermissionSetting>()
                .Where(p => p.TenantId == null && p.RoleId == adminRoleForHost.Id)
                .Select(p => p.Name)
                .ToList();

            // Keeps host-side permissions not yet stored for the role; if the provider defines 10
            // host permissions and 7 are already granted, only the 3 missing names are added.
            var permissions = PermissionFinder
                .GetAllPermissions(new SaasAuthorizationProvider())
                .Where(p => p.MultiTenancySides.HasFlag(Abp.MultiTenancy.MultiTenancySides.Host) &&
                    !grantedPermissions.Contains(p.Name))
                .ToList();

            // When nothing is missing, no save happens, so a rerun writes nothing.
            if (permissions.Any())
            {
                _context.Permissions.AddRange(
                    permissions.Select(permission => new RolePermissionSetting
                    {
                        TenantId = null,
                        Name = permission.Name,
                        IsGranted = true,
                        RoleId = adminRoleForHost.Id
                    })
                );
                _context.SaveChanges();
            }

            //Admin user for host

            var adminUserForHost = _context.Users.IgnoreQueryFilters().FirstOrDefault(u => u.TenantId == null && u.UserName == User.AdminUserName);
            // An existing host admin is left untouched; its password, profile and role links are
            // not reset.
            if (adminUserForHost == null)
            {
                var user = new User
                {
                    TenantId = null,
                    UserName = User.AdminUserName,
                    Name = User.AdminUserName,
                    Surname = User.AdminUserName,
                    EmailAddress = "admin@company.example",
                    UserChName = "系统超级管理员",
                    IsEmailConfirmed = true,
                    IsActive = true
                };

                // Only the hash from ASP.NET Core Identity's PasswordHasher, built with default
                // options, is stored in Password.
                user.Password = new PasswordHasher<User>(new OptionsWrapper<PasswordHasherOptions>(new PasswordHasherOptions())).HashPassword(user, "123qwe");

                // Fills the normalized name fields from UserName and EmailAddress before the user
                // is saved.
                user.SetNormalizedNames();

                adminUserForHost = _context.Users.Add(user).Entity;
                // Saved before the UserRole is built so that adminUserForHost.Id is set.
                _context.SaveChanges();

                //Assign Admin role to admin user
                _context.UserRoles.Add(new UserRole(null, adminUserForHost.Id, adminRoleForHost.Id));
                // The role link is added only together with a new user; an existing admin lacking
                // the Admin role does not receive it here.
                _context.SaveChanges();
            }
        }
    }
}
