using System;
using SymeTra.Data;
using Xunit;

namespace SymeTra.Tests
{
    public class JobFileTests
    {
        /// <summary>
        /// The record text is the duration, then the local date of the start time. .ci/run sets a
        /// time zone other than UTC, where a UTC date would fall on the next day; the summer start
        /// falls just after local midnight, a day later than under the zone's winter offset.
        /// </summary>
        [Theory]
        [InlineData(2021, 3, 4, 2, 30)]
        [InlineData(2021, 7, 4, 4, 30)]
        public void RecordTextGivesDurationAndLocalDate(int year, int month, int day, int hour, int minute)
        {
            long start = new DateTimeOffset(year, month, day, hour, minute, 0, TimeSpan.Zero).ToUnixTimeSeconds();
            JobFile file = new JobFile { FileName = "clip", Ext = "mp4", StartTime = start.ToString(), EndTime = (start + 3725).ToString() };

            DateTime local = DateTimeOffset.FromUnixTimeSeconds(start).LocalDateTime;
            Assert.Equal("01:02:05\r\n" + local.ToString("yyyy'/'MM'/'dd"), file.getRecordTimeText());
        }
    }
}
