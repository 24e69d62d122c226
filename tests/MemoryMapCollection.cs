using Xunit;

namespace Tests
{
    /// <summary>MemoryMap.Instance is one per process: the tests that use it run one after another.</summary>
    [CollectionDefinition("MemoryMap", DisableParallelization = true)]
    public class MemoryMapCollection { }
}
