/*
 * Checks that CreateRefDwg copies Templates\ref.dwg into the folder named by TEMP under the given
 * file name and returns that path. TEMP points at a fresh directory during the call. The finally
 * block restores TEMP and deletes both files, so other tests see neither.
 */
using System;
using System.IO;
using BIMLib.Modules;
using Xunit;

namespace BIMLib.Tests
{
    public class RefDwgTests
    {
        [Fact]
        public void CreateRefDwgCopiesTemplateToTemp()
        {
            var temp = Directory.CreateTempSubdirectory().FullName;
            var template = AppDomain.CurrentDomain.BaseDirectory + "Templates\\ref.dwg";
            var oldTemp = Environment.GetEnvironmentVariable("TEMP");
            var expected = temp + "\\一层参照.dwg";
            File.WriteAllText(template, "LINE 0 0 0 10 10 0 1");
            Environment.SetEnvironmentVariable("TEMP", temp);
            try
            {
                Assert.Equal(expected, Document.CreateRefDwg("一层参照.dwg"));
                Assert.Equal("LINE 0 0 0 10 10 0 1", File.ReadAllText(expected));
            }
            finally
            {
                Environment.SetEnvironmentVariable("TEMP", oldTemp);
                File.Delete(template);
                File.Delete(expected);
            }
        }
    }
}
