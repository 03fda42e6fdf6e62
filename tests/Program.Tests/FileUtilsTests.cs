/*
 * Checks that FileUtils.DownloadAndSaveFile copies a file: URL's bytes whole to the target path
 * and reports progress ending at 1. It also checks that a missing source returns false and leaves
 * neither the target nor any .download file in the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class FileUtilsTests
    {
        /// <summary>
        /// Collects every reported progress value in order, so the last one can be checked.
        /// </summary>
        class Recorder : IProgress<float>
        {
            public readonly List<float> Values = new List<float>();
            public void Report(float value) => Values.Add(value);
        }

        [Fact]
        public void ADownloadIsSavedWholeOrNotAtAll()
        {
            var dir = Player.FreshData();
            var source = Path.Combine(dir, "source.bin");
            File.WriteAllBytes(source, new byte[] { 1, 2, 3, 4 });
            var saved = Path.Combine(dir, "Courses", "video.mp4");
            var missing = Path.Combine(dir, "Courses", "none.mp4");
            var progress = new Recorder();
            // Nullable, so an assertion fails if the async probe never got as far as setting it.
            bool? ok = null, failed = null;

            UiScene.Run(() =>
            {
                Scenes.Build.Object<Probe>("Probe").Begin = async _ =>
                {
                    ok = await FileUtils.DownloadAndSaveFile(saved, "file://" + source, null, progress);
                    failed = await FileUtils.DownloadAndSaveFile(missing, "file://" + Path.Combine(dir, "absent.bin"));
                };
            }, "wait 1");

            Assert.True(ok);
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, File.ReadAllBytes(saved));
            Assert.Equal(1f, progress.Values[progress.Values.Count - 1]);
            Assert.False(failed);
            Assert.False(File.Exists(missing));
            Assert.Empty(Directory.GetFiles(Path.Combine(dir, "Courses"), "*.download"));
        }
    }
}
