/*
 * Checks that every XAML language dictionary under src/Languages holds the same set of x:Key names
 * as en-us.xaml.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace SymeTra.Tests
{
    public class LanguagesTests
    {
        private static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";

        /// <summary>
        /// Takes the x:Key of each top-level element of the dictionary root and sorts them, so the
        /// comparison ignores order; an element without a key gives null.
        /// </summary>
        private static string[] keysOf(string path)
        {
            return XDocument.Load(path).Root.Elements().Select(e => (string)e.Attribute(Xaml + "Key")).OrderBy(k => k).ToArray();
        }

        /// <summary>
        /// Settings offers 28 languages; each dictionary must hold every key that English has, and
        /// no other.
        /// </summary>
        [Fact]
        public void EveryLanguageHoldsTheKeysOfEnglish()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test output directory until a folder holding src/Languages
            // appears.
            while (!Directory.Exists(Path.Combine(dir, "src", "Languages")))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            }
            string languages = Path.Combine(dir, "src", "Languages");
            string[] english = keysOf(Path.Combine(languages, "en-us.xaml"));

            string[] files = Directory.GetFiles(languages, "*.xaml");
            // The count includes en-us.xaml, which matches itself.
            Assert.Equal(28, files.Length);
            foreach (string file in files)
            {
                // The file name is the failure message, naming the dictionary that differs.
                Assert.True(english.SequenceEqual(keysOf(file)), Path.GetFileName(file));
            }
        }
    }
}
