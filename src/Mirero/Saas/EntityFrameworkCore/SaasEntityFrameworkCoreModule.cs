/*
 * Wires the data layer into ABP at startup. PreInitialize turns on multi-tenancy and fixes the
 * default connection string before Initialize runs. Initialize registers this assembly's
 * conventional services, the open generic Dapper and EF repositories, one shared options instance
 * and a transient context. It then tells DapperExtensions where to look for class maps.
 */
using System.Reflection;
using Abp;
using Abp.Dapper.Repositories;
using Abp.Domain.Repositories;
using Abp.EntityFrameworkCore.Repositories;
using Abp.Modules;
using Castle.MicroKernel.Registration;
using Microsoft.EntityFrameworkCore;

namespace Mirero.Saas.EntityFrameworkCore
{
    /// <summary>
    /// Registers the repositories of this assembly and joins them to MariaDB: the connection string
    /// is ConnectionStrings__Default from the environment, else the database db/start makes.
    /// </summary>
    [DependsOn(typeof(AbpKernelModule))]
    public class SaasEntityFrameworkCoreModule : AbpModule
    {
        public override void PreInitialize()
        {
            Configuration.MultiTenancy.IsEnabled = true;
            Configuration.DefaultNameOrConnectionString = Environment.GetEnvironmentVariable("ConnectionStrings__Default")
                ?? "Server=localhost;Database=mirero;User=mirero;Password=mirero";
        }

        public override void Initialize()
        {
            var assembly = typeof(SaasEntityFrameworkCoreModule).GetTypeInfo().Assembly;
            IocManager.RegisterAssemblyByConvention(assembly);
            // The server version is given rather than detected, so building these options opens no
            // connection.
            var options = new DbContextOptionsBuilder<SaasDbContext>()
                .UseMySql(Configuration.DefaultNameOrConnectionString, new MariaDbServerVersion(new Version(10, 11)))
                .Options;
            // Transient lifestyles hand out a new instance on each Resolve, so each caller
            // disposes the context it gets, as Program.cs does with its using block.
            IocManager.IocContainer.Register(
                Component.For(typeof(IDapperRepository<,>)).ImplementedBy(typeof(DapperRepository<,>)).LifestyleTransient(),
                Component.For(typeof(IRepository<,>)).ImplementedBy(typeof(EfCoreRepositoryBase<,>)).LifestyleTransient(),
                Component.For<DbContextOptions<SaasDbContext>>().Instance(options),
                Component.For<SaasDbContext, DbContext>().LifestyleTransient());
            // Lets DapperExtensions find class mappers declared in this assembly before it falls
            // back to its automatic mapper.
            global::DapperExtensions.DapperExtensions.SetMappingAssemblies(new[] { assembly });
        }
    }
}
