using Xunit;

// The tests share the stand-in engine's static state (frame loop, Time, objects, PlayerPrefs).
[assembly: CollectionBehavior(DisableTestParallelization = true)]
