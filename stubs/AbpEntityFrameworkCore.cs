// Stand-in for Abp.EntityFrameworkCore, which no registry here serves: Abp's IRepository over an EF
// Core DbContext. No EF unit of work runs, so every write is saved at once.
using Abp.Domain.Entities;
using Abp.Domain.Repositories;
using Microsoft.EntityFrameworkCore;

namespace Abp.EntityFrameworkCore.Repositories
{
    public class EfCoreRepositoryBase<TEntity, TPrimaryKey> : AbpRepositoryBase<TEntity, TPrimaryKey> where TEntity : class, IEntity<TPrimaryKey>
    {
        private readonly DbContext _context;

        public EfCoreRepositoryBase(DbContext context)
        {
            _context = context;
        }

        public override IQueryable<TEntity> GetAll()
        {
            return _context.Set<TEntity>();
        }

        public override Task<IQueryable<TEntity>> GetAllAsync()
        {
            return Task.FromResult(GetAll());
        }

        public override TEntity Insert(TEntity entity)
        {
            return Save(_context.Add(entity).Entity);
        }

        public override TEntity Update(TEntity entity)
        {
            return Save(_context.Update(entity).Entity);
        }

        public override void Delete(TEntity entity)
        {
            Save(_context.Remove(entity).Entity);
        }

        public override void Delete(TPrimaryKey id)
        {
            Delete(_context.Set<TEntity>().Find(id));
        }

        private TEntity Save(TEntity entity)
        {
            _context.SaveChanges();
            return entity;
        }
    }
}
