using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DALVABEX.Tests
{
    /// <summary>Gives each test its own copy of the shipped store at Data/data.db.</summary>
    public abstract class StoreTest
    {
        protected static readonly string Base = AppDomain.CurrentDomain.BaseDirectory;

        protected StoreTest()
        {
            Directory.CreateDirectory(Path.Combine(Base, "Data"));
            File.Copy(Path.Combine(Base, "Store", "data.db"), Path.Combine(Base, "Data", "data.db"), true);
        }
    }
}
