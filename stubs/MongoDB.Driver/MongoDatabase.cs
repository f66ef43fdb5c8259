// Stand-in for MongoDB.Driver.MongoDatabase, the database handle of the legacy MongoDB C# driver.
// No served MongoDB package holds that type any more; IMongoDBService names it in a signature
// that nothing implements or calls, so this empty type only lets DataAccessService build.
namespace MongoDB.Driver
{
    public class MongoDatabase
    {
    }
}
