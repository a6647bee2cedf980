// Windows Forms under Mono is not safe across threads: the test classes run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
