/*
 * Size and use of one fixed drive of this machine. ReadAll lists the fixed drives that are ready;
 * Read refreshes one in place.
 */
using System.Collections.Generic;
using System.IO;

namespace HardwareHelp
{
    public class HardDiskInfo
    {
        public string Name { get; private set; }
        public long TotalSize { get; private set; }
        public long FreeSpace { get; private set; }

        public long UsedSize
        {
            get
            {
                return TotalSize - FreeSpace;
            }
        }

        public HardDiskInfo(string name)
        {
            Name = name;
        }

        /// <summary>
        /// 刷新容量: a drive that is no longer ready keeps its last values.
        /// </summary>
        public void Read()
        {
            var drive = new DriveInfo(Name);
            if (drive.IsReady)
            {
                TotalSize = drive.TotalSize;
                FreeSpace = drive.TotalFreeSpace;
            }
        }

        public static List<HardDiskInfo> ReadAll()
        {
            var list = new List<HardDiskInfo>();
            foreach (var drive in DriveInfo.GetDrives())
            {
                if (drive.DriveType == DriveType.Fixed && drive.IsReady)
                {
                    var info = new HardDiskInfo(drive.Name);
                    info.Read();
                    list.Add(info);
                }
            }
            return list;
        }
    }
}
