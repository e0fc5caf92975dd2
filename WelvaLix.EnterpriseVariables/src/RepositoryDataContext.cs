using System.Data.Linq;

namespace WelvaLix.EnterpriseVariables
{
    /// <summary>
    /// The repository's tables: the variables and the deployment targets.
    /// </summary>
    public class RepositoryDataContext : DataContext
    {
        public RepositoryDataContext(string connection)
            : base(connection)
        {
        }

        public Table<Variable> Variables
        {
            get { return this.GetTable<Variable>(); }
        }

        public Table<Target> Targets
        {
            get { return this.GetTable<Target>(); }
        }
    }
}
