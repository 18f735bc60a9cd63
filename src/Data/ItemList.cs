/*
 * Nested classes that only hold values: RootObject holds a JobInfo whose Jobs each list Files, and
 * each file carries a list of FlagsTime entries; SystemInfoObject wraps a serial number and
 * version, and StorageInfo holds a drive type with remaining and total space.
 */
using System;
using System.Collections.Generic;

namespace SymeTra.Data
{
    public class Files
    {
        /// <summary>
        /// Start and end times are kept as strings, while each FlagTime and the Size are long
        /// numbers.
        /// </summary>
        public string EndTime { get; set; }
        public string Extension { get; set; }
        public string FileName { get; set; }
        public List<FlagsTime> FlagsTime { get; set; }
        public string StartTime { get; set; }
        public long Size { get; set; }
        public string DiscName { get; set; }
    }

    public class FlagsTime
    {
        public long FlagTime { get; set; }
    }

    public class Jobs
    {
        public List<Files> Files { get; set; }
        public string JobName { get; set; }
    }

    public class JobInfo
    {
        public List<Jobs> Jobs { get; set; }
    }

    public class RootObject
    {
        public JobInfo JobInfo { get; set; }
    }

    public class SystemInfo
    {
        public string SerialNo { get; set; }
        public string Version { get; set; }
    }

    public class SystemInfoObject
    {
        public SystemInfo SystemInfo { get; set; }
    }



    /// <summary>
    /// 存储盘信息
    /// </summary>
    public class StorageInfo
    {
        //磁盘类型
        public string driverType;

        //剩余空间
        public long remainSpace;

        //总空间
        public long totalSpace;
    }
}
