using Xunit;

// The engine stand-in keeps its state in statics (objects, clock, PlayerPrefs), so test classes run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
