using Xunit;

// The game keeps its state in Globals: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
