using Xunit;

// The library keeps its settings in globals and works in the current directory, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
