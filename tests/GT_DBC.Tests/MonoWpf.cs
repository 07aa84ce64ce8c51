// Sets up the shared WPF facade (tests/Shared/GTMonoWpf.cs) for this test assembly before any test runs.
[assembly: Xunit.TestFramework("Tests.Shared.GTMonoWpf+Framework", "GT_DBC.Tests")]
