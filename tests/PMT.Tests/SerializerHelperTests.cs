/*
 * Checks SerializerHelper: writing and reading a file, and BinaryCopy, each give copies
 * independent of the source. A missing file, or one holding a type that is not saved data, reads
 * back as null.
 */
using System.Collections.Generic;
using System.IO;
using RALVEVIK;
using Xunit;

namespace PMT.Tests
{
    public class SerializerHelperTests
    {
        [Fact]
        public void SavedDataReadsBackAsADeepCopy()
        {
            var saved = new List<double[]> { new[] { 0.12, 0.36 }, new[] { 0.6, 0.84 } };
            string path = Path.GetTempFileName();
            try
            {
                Assert.True(SerializerHelper.WriteToFile(saved, path));
                var read = (List<double[]>)SerializerHelper.ReadFromFile(path);
                var copy = (List<double[]>)SerializerHelper.BinaryCopy(saved);
                // The source changes after the read and the copy, and both keep 0.12, so neither
                // shares arrays with it.
                saved[0][0] = 9;
                Assert.Equal(new[] { 0.12, 0.36 }, read[0]);
                Assert.Equal(new[] { 0.12, 0.36 }, copy[0]);
                Assert.Equal(0.84, read[1][1]);
            }
            finally { File.Delete(path); }
            // The file has been deleted, and the read returns null instead of throwing.
            Assert.Null(SerializerHelper.ReadFromFile(path));
            // a file holding a type that is not saved data is not read
            try
            {
                // The write itself succeeds; only the read refuses the StringBuilder.
                Assert.True(SerializerHelper.WriteToFile(new System.Text.StringBuilder("0.12"), path));
                Assert.Null(SerializerHelper.ReadFromFile(path));
            }
            finally { File.Delete(path); }
        }
    }
}
