using Xunit;

// The engine is one static world: tests that drive it run one at a time.
[CollectionDefinition("engine", DisableParallelization = true)]
public class EngineCollection
{
}
