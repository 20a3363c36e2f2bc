/*
 * Wraps a Database so it can travel through Grasshopper wires as a single generic item. The
 * wrapper counts as valid only when it has an interface and a file exists at that interface's
 * path.
 */
using System.IO;

using Grasshopper.Kernel.Types;

using Umi.Core;

namespace UmiGH
{
    public class DatabaseGoo : GH_Goo<Database>
    {
        public DatabaseGoo()
        {

        }

        public DatabaseGoo(IUmiDatabaseInterface db)
        {
            Value = new(db);
        }

        public override IGH_Goo Duplicate()
        {
            // Duplicate builds a new Database around the same interface object, so copies share
            // one interface.
            return new DatabaseGoo() { Value = Value.Duplicate() };
        }

        public override bool IsValid
        {
            get
            {
                return Value.Interface != null && File.Exists(Value.Interface.Path);
            }
        }

        public override string ToString()
        {
            return "UMI database at " + Value.Interface.Path;
        }

        public override string TypeDescription
        {
            get
            {
                return "UMI database with settings cache";
            }
        }

        public override string TypeName
        {
            get
            {
                return "Database";
            }
        }
    }
}
