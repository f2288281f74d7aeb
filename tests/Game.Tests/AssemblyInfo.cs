// The engine, Scene, PlayerPrefs and DataContainer are static state: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
