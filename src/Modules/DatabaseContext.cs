/*
 * An Entity Framework context that exposes the stored LibraryClassModel rows through the
 * LibraryClass set.
 */
using BIMLib.Models;
using System.Data.Entity;
using System.Data.SQLite;

namespace BIMLib.Modules
{
    public class DatabaseContext : DbContext
    {
        public DbSet<LibraryClassModel> LibraryClass { get; set; }
    }
}
