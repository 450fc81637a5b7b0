using Xunit;

// The parts keep their settings in statics (GLOBAL.CONFIG, GeneralProperties): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
