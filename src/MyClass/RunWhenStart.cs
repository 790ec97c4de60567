/*
 * Turns start-at-logon on or off by writing or deleting a .lnk shortcut in the current user's
 * Startup folder, and reports whether one exists. The static fields hold the default folder,
 * shortcut name and target executable, computed once when the type is first used. The short
 * overloads pass these defaults to the full versions. Every method catches all exceptions and
 * reports false.
 */
using System;
using System.IO;
using System.Windows.Forms;
using IWshRuntimeLibrary;
using System.Runtime.InteropServices;

namespace ValvoLio.MyClass
{
    public class RunWhenStart
    {
        //获取启动文件夹路径
        public static string runStartDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Startup);
        //获取应用程序名称，作为快捷方式的名称
        public static string shortcutName = Application.ProductName;
        //获取当前运行程序的路径
        public static string targetPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AppDomain.CurrentDomain.FriendlyName);

        /// <summary>
        ///     是否在开机启动
        ///     使用默认名称
        /// </summary>
        /// <returns></returns>
        public static bool IsRunStart()
        {
            // Reads Application.ProductName again rather than using the public shortcutName field.
            return IsRunStart(Application.ProductName);
        }

        /// <summary>
        ///     是否在开机启动
        ///     （设置开机启动的名称）
        /// </summary>
        /// <param name="shortcutName">快捷方式名称</param>
        /// <returns></returns>
        public static bool IsRunStart(string shortcutName)
        {
            try
            {
                // Only the presence of the named .lnk is checked, not where it points, so a
                // same-named shortcut to another program also counts.
                if (System.IO.File.Exists(Path.Combine(runStartDirectory, $"{shortcutName}.lnk")))
                    return true;
                return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        ///     开机启动
        ///     使用默认文件路径、文件名称、执行文件路径
        /// </summary>
        /// <param name="Started"></param>
        /// <returns></returns>
        public static bool RunStart(bool Started)
        {
            return RunStart(Started, runStartDirectory, shortcutName, targetPath);
        }

        /// <summary>
        ///     开机启动
        ///     通过写入快捷方式到启动文件夹实现
        /// </summary>
        /// <param name="Started">是否开机启动设置</param>
        /// <param name="directory">指定启动文件夹路径</param>
        /// <param name="shortcutName">快捷方式名称（方便区分是那个程序的）</param>
        /// <param name="targetPath">执行程序路径</param>
        /// <returns></returns>
        public static bool RunStart(bool Started, string directory, string shortcutName, string targetPath, string description = null, string iconLocation = null)
        {

            try
            {
                if (Started)
                {
                    if (!Directory.Exists(directory))
                    {
                        // A missing folder is created so that Save has somewhere to write.
                        Directory.CreateDirectory(directory);
                    }
                    //快捷方式最终的完整路径
                    string shortcutPath = Path.Combine(directory, string.Format("{0}.lnk", shortcutName));
                    //创建快捷方式对象
                    WshShell shell = (WshShell)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")));
                    // CreateShortcut only prepares the shortcut object; nothing is written to disk
                    // until Save is called below.
                    IWshShortcut shortcut = (IWshShortcut)shell.CreateShortcut(shortcutPath);
                    //指定目标程序路径
                    shortcut.TargetPath = targetPath;
                    //设置工作目录为可执行文件第一星系，不然WorkingDirectory为设置会导致工作目录切换至system32目录，导致一部分程序初始化失败(系统服务也无效)
                    shortcut.WorkingDirectory = Path.GetDirectoryName(targetPath);
                    //设置运行方式，默认为常规窗口
                    shortcut.WindowStyle = 1;
                    //设置备注
                    shortcut.Description = description;
                    //设置未知图如果找不到将使用应用程序默认图标
                    shortcut.IconLocation = string.IsNullOrWhiteSpace(iconLocation) ? targetPath : iconLocation;
                    shortcut.Save();
                    // True means the shortcut was saved.
                    return true;
                }
                else
                {
                    string shortcutPath = Path.Combine(directory, string.Format("{0}.lnk", shortcutName));
                    if (System.IO.File.Exists(shortcutPath))
                    {
                        System.IO.File.Delete(shortcutPath);
                    }
                }
                // Removal also ends here, so false comes back after a removal, when there was
                // nothing to remove, and after any failure; the result cannot tell these apart.
                return false;
            }
            catch
            {
                return false;
            }
        }
    }

}
