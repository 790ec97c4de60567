/*
 * Installs, updates, starts, stops and uninstalls a Windows service through ServiceController, the
 * .NET installer classes and the service's registry key. GetService(name) is the lookup the other
 * methods rely on. Install and UnInstall both go through Stop before touching the executable or
 * its registration. Failures are caught and reported as false or null, with the exception stored
 * in the shared static LastException, which later successes leave untouched.
 */
using Microsoft.Win32;
using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.ServiceProcess;
using System.Threading;

namespace ValvoLio.MyClass
{
    public class ServicesHelp
    {
        /// <summary>
        /// 最后一次操作的异常
        /// </summary>
        public static Exception LastException { get; private set; }


        /// <summary>
        /// 检查自动更新 FVision2.exe 服务
        /// </summary>
        /// <param name="serviceName"></param>
        /// <param name="servicePath"></param>
        public static bool Install(string serviceName, string servicePath)
        {
            // A service that is not yet registered is installed from servicePath. One that already
            // exists only has its executable path checked and updated, and is not restarted here.
            try
            {
                // 获取注册表中的 服务 exe 路径
                if (GetService(serviceName) == null)
                {
                    // 优先执行安装
                    return Install(servicePath);
                } else {
                    // 当以服务自动更新服务文件时会用到以下方法，
                    RegistryKey regKey;
                    // The key is opened writable, so the caller needs write access to HKLM;
                    // SetValue below writes through this key.
                    regKey = Registry.LocalMachine
                            .OpenSubKey("SYSTEM")
                            .OpenSubKey("CurrentControlSet")
                            .OpenSubKey("Services")
                            .OpenSubKey(serviceName, true);
                    if (regKey != null)
                    {
                        // 比较 服务安装路径 和 当前路径是否在同目录下
                        FileSystemInfo regFile = new DirectoryInfo(regKey.GetValue("ImagePath").ToString().Replace("\"", string.Empty));
                        FileSystemInfo file = new DirectoryInfo(servicePath);
                        if (!regFile.FullName.Equals(file.FullName, StringComparison.OrdinalIgnoreCase))
                        {
                            // 如果不同目录下 则 停止服务关闭 修改 服务运行入口
                            if (!Stop(serviceName))
                            {
                                // The service must be stopped before its entry point changes; this
                                // throw lands in the catch below and makes the method return
                                // false.
                                throw new Exception("服务停止失败");
                            }
                            // Written back in quotes so that a path containing spaces is read as
                            // one executable; the new file runs on the next start.
                            regKey.SetValue("ImagePath", "\"" + servicePath + "\"");
                        }
                    }
                }

                // Also reached when the key could not be opened or the paths already match;
                // nothing is changed in those cases.
                return true;
            }
            catch (Exception)
            {
                // The caught exception is not kept; LastException gets a fixed message instead.
                LastException = new Exception(ErrorMessage.error1);
                return false;
            }
        }

        /// <summary>
        /// 安装
        /// </summary>
        /// <param name="servicePath"></param>
        /// <returns></returns>
        public static bool Install(string servicePath)
        {
            try
            {
                // AssemblyInstaller runs the installer components of the assembly at servicePath;
                // UseNewContext gives it a fresh install context.
                using (AssemblyInstaller installer = new AssemblyInstaller())
                {
                    installer.UseNewContext = true;
                    installer.Path = servicePath;
                    IDictionary savedState = new Hashtable();
                    installer.Install(savedState);
                }

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                LastException = ex;
                return false;
            }
        }



        /// <summary>
        /// 获取服务运行目录
        /// </summary>
        /// <param name="serviceName">服务名称</param>
        /// <returns>运行目录</returns>
        public static string GetServiceFilePath(string serviceName = "")
        {
            // There is no try here, so a missing key or value throws to the caller.
            string filePath = @"SYSTEM\CurrentControlSet\Services\" + serviceName;

            // ImagePath is read with its quotes removed and treated as a file path; only its
            // folder is returned.
            using (var key = Registry.LocalMachine.OpenSubKey(filePath))
            {
                var f = new FileInfo(key.GetValue("ImagePath").ToString().Replace("\"", string.Empty));
                return f.Directory.ToString();
            }
        }

