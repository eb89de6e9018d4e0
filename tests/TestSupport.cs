// The engine stand-in is one process-wide world, so tests run one at a time.
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
