/*
 * Base for a migration record with a major and minor version and a name.
 */
using System;
using SQLite;
namespace SelroVik.Data.Migrations
{
    [Table("_DbMigrations")]
    public abstract class DbMigration
    {
        public int VersionMajor { get; set; }
        public int VersionMinor { get; set; }
        public string MigrationName { get; set; }

        public DbMigration(int versionMajor, int versionMinor, string name = null)
        {
            VersionMajor = versionMajor;
            VersionMinor = versionMinor;
            // An unnamed migration gets a new random GUID string, so no two unnamed instances
            // share a name.
            if (name == null)
                name = Guid.NewGuid().ToString();
            MigrationName = name;
        }
    }
}
