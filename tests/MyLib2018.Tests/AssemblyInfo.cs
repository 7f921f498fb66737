using Xunit;

// The library's state is static and the module stand-in holds one port: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
