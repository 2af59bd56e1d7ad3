// The engine stand-in keeps one static world (objects, clock, message queue), so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
