using Abp;
using Abp.Domain.Uow;
using Abp.Runtime.Session;
using Mirero.Database;
using Mirero.Saas.EntityFrameworkCore;
using Xunit;

namespace Mirero.Tests
{
    /// <summary>
    /// Boots the module once, against the database db/start makes. Tests resolve what they call from
    /// it, set the tenant with Session.Use and call inside UnitOfWork.Begin(), as callers do.
    /// </summary>
    public class ModuleFixture : IDisposable
    {
        private readonly AbpBootstrapper _bootstrapper = AbpBootstrapper.Create<SaasEntityFrameworkCoreModule>();

        public ModuleFixture()
        {
            _bootstrapper.Initialize();
        }

        public T Resolve<T>()
        {
            return _bootstrapper.IocManager.Resolve<T>();
        }

        public IAbpSession Session => Resolve<IAbpSession>();

        public IUnitOfWorkManager UnitOfWork => Resolve<IUnitOfWorkManager>();

        /// <summary>
        /// Runs the tests' own setup and check SQL.
        /// </summary>
        public void Sql(string sql, object param = null)
        {
            Resolve<ISqlExecutor>().Execute(sql, param);
        }

        public List<T> Query<T>(string sql, object param = null)
        {
            return Resolve<ISqlExecutor>().Query<T>(sql, param).ToList();
        }

        public void Dispose()
        {
            _bootstrapper.Dispose();
        }
    }

    [CollectionDefinition("module")]
    public class ModuleCollection : ICollectionFixture<ModuleFixture>
    {
    }
}
