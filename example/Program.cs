// Boots the module, runs the host seed and prints the admin user and its role as read back from the
// database; then, as tenant 1 inside a unit of work, issues one bill number and prints it.
using Abp;
using Abp.Domain.Uow;
using Abp.Runtime.Session;
using Mirero.BillSerialNo;
using Mirero.Saas.EntityFrameworkCore;
using Mirero.Saas.EntityFrameworkCore.Seed.Host;
using Saas.SerialNo.Service;

using var bootstrapper = AbpBootstrapper.Create<SaasEntityFrameworkCoreModule>();
bootstrapper.Initialize();
var iocManager = bootstrapper.IocManager;

using (var context = iocManager.Resolve<SaasDbContext>())
{
    new HostRoleAndUserCreator(context).Create();
    var admin = context.Users.Single(u => u.TenantId == null && u.UserName == "admin");
    var roles = context.UserRoles.Where(ur => ur.UserId == admin.Id).Join(context.Roles, ur => ur.RoleId, r => r.Id, (ur, r) => r.Name);
    Console.WriteLine($"admin user: {admin.UserName} <{admin.EmailAddress}>, role: {string.Join(", ", roles)}");
}

using (iocManager.Resolve<IAbpSession>().Use(1, null))
using (var unitOfWork = iocManager.Resolve<IUnitOfWorkManager>().Begin())
{
    var serialNos = iocManager.Resolve<ISerialNoDapperRepository>();
    var yearMoth = int.Parse(DateTime.Now.ToString("yyyyMM"));
    var counter = serialNos.GetSerialNo("SO", yearMoth)
        ?? serialNos.CreateNodeSerialNo(new MgfBillSerialSniEntity { Group = "SO", YearMoth = yearMoth });
    serialNos.UpNextSerialNo(counter);
    Console.WriteLine($"bill number: SO{yearMoth}{serialNos.GetSerialNo("SO", yearMoth).Serial:D4}");
    unitOfWork.Complete();
}
