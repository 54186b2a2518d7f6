using Xunit;

// The screens share the UI thread, the settings and the simulated PLC: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
