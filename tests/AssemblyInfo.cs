using Xunit;

// The application's folders (XML_FILE_PATH, DATA_FILE_PATH) and its singletons are static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
