/*
 * These are const fields, so each caller compiles the table name and schema into its own code.
 */
namespace Fendarel.App.Pwa.v2.Shared.Constants;

public static class DefaultConstants
{
    public const string SQLCacheTableName = "DistributedCache";
    public const string SQLCacheSchema = "dbo";
}
