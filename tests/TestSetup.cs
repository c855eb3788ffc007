// The engine stand-in is one world per process: tests that run frames take turns.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
