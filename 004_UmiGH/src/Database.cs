using Umi.Core;

namespace UmiGH
{
    // It's dumb, but you can't get away with having the GH_Goo subclass and the database type be the same type
    public class Database
    {
        /// <summary>
        /// Holds the interface as given; no connection or file check happens here.
        /// </summary>
        public Database(IUmiDatabaseInterface db)
        {
            Interface = db;
        }

        public IUmiDatabaseInterface Interface { get; private set; }

        /// <summary>
        /// The duplicate shares the same interface instance rather than opening a second one.
        /// </summary>
        public Database Duplicate()
        {
            return new Database(Interface);
        }
    }
}
