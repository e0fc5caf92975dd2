// Stand-in for LINQ to SQL's Table<TEntity> (System.Data.Linq): the rows that its DataContext
// read, queried in memory.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace System.Data.Linq
{
    public sealed class Table<TEntity> : IQueryable<TEntity> where TEntity : class
    {
        private readonly IQueryable<TEntity> rows;

        internal Table(DataContext context, List<TEntity> rows)
        {
            this.Context = context;
            // Queries run in memory over the rows read once, unlike LINQ to SQL, which translates
            // them into SQL.
            this.rows = rows.AsQueryable();
        }

        public DataContext Context { get; private set; }

        public Type ElementType
        {
            get { return typeof(TEntity); }
        }

        public Expression Expression
        {
            get { return this.rows.Expression; }
        }

        public IQueryProvider Provider
        {
            get { return this.rows.Provider; }
        }

        public IEnumerator<TEntity> GetEnumerator()
        {
            return this.rows.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
