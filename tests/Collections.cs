using Xunit;

[assembly: NoExceptions]

/// <summary>The engine stand-in is one static world: its tests run one at a time.</summary>
[CollectionDefinition("engine", DisableParallelization = true)]
public class EngineCollection { }
