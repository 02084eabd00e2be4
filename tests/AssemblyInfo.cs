using Xunit;

// The store is a process-wide singleton that writes under the working directory.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
