// 主程序 SEM4008.exe 的替身(stub):升级程序替换并重启它;它只打印 appSettings 后退出。
using System;
using System.Configuration;

class SEM4008
{
    static void Main()
    {
        foreach (string key in ConfigurationManager.AppSettings.AllKeys)
        {
            Console.WriteLine(key + "=" + ConfigurationManager.AppSettings[key]);
        }
    }
}
