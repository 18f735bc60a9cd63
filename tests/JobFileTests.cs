using System;
using SymeTra.Data;
using Xunit;

namespace SymeTra.Tests
{
    public class JobFileTests
    {
        /// <summary>
        /// The record text is the duration, then the local date of the start time. .ci/run sets a
        /// time zone other than UTC, where a UTC date would fall on the next day.
        /// </summary>
        [Fact]
        public void RecordTextGivesDurationAndLocalDate()
        {
            long start = new DateTimeOffset(2021, 3, 4, 2, 30, 0, TimeSpan.Zero).ToUnixTimeSeconds();
            JobFile file = new JobFile { FileName = "clip", Ext = "mp4", StartTime = start.ToString(), EndTime = (start + 3725).ToString() };

            DateTime local = DateTimeOffset.FromUnixTimeSeconds(start).LocalDateTime;
            Assert.Equal("01:02:05\r\n" + local.ToString("yyyy'/'MM'/'dd"), file.getRecordTimeText());
        }
    }
}
