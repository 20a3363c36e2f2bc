/*
 * Event data that carries the IUmiDatabaseInterface given at construction, exposed read-only.
 */
using System;

namespace Umi.Core
{
    public class DatabaseUpdateEventArgs : EventArgs
    {
        public DatabaseUpdateEventArgs(IUmiDatabaseInterface database) {
            this.Database = database;
        }

        public IUmiDatabaseInterface Database { get; }
    }
}
