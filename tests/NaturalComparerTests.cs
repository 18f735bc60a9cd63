using System.Collections;
using System.Linq;
using SymeTra.Controls;
using SymeTra.Data;
using Xunit;

namespace SymeTra.Tests
{
    public class NaturalComparerTests
    {
        /// <summary>
        /// The Jobs page lists a job's files in this order: numbers by value, and of two names
        /// equal up to the shorter's end, the shorter first.
        /// </summary>
        [Fact]
        public void OrdersFilesAsTheJobsPageListsThem()
        {
            ArrayList files = new ArrayList();
            foreach (string name in new[] { "file10", "file2", "a01", "a1" })
            {
                files.Add(new JobFile { FileName = name, Ext = "jpg" });
            }

            files.Sort(new NaturalComparer());

            Assert.Equal(new[] { "a1.jpg", "a01.jpg", "file2.jpg", "file10.jpg" }, files.Cast<JobFile>().Select(f => f.FileName));
        }
    }
}
