using System;
using System.IO;
using Xunit;

// The stand-ins read one folder named by an environment variable, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AlroRo.Tests
{
    /// <summary>
    /// A fresh folder with the given cameras.txt, named to the stand-ins through CAMERA_STANDIN_DIR.
    /// </summary>
    public sealed class StandInFolder : IDisposable
    {
        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N"));

        public StandInFolder(params string[] cameras)
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllLines(PathOf("cameras.txt"), cameras);
            Environment.SetEnvironmentVariable("CAMERA_STANDIN_DIR", Folder);
        }

        public string PathOf(string name) => Path.Combine(Folder, name);

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("CAMERA_STANDIN_DIR", null);
            Directory.Delete(Folder, true);
        }
    }
}
