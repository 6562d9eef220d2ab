/*
 * Generic data access for one entity type over ApplicationDbContext. AddAsync, UpdateAsync and
 * DeleteAsync change the tracker and save at once through the context's audited SaveChangesAsync.
 * Update and Delete only mark the entry and leave the save to a later call on the same context,
 * such as CommitTransactionAsync.
 */
using Application.Interfaces;
using Infrastructure.Persistence.Contexts;
using Microsoft.EntityFrameworkCore;

namespace Infrastructure.Persistence.Repositories
{
    public class RepositoryAsync<TEntity> : IRepository<TEntity> where TEntity : class
    {
        protected readonly ApplicationDbContext _dbContext;

        public RepositoryAsync(ApplicationDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        /// <summary>
        /// FindAsync returns an instance the context already tracks without a query, and otherwise
        /// queries by key. The entity's key must be a single property of the matching type.
        /// </summary>
        public virtual async Task<TEntity> GetByIdAsync(int id, CancellationToken cancellationToken)
        {
            return await _dbContext.Set<TEntity>().FindAsync(new object[] { id }, cancellationToken);
        }
        public virtual async Task<TEntity> GetByIdAsync(long id, CancellationToken cancellationToken)
        {
            return await _dbContext.Set<TEntity>().FindAsync(new object[] { id }, cancellationToken);
        }
        public async Task<IReadOnlyList<TEntity>> GetPagedReponseAsync(int pageNumber, int pageSize, CancellationToken cancellationToken)
        {
            // pageNumber starts at 1. For example, page 3 with size 20 skips 40 rows and takes the
            // next 20. Rows are ordered by their key, so pages neither overlap nor skip rows.
            var keys = _dbContext.Model.FindEntityType(typeof(TEntity)).FindPrimaryKey().Properties;
            var rows = _dbContext.Set<TEntity>().OrderBy(e => EF.Property<object>(e, keys[0].Name));
            foreach (var key in keys.Skip(1))
                rows = rows.ThenBy(e => EF.Property<object>(e, key.Name));
            return await rows
                .Skip((pageNumber - 1) * pageSize)
                .Take(pageSize)
                .AsNoTracking()
                .ToListAsync();
        }
        public async Task<TEntity> AddAsync(TEntity entity, CancellationToken cancellationToken)
        {
            await _dbContext.Set<TEntity>().AddAsync(entity, cancellationToken);
            await _dbContext.SaveChangesAsync();
            return entity;
        }

        public async Task UpdateAsync(TEntity entity, CancellationToken cancellationToken)
        {
            // Setting the whole entry to Modified attaches a detached entity and flags every
            // property, so the update writes all columns and the audit hook lists each one as
            // changed.
            _dbContext.Entry(entity).State = EntityState.Modified;
            await _dbContext.SaveChangesAsync();
        }

        public async Task DeleteAsync(TEntity entity, CancellationToken cancellationToken)
        {
            _dbContext.Set<TEntity>().Remove(entity);
            await _dbContext.SaveChangesAsync();
        }

        public void Update(TEntity entity, CancellationToken cancellationToken)
        {
            _dbContext.Entry(entity).State = EntityState.Modified;
        }

        public void Delete(TEntity entity, CancellationToken cancellationToken)
        {
            // Only marks the entity Deleted, attaching it if detached; nothing reaches the
            // database until a later save.
            _dbContext.Set<TEntity>().Remove(entity);
        }

        public async Task<IReadOnlyList<TEntity>> GetAllAsync(CancellationToken cancellationToken)
        {
            // Loads the whole table as tracked entities, so later changes to them are written by
            // the next SaveChangesAsync.
            return await _dbContext.Set<TEntity>().ToListAsync();
        }
    }
}