        /// <summary>
        /// 获取服务运行文件
        /// </summary>
        /// <param name="serviceName">服务名称</param>
        /// <returns>运行文件路径</returns>
        public static string GetServiceFileFullName(string serviceName = "")
        {
            string filePath = @"SYSTEM\CurrentControlSet\Services\" + serviceName;
            using (var key = Registry.LocalMachine.OpenSubKey(filePath))
            {
                var f = new FileInfo(key.GetValue("ImagePath").ToString().Replace("\"", string.Empty));
                return f.FullName;
            }
        }

        /// <summary>
        /// 卸载
        /// </summary>
        /// <param name="serviceName"></param>
        /// <returns></returns>
        public static bool UnInstall(string serviceName)
        {
            try
            {
                // A service that does not exist counts as already uninstalled.
                if (GetService(serviceName) == null) return true;
                // 停止服务
                if (!Stop(serviceName))
                {
                    return false;
                }

                // The executable is the file recorded in ImagePath, whatever its name.
                var path = GetServiceFileFullName(serviceName);
                using (AssemblyInstaller installer = new AssemblyInstaller())
                {
                    installer.UseNewContext = true;
                    installer.Path = path;
                    installer.Uninstall(null);
                }

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                LastException = ex;
                return false;
            }
        }

        /// <summary>
        /// 是否已安装
        /// </summary>
        /// <param name="serviceName">服务名称</param>
        /// <returns></returns>
        public static bool IsInstall(string serviceName)
        {
            try
            {
                // GetService returns null on errors as well as when nothing matches, so a failed
                // lookup reports not installed.
                if (GetService(serviceName) != null)
                    return true;
                return false;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                LastException = ex;
                return false;
            }
        }

        /// <summary>
        /// 获取服务
        /// </summary>
        /// <param name="serviceName"></param>
        /// <returns></returns>
        public static ServiceController GetService(string serviceName)
        {
            try
            {
                var services = ServiceController.GetServices();
                foreach (ServiceController item in services)
                {
                    // Both names are lowered before comparing, so the match ignores case. Only
                    // ServiceName is compared, and the first match is returned.
                    if (item.ServiceName.ToLower() == serviceName.ToLower())
                    {
                        return item;
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                LastException = ex;
                return null;
            }
        }

        /// <summary>
        /// 获取全部服务
        /// </summary>
        /// <returns></returns>
        public static ServiceController[] GetService()
        {
            try
            {
                return ServiceController.GetServices();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                LastException = ex;
                return null;
            }
        }

        /// <summary>
        /// 启动
        /// </summary>
        /// <param name="serviceName"></param>
        /// <returns></returns>
        public static bool Start(string serviceName)
        {
            try
            {
                // A missing service gives null here, so reading Status throws and the method
                // returns false with LastException set. The using block disposes the controller.
                using (ServiceController sc = GetService(serviceName))
                {
                    if (sc.Status != ServiceControllerStatus.StartPending && sc.Status != ServiceControllerStatus.Running)
                    {
                        // Start only sends the request and does not wait for Running. True
                        // therefore means the request was sent, or the service was already
                        // starting or running.
                        sc.Start();
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                LastException = ex;
                Console.WriteLine(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 停止
        /// </summary>
        /// <param name="serviceName">服务名称</param>
        /// <param name="delay">最大等待时间 默认 60秒</param>
        /// <returns></returns>
        public static bool Stop(string serviceName, int delay = 60 * 1000)
        {
            try
            {
                ServiceController sc = null;
                // Start time for the timeout; the TickCount difference stays correct across
                // wrap-around because int subtraction wraps.
                int tick = Environment.TickCount;
                while (true)
                {
                    // A fresh controller on each pass reads the current status; the loop polls
                    // every 100 ms.
                    sc = GetService(serviceName);
                    if (sc == null) return true;//服务不存在
                    if (sc.Status == ServiceControllerStatus.Running || sc.Status == ServiceControllerStatus.Paused)
                    {
                        // Stop is sent whenever Running or Paused is seen, and the loop then waits
                        // for Stopped.
                        sc.Stop();
                    }
                    else
                    {
                        if (sc.Status == ServiceControllerStatus.Stopped)
                        {
                            break;//处于停止状态
                        }
                        // The timeout is checked only in the other, pending states; with the
                        // default 60000 ms, a service held in StopPending for over a minute gives
                        // false.
                        if (Environment.TickCount - tick > delay)
                        {
                            return false;
                        }
                    }
                    Thread.Sleep(100);
                }

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                LastException = ex;
                return false;
            }
        }

        public class ErrorMessage
        {
            public static readonly string error1 = "Service installation failed, please restart the computer and reinstall";
        }
    }
}
