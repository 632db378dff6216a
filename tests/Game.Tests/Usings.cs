// Every test drives the one engine of this process: they run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
