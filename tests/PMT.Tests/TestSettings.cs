using Xunit;

// The tests share one simulated PMC and the library's static state: they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
