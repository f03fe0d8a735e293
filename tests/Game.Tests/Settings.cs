using Xunit;

// The engine stand-in is one static world: tests that run its frames in this process take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
